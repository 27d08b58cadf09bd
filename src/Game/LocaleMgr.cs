/*
 * Reads locale.txt as one JSON object per line, with optional zh, tw and en keys. It builds two
 * static maps keyed by the simplified Chinese text. Translate treats its input as that simplified
 * source text. Chinese and ChineseSimplified get the input back, ChineseTraditional uses the tw
 * map, and every other language uses the en map. When there is no entry, the input is returned,
 * and all paths turn a literal backslash-n into a line break. LoadLocale calls onLoaded after
 * success and after failure alike, so startup continues either way, with untranslated text if the
 * load failed.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Common.Res;
using Common.Log;
using Common.MiniJSON;

namespace Game
{
	public class LocaleMgr
	{
        /// <summary>
        /// The first entry for a given zh key wins, and later duplicates, including those from a
        /// second LoadLocale call, are ignored.
        /// </summary>
        private static Dictionary<string, string> _twDic = new Dictionary<string, string>();
        private static Dictionary<string, string> _enDic = new Dictionary<string, string>();

        public static void LoadLocale(Action onLoaded)
        {
            // The callback runs after the load, so Translate returns source text until parsing has
            // finished.
            ResLoader.LoadTxt(ResPath.GetRawUrl("locale.txt"), text =>
            {
                ParseLocaleText(text);

                if (onLoaded != null)
                {
                    onLoaded();
                }
            }, () =>
            {
                // On failure the maps stay as they were, and the flow goes on as if loaded.
                Common.Log.Logger.Log("cannot load locale.txt");

                if (onLoaded != null)
                {
                    onLoaded();
                }
            });
        }

        /// <summary>
        /// For example, a line {"zh":"开始","en":"Start"} makes Translate("开始", English) return
        /// "Start". With ChineseTraditional it returns "开始", because that line has no tw entry.
        /// </summary>
        public static string Translate(string input, SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                    return input.Replace("\\n", "\n");
                case SystemLanguage.ChineseTraditional:
                    if (_twDic.ContainsKey(input)) {
                        return _twDic[input].Replace("\\n", "\n");
                    }
                    else {
                        return input.Replace("\\n", "\n");
                    }

                default:
                    if(_enDic.ContainsKey(input)) {
                        return _enDic[input].Replace("\\n", "\n");
                    }
                    else {
                        return input.Replace("\\n", "\n");
                    }
            }
        }

        private static void ParseLocaleText(string text)
        {
            Common.Log.Logger.Log("parse locale.txt");
            StringReader sr = new StringReader(text);
            string line = null;
            while ((line = sr.ReadLine()) != null)
            {
                // Lines that deserialize to null are skipped instead of stopping the parse.
                var dic = (Dictionary<string, object>) Json.Deserialize(line);
                if (dic == null)
                {
                    continue;
                }

                string zh = null;
                string tw = null;
                string en = null;

                if (dic.ContainsKey("zh"))
                {
                    zh = (string) dic["zh"];
                }

                if (dic.ContainsKey("tw"))
                {
                    tw = (string) dic["tw"];
                }

                if (dic.ContainsKey("en"))
                {
                    en = (string) dic["en"];
                }

                if (zh != null)
                {
                    // A line without zh adds nothing, since zh is the lookup key for both maps.
                    if (tw != null && !_twDic.ContainsKey(zh))
                    {
                        _twDic.Add(zh, tw);
                    }

                    if (en != null && !_enDic.ContainsKey(zh))
                    {
                        _enDic.Add(zh, en);
                    }
                }
            }
        }
	}
}
