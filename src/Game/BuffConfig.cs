using System;
using System.IO;
using System.Collections.Generic;

using Common.MiniJSON;

namespace Game
{
    /// <summary>
    /// Buffs keyed by Id. BuffType 1 adds speed, 4 scales turning and 5 scales speed, each by
    /// BuffParams[0]; 6 sets the snake's chaos flag. Icon names a sprite in the food bundle (with
    /// "_" + language tag), Sound a clip in the normal audio bundle or is empty.
    /// </summary>
    public class BuffConfig
    {
        public Int32 Id;
        public Int32 BuffType;
        public Single[] BuffParams;
        public String Icon;
        public String Sound;

        private BuffConfig() { }

        private static Dictionary<int, BuffConfig> _dic = new Dictionary<int, BuffConfig>();
        private static List<BuffConfig> _arr = new List<BuffConfig>();
        public static Dictionary<int, BuffConfig> Dic { get { return _dic; } }
        public static List<BuffConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                BuffConfig cfg = new BuffConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.BuffType = (Int32)dic["BuffType"];

                // Each parameter is written with a decimal point, so it comes back a boxed Single.
                List<object> tmpBuffParams = (List<object>)dic["BuffParams"];
                cfg.BuffParams = new Single[tmpBuffParams.Count];
                for (int BuffParamsIdx = 0; BuffParamsIdx < tmpBuffParams.Count; ++BuffParamsIdx)
                {
                    cfg.BuffParams[BuffParamsIdx] = (Single)tmpBuffParams[BuffParamsIdx];
                }

                cfg.Icon = (string)dic["Icon"];

                cfg.Sound = (string)dic["Sound"];

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }
}
