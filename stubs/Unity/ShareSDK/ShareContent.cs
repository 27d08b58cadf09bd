// Stands in for ShareSDK's ShareContent (cn.sharesdk.unity3d): what the game wants shared. The setters
// only keep their values, so that a run can show what would have been shared.
using System.Collections;

namespace cn.sharesdk.unity3d
{
    public class ShareContent
    {
        private readonly Hashtable _values = new Hashtable();
        private readonly Hashtable _customized = new Hashtable();

        public void SetText(string text) { _values["text"] = text; }
        public void SetComment(string comment) { _values["comment"] = comment; }
        public void SetTitle(string title) { _values["title"] = title; }
        public void SetTitleUrl(string titleUrl) { _values["titleUrl"] = titleUrl; }
        public void SetUrl(string url) { _values["url"] = url; }
        public void SetSite(string site) { _values["site"] = site; }
        public void SetSiteUrl(string siteUrl) { _values["siteUrl"] = siteUrl; }
        public void SetShareType(int shareType) { _values["shareType"] = shareType; }
        public void SetImagePath(string imagePath) { _values["imagePath"] = imagePath; }

        /// <summary>Content to share instead of this one on the given platform.</summary>
        public void SetShareContentCustomize(PlatformType platform, ShareContent content)
        {
            _customized[platform.ToString()] = content;
        }

        /// <summary>
        /// A copy of what the game set, by the setter's name ("text", "title", "url", ...), with the
        /// per-platform contents under "customize", keyed by platform name.
        /// </summary>
        public Hashtable Values
        {
            get
            {
                var copy = new Hashtable(_values);
                if (_customized.Count > 0)
                {
                    var customize = new Hashtable();
                    foreach (DictionaryEntry e in _customized)
                    {
                        customize[e.Key] = ((ShareContent)e.Value).Values;
                    }
                    copy["customize"] = customize;
                }
                return copy;
            }
        }

        /// <summary>What goes to the given platform: its customized content if set, else this one's.</summary>
        internal Hashtable ValuesFor(PlatformType platform)
        {
            var content = _customized[platform.ToString()] as ShareContent ?? this;
            return new Hashtable(content._values);
        }

        public override string ToString()
        {
            return MiniJSON.jsonEncode(Values);
        }
    }
}
