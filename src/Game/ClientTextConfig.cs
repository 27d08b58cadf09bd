/*
 * Reads a JSON-lines table of UI texts, one object per non-blank line. Each record is held in a
 * dictionary by Id and in a list in file order. Each non-empty parse replaces both collections.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Common.MiniJSON;

namespace Game
{
    /// <summary>
    /// UI texts keyed by Id, read as ClientTextConfig.Dic[id].Value. Value is translated with the
    /// language current at parse time.
    /// </summary>
    public class ClientTextConfig
    {
        public Int32 Id;
        public String Value;

        private ClientTextConfig() { }

        private static Dictionary<int, ClientTextConfig> _dic = new Dictionary<int, ClientTextConfig>();
        private static List<ClientTextConfig> _arr = new List<ClientTextConfig>();
        public static Dictionary<int, ClientTextConfig> Dic { get { return _dic; } }
        public static List<ClientTextConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            // Null or empty text keeps the current texts. ParseText has to run again after
            // App.Language changes for Value to follow the new language.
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
                ClientTextConfig cfg = new ClientTextConfig();
                cfg.Id = (Int32)dic["Id"];

                // The stored text is what Translate returns for the raw Value and the App.Language
                // of this moment. A missing Value key throws KeyNotFoundException.
                cfg.Value = LocaleMgr.Translate((string)dic["Value"], App.Language);

                // A duplicate Id throws here, after the earlier rows were already added to both
                // collections.
                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }
}
