/*
 * Builds load URLs for bundles and raw files from platform-specific base paths. Init picks the
 * packaged base and the persistent base and must run before either getter. The packaged base is
 * the platform's StreamingAssets location, or in the editor the project's AssetBundles folder with
 * an Android subfolder. Paths listed in s_upgradeResDic resolve under the persistent base instead
 * of the packaged one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.Res
{
    public class ResPath
    {
        /// <summary>
        /// Paths whose files live under the persistent data path; only the presence of a key is
        /// checked, and the int value is not read here.
        /// </summary>
        static private Dictionary<string, int> s_upgradeResDic = new Dictionary<string, int>();
        static private string ResPackageBasePath = string.Empty;
        static private string ResPersistentBasePath = string.Empty;
        static private string PlatformFolder = string.Empty;

        public static void Init()
        {
            // The editor reads the Android bundle set from the AssetBundles folder next to the
            // project's Assets folder.
            if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                ResPackageBasePath = "file:///" + (Application.dataPath + "/../AssetBundles/");
                ResPersistentBasePath = "file:///" + (Application.persistentDataPath + "/");
                PlatformFolder = "Android/";
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                ResPackageBasePath = "file:///" + (Application.dataPath + "/Raw/");
                ResPersistentBasePath = (Application.persistentDataPath + "/");
                PlatformFolder = string.Empty;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                ResPackageBasePath = "jar:file://" + (Application.dataPath + "!/assets/");
                ResPersistentBasePath = (Application.persistentDataPath + "/");
                PlatformFolder = string.Empty;
            }
            else
            {
                // Other platforms use StreamingAssets for both bases.
                ResPackageBasePath = "file:///" + (Application.dataPath + "/StreamingAssets/");
                ResPersistentBasePath = ResPackageBasePath;
                PlatformFolder = string.Empty;
            }
        }

        public static void InitUpgradeResDic()
        {
        }

        public static string GetResUrl(string resPath)
        {
            if (s_upgradeResDic.ContainsKey(resPath))
            {
                return ResPersistentBasePath + resPath.ToLower();
            }
            else
            {
                return ResPackageBasePath + PlatformFolder + resPath.ToLower();
            }
        }

        /// <summary>
        /// Unlike GetResUrl, this keeps the path's case and adds no platform folder.
        /// </summary>
        public static string GetRawUrl(string rawPath)
        {
            if (s_upgradeResDic.ContainsKey(rawPath))
            {
                return ResPersistentBasePath + rawPath;
            }
            else
            {
                return ResPackageBasePath + rawPath;
            }
        }
    }
}
