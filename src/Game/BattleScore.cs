/*
 * Reads a JSON-lines table, one object per non-blank line, into BattleScore records. Each record
 * goes into a dictionary keyed by Id and into a list in file order. The static collections are
 * shared by every caller, and each non-empty parse replaces their contents.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Common.MiniJSON;

namespace Game
{
    /// <summary>
    /// Loaded with the other tables but read nowhere, so only Id is kept.
    /// </summary>
    public class BattleScore
    {
        public Int32 Id;

        private BattleScore() { }

        private static Dictionary<int, BattleScore> _dic = new Dictionary<int, BattleScore>();
        private static List<BattleScore> _arr = new List<BattleScore>();
        public static Dictionary<int, BattleScore> Dic { get { return _dic; } }
        public static List<BattleScore> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            // A null or empty text returns before the clear, so the records already parsed stay in
            // place. A text made only of blank lines does clear them.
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
                BattleScore cfg = new BattleScore();
                // The cast unboxes, so it throws if Id is missing or is not stored as a boxed
                // Int32.
                cfg.Id = (Int32)dic["Id"];

                // A repeated Id makes Add throw, and the rows before it stay in both collections.
                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }
}
