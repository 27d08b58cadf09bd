/*
 * Holds one notice's platform name, title and content, which Parse fills from a deserialized JSON
 * object and which are exposed read-only.
 */
using System.Collections.Generic;
using Common.Res;
using Common.MiniJSON;

namespace Common.OSS
{
    public class NoticeInfo
    {
        string _platform = string.Empty;
        string _title = string.Empty;
        string _content = string.Empty;

        public NoticeInfo()
        {
        }
        public string Platform
        {
            get { return _platform; }
        }
        public string Title
        {
            get { return _title; }
        }
        public string Content
        {
            get { return _content; }
        }
        /// <summary>
        /// Only keys that are present are copied, so missing keys keep their earlier values, which
        /// are empty on a fresh instance. A non-string value makes the cast throw.
        /// </summary>
        public void Parse(Dictionary<string, object> data)
        {
            if (data.ContainsKey("partner_name"))
            {
                _platform = (string)data["partner_name"];
            }
            if (data.ContainsKey("notice_title"))
            {
                _title = (string)data["notice_title"];
            }
            if (data.ContainsKey("notice_content"))
            {
                _content = (string)data["notice_content"];
            }
        }
    }
}
