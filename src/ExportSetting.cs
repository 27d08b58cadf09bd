using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
#endif

public class ExportSetting : ScriptableObject
{
    const string ExportSettingAssetName = "ExportSetting";
    const string ExportSettingAssetPath = "Resources";
    const string ExportSettingsAssetExtension = ".asset";

    public static readonly string[] LANGUAGES = new string[] { "Simple Chinese", "Traditional Chinese", "English" };
    public static readonly string[] LOCATIONS = new string[] { "China", "OverSea" };
    public static readonly string[] PARTERNERS = new string[]
    {
            "1:Test",
            "2:TapTap",
            "3:应用宝",
            "4:亲加",
            "100:AppStoreCN",
            "101:AppStoreOS",
            "102:GooglePlayOS",
            "999:BanShu",
            "1000:Quick",
    };

    [SerializeField]
    private LocationEnum _location;
    [SerializeField]
    private LanguageEnum _language;
    [SerializeField]
    private string[] _productNames = new string[2];
    [SerializeField]
    private int[] _androidVerCodes = new int[2];
    [SerializeField]
    private string[] _versions = new string[2];
    [SerializeField]
    private string[] _ossUrls = new string[2];
    [SerializeField]
    private string[] _loginUrls = new string[2];
    [SerializeField]
    private string[] _shortUrlServiceUrls = new string[2];
    [SerializeField]
    private string[] _downloadUrls = new string[2];
    [SerializeField]
    private int[] _parternerIdxs = new int[2];


    [SerializeField]
    private string[] _bundleIDs = new string[PARTERNERS.Length];


    static ExportSetting s_instance = null;
    public static ExportSetting Instance
    {
        get
        {
            if (s_instance == null)
            {

                s_instance = Resources.Load(ExportSettingAssetName) as ExportSetting;
                if (s_instance == null)
                {
                    // If not found, autocreate the asset object; in the editor it is saved as the
                    // Resources asset, so edited settings outlive a reload.
                    s_instance = CreateInstance<ExportSetting>();
#if UNITY_EDITOR
                    if (!AssetDatabase.IsValidFolder("Assets/" + ExportSettingAssetPath))
                        AssetDatabase.CreateFolder("Assets", ExportSettingAssetPath);
                    AssetDatabase.CreateAsset(s_instance, "Assets/" + ExportSettingAssetPath + "/" + ExportSettingAssetName + ExportSettingsAssetExtension);
#endif
                }
            }
            return s_instance;
        }
    }



    #region
    public static LocationEnum Location
    {
        get
        {
            return Instance._location;
        }
        set
        {
            Instance._location = value;

            DirtyEditor();
        }
    }
    #endregion

    #region public
    public static string BundleID
    {
        get
        {
            return Instance._bundleIDs[ParternerIdx];
        }
        set
        {
            Instance._bundleIDs[ParternerIdx] = value;
            DirtyEditor();
        }
    }


    public static LanguageEnum Language
    {
        get
        {
            return Instance._language;
        }
        set
        {
            Instance._language = value;
            DirtyEditor();
        }
    }

    public static string ProductName
    {
        get
        {
            return Instance._productNames[(int)Location];
        }
        set
        {
            Instance._productNames[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static string Version
    {
        get
        {
            return Instance._versions[(int)Location];
        }
        set
        {
            Instance._versions[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static int BuildCode
    {
        get
        {
            return Instance._androidVerCodes[(int)Location];
        }
        set
        {
            Instance._androidVerCodes[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static string OssUrl
    {
        get
        {
            return Instance._ossUrls[(int)Location];
        }
        set
        {
            Instance._ossUrls[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static string LoginUrl
    {
        get
        {
            return Instance._loginUrls[(int)Location];
        }
        set
        {
            Instance._loginUrls[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static string ShortUrlServiceUrl
    {
        get
        {
            return Instance._shortUrlServiceUrls[(int)Location];
        }
        set
        {
            Instance._shortUrlServiceUrls[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static string DownloadUrl
    {
        get
        {
            return Instance._downloadUrls[(int)Location];
        }
        set
        {
            Instance._downloadUrls[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static int ParternerIdx
    {
        get
        {
            return Instance._parternerIdxs[(int)Location];
        }
        set
        {
            Instance._parternerIdxs[(int)Location] = value;
            DirtyEditor();
        }
    }

    public static string ParternerID
    {
        get
        {
            var parterner = PARTERNERS[ParternerIdx];
            var arr = parterner.Split(':');
            return arr[0];
        }
    }
    #endregion

    static void DirtyEditor()
    {
#if UNITY_EDITOR
        EditorUtility.SetDirty(Instance);
        AssetDatabase.SaveAssets();
#endif
    }
}
