using System;
using System.Collections.Generic;
using System.IO;
using Common.Res;

namespace Common
{
    /// <summary>
    /// Blocked words for player names, read from StreamingAssets/shieldwords.txt: UTF-8, one word
    /// a line, blank lines skipped. Matching ignores letter case.
    /// </summary>
    public static class ShieldWords
    {
        private static List<string> _words = new List<string>();

        /// <summary>
        /// onLoaded runs on success and on failure alike, so start-up goes on; after a failure the
        /// list is empty and nothing is filtered.
        /// </summary>
        public static void LoadConfig(Action onLoaded)
        {
            ResLoader.LoadTxt(ResPath.GetRawUrl("shieldwords.txt"), text =>
            {
                ParseText(text);
                if (onLoaded != null)
                {
                    onLoaded();
                }
            }, () =>
            {
                Common.Log.Logger.Log("cannot load shieldwords.txt");
                _words.Clear();
                if (onLoaded != null)
                {
                    onLoaded();
                }
            });
        }

        /// <summary>
        /// Replaces the list with the words of the text.
        /// </summary>
        public static void ParseText(string text)
        {
            _words.Clear();
            StringReader sr = new StringReader(text ?? string.Empty);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0)
                {
                    _words.Add(line);
                }
            }
        }

        /// <summary>
        /// True when the text holds a listed word; filtered is the text with every character of
        /// each such word replaced by '*' (the text itself when nothing matched).
        /// </summary>
        public static bool FilterWords(string text, out string filtered)
        {
            filtered = text;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            char[] chars = null;
            foreach (string word in _words)
            {
                int i = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
                while (i >= 0)
                {
                    if (chars == null)
                    {
                        chars = text.ToCharArray();
                    }
                    for (int k = 0; k < word.Length; k++)
                    {
                        chars[i + k] = '*';
                    }
                    i = text.IndexOf(word, i + word.Length, StringComparison.OrdinalIgnoreCase);
                }
            }
            if (chars == null)
            {
                return false;
            }
            filtered = new string(chars);
            return true;
        }
    }
}
