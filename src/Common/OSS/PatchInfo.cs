/*
 * Carries the patch data from a QueryPatch reply: the newest patch version number, its MD5 and its
 * download URL. Parse reads them from the top-level reply and leaves absent fields at 0 or null.
 */
using System.Collections.Generic;

namespace Common.OSS
{
    public class PatchInfo
    {
        private int _patchVerNum;
        private string _patchMd5;
        private string _patchUrl;

        public PatchInfo()
        {

        }

        public int PatchVerNum
        {
            get { return _patchVerNum; }
        }

        public string PatchMd5
        {
            get { return _patchMd5; }
        }

        public string PatchUrl
        {
            get { return _patchUrl; }
        }

        public void Parse(Dictionary<string, object> data)
        {
            if (data.ContainsKey("max_version"))
            {
                // max_version arrives as a string; int.Parse throws on non-numeric text.
                _patchVerNum = int.Parse((string)data["max_version"]);
            }
            if (data.ContainsKey("source_md5"))
            {
                _patchMd5 = (string)data["source_md5"];
            }
            if (data.ContainsKey("source_url"))
            {
                _patchUrl = (string)data["source_url"];
            }
        }
    }
}
