/*
 * Carries a QueryVersion reply's upgrade flag and URL, filled by Parse from top-level keys. Absent
 * keys leave the flag at enum value 0 and the URL null.
 */
using System.Collections.Generic;

namespace Common.OSS
{
    public class VersionInfo
    {
        private UpgradeFlag _upgradeFlag;
        private string _upgradeUrl;

        public VersionInfo()
        {

        }

        public UpgradeFlag UpgradeFlag
        {
            get { return _upgradeFlag; }
        }

        public string UpgradeUrl
        {
            get { return _upgradeUrl; }
        }

        public void Parse(Dictionary<string, object> data)
        {
            if (data.ContainsKey("update_flag"))
            {
                // update_flag is a numeric string, cast to UpgradeFlag with no range check.
                _upgradeFlag = (UpgradeFlag)int.Parse((string)data["update_flag"]);
            }
            if (data.ContainsKey("update_url"))
            {
                _upgradeUrl = (string)data["update_url"];
            }
        }
    }
}
