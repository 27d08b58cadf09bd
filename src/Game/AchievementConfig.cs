/*
 * Fills two static lookups from text holding one JSON object per line. Each line becomes one
 * entry, stored in Dic by Id and in Arr in file order. ParseText must run before Dic or Arr are
 * read, and a later call replaces their contents in place.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Common.MiniJSON;

namespace Game
{
    /// <summary>
    /// Achievements (Task_type 0) and daily tasks (Task_type 1). Rew_type 0, 1 and 2 pay Ach_gold
    /// in diamonds, coins or candy; Ach_designation is a DesignationConfig id, or one not in it for
    /// no title. Id goes out in request 11116, so it stays Int32.
    /// </summary>
    public class AchievementConfig
    {
        public Int32 Id;
        public Int32 Task_type;
        public Int32 Ach_type;
        public String Ach_desc;
        public Int32 Ach_num;
        public Int32 Ach_gold;
        public Int32 Rew_type;
        public Int32 Ach_designation;

        private AchievementConfig() { }

        private static Dictionary<int, AchievementConfig> _dic = new Dictionary<int, AchievementConfig>();
        private static List<AchievementConfig> _arr = new List<AchievementConfig>();
        public static Dictionary<int, AchievementConfig> Dic { get { return _dic; } }
        public static List<AchievementConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            // Null or empty text returns before the clear, so the previously loaded table stays.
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
                // Every key read below must be present, and each Int32 field must hold a whole
                // number within Int32 range. A missing key, or a value like 1.5 that the reader
                // boxes as Single, throws and leaves the table half filled.
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                AchievementConfig cfg = new AchievementConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.Task_type = (Int32)dic["Task_type"];

                cfg.Ach_type = (Int32)dic["Ach_type"];

                // The description is translated once, into the language App.Language holds at
                // parse time.
                cfg.Ach_desc = LocaleMgr.Translate((string)dic["Ach_desc"], App.Language);

                cfg.Ach_num = (Int32)dic["Ach_num"];

                cfg.Ach_gold = (Int32)dic["Ach_gold"];

                cfg.Rew_type = (Int32)dic["Rew_type"];

                cfg.Ach_designation = (Int32)dic["Ach_designation"];

                // A repeated Id makes Add throw ArgumentException, keeping only the entries read
                // before it.
                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }
}
