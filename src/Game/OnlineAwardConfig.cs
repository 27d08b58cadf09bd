/*
 * Parses text holding one JSON object per line into shared static tables of online award stages,
 * keyed by Id in Dic and kept in file order in Arr. Each ParseText call rebuilds both tables.
 */
using System;
using System.Collections.Generic;
using Common.MiniJSON;
using System.IO;

namespace Game
{
    /// <summary>
    /// 配置文件：在线领奖阶段
    /// </summary>
	public class OnlineAwardConfig {
		
		
        public int Id;

		/// <summary>
        /// 在线领奖阶段时间
		/// </summary>	
        public int OnlineTime;

        private OnlineAwardConfig() { }

        private static Dictionary<int, OnlineAwardConfig> _dic = new Dictionary<int, OnlineAwardConfig>();
        private static List<OnlineAwardConfig> _arr = new List<OnlineAwardConfig>();

        public static Dictionary<int, OnlineAwardConfig> Dic
        {
            get { return _dic; }
        }

        public static List<OnlineAwardConfig> Arr
        {
            get { return _arr; }
        }

        public static void ParseText(string text)
        {
            // Null or empty input returns before clearing, so previously loaded tables stay as
            // they were.
            if (text == null || text == string.Empty) {
                return;
            }
            // Clearing first makes a reload replace the old rows rather than merge with them.
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string line = null;
            while ((line = sr.ReadLine()) != null) {
                if (string.IsNullOrEmpty(line.Trim())) {
                    continue;
                }
                var json = (Dictionary<string, object>)Json.Deserialize(line);
                var obj = new OnlineAwardConfig();

                obj.Id = (int)json["Id"];

				//在线领奖阶段时间
                obj.OnlineTime = (int)json["OnlineTime"];
				
                // A duplicate Id throws here, before the row reaches Arr, leaving earlier rows
                // loaded.
                _dic.Add(obj.Id, obj);
                _arr.Add(obj);
            }
        }
    }
}
