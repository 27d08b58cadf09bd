using System;
using System.Globalization;
using UnityEngine;

namespace Common.Utils
{
    public static class LanguageHelper
    {
        /// <summary>
        /// The machine's UI culture as a SystemLanguage: Chinese by script or region, any other
        /// language by its English name when SystemLanguage has it, else English (also for the
        /// invariant culture).
        /// </summary>
        public static SystemLanguage GetSystemLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            string name = culture.Name;
            if (name == "zh" || name.StartsWith("zh-", StringComparison.OrdinalIgnoreCase))
            {
                switch (name.ToLowerInvariant())
                {
                    case "zh-tw": case "zh-hk": case "zh-mo": case "zh-cht":
                        return SystemLanguage.ChineseTraditional;
                    default:
                        return name.StartsWith("zh-Hant", StringComparison.OrdinalIgnoreCase)
                            ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
            }
            if (culture.Equals(CultureInfo.InvariantCulture))
            {
                return SystemLanguage.English;
            }
            // "fr-FR" -> "French", "Norwegian Bokmål" -> "Norwegian".
            while (!culture.IsNeutralCulture && !culture.Parent.Equals(CultureInfo.InvariantCulture))
            {
                culture = culture.Parent;
            }
            string english = culture.EnglishName.Split(' ', '(')[0];
            SystemLanguage lang;
            return Enum.TryParse(english, true, out lang) ? lang : SystemLanguage.English;
        }
    }
}
