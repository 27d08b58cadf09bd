// Stand-in for the game's servers: reads the game's data tables the way the client does. The build
// lays Assets/ out beside the program with each conf/*.txt DES-encrypted by Constant.CONF_KEY; each
// file is decrypted and handed to the ParseText of the game's table class of the same name
// (SkinConfig.txt → SkinConfig.ParseText), so the servers read the same static tables as the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Common.Utils;

namespace Servers
{
    public static class Tables
    {
        private static readonly object Gate = new object();

        public static string Dir
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets", "conf"); }
        }

        /// <summary>
        /// The decrypted text of a table ("SkinConfig" or "SkinConfig.txt"; the file name is
        /// matched without regard to case), or null when there is no such file.
        /// </summary>
        public static string ReadText(string name)
        {
            if (!name.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                name += ".txt";
            if (!Directory.Exists(Dir))
                return null;
            foreach (string file in Directory.GetFiles(Dir))
            {
                if (string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    byte[] plain = EncryptHelper.DecryptDES(File.ReadAllBytes(file), Game.Constant.CONF_KEY);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            return null;
        }

        /// <summary>
        /// Parses every table file that has a game table class, unless that table already holds
        /// rows (in tests the game may have loaded it in this process). A table that fails is
        /// reported and skipped.
        /// </summary>
        public static void LoadAll()
        {
            lock (Gate)
            {
                if (!Directory.Exists(Dir))
                {
                    ServerHost.Log("tables: no folder " + Dir);
                    return;
                }
                Dictionary<string, Type> classes = TableClasses();
                foreach (string file in Directory.GetFiles(Dir, "*.txt"))
                {
                    Type type;
                    if (!classes.TryGetValue(Path.GetFileNameWithoutExtension(file).ToLowerInvariant(), out type))
                        continue;
                    try
                    {
                        if (RowCount(type) > 0)
                            continue;
                        string text = ReadText(Path.GetFileName(file));
                        type.GetMethod("ParseText", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { text });
                    }
                    catch (Exception e)
                    {
                        Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                        ServerHost.Log("tables: " + Path.GetFileName(file) + " failed: " + inner.Message);
                    }
                }
            }
        }

        // Table classes of the game: a public static ParseText(string) and a static Arr list.
        private static Dictionary<string, Type> TableClasses()
        {
            Dictionary<string, Type> classes = new Dictionary<string, Type>();
            Type[] types;
            try
            {
                types = typeof(Game.PlayerWrap).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            foreach (Type t in types)
            {
                if (t == null)
                    continue;
                MethodInfo parse = t.GetMethod("ParseText", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
                if (parse != null && t.GetProperty("Arr", BindingFlags.Public | BindingFlags.Static) != null)
                    classes[t.Name.ToLowerInvariant()] = t;
            }
            return classes;
        }

        private static int RowCount(Type table)
        {
            IList rows = table.GetProperty("Arr", BindingFlags.Public | BindingFlags.Static).GetValue(null) as IList;
            return rows == null ? 0 : rows.Count;
        }
    }
}
