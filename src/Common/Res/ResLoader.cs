/*
 * Loads raw bytes, text, asset bundles and single assets through Unity WWW coroutines. All of them
 * run on one lazily created ResLoader object that persists across scenes. Static sets record URLs
 * and asset keys in flight: a repeat LoadRaw or LoadTxt is dropped, while bundle and asset
 * coroutines wait. Bundles are cached for the session or until UnloadUnusedResCache, and loaded
 * assets are cached by bundle path plus name. UnloadUnusedResCache resets this state and stops
 * every pending coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common.Log;
using UnityEngine;
using Logger = Common.Log.Logger;

namespace Common.Res
{
	/// <summary>
	/// 资源加载器
	/// </summary>
    public class ResLoader : MonoBehaviour 
    {
		public const string CRYPT_KEY = "CHANGEME";

        /// <summary>
        /// Created on first access: a new GameObject kept across scene loads hosts every coroutine
        /// started here.
        /// </summary>
        static private ResLoader _instance = null;
        static public ResLoader Instance
        {
            get 
            {
                if(_instance == null)
                {
                    var go = new GameObject();
                    MonoBehaviour.DontDestroyOnLoad(go);
                    go.name = "ResLoader";
                    _instance = go.AddComponent<ResLoader>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Assets from LoadRes, keyed as "bundlePath|name". UnloadUnusedResCache drops those whose
        /// bundle path is not in the common bundle cache.
        /// </summary>
        static private Dictionary<string, UnityEngine.Object> _loadedObjDic = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Bundles loaded with ALWAYS_CACHE; nothing in this class removes them.
        /// </summary>
        static private Dictionary<string, UnityEngine.AssetBundle> _commonAssetBundelDic = new Dictionary<string, UnityEngine.AssetBundle>();
        /// <summary>
        /// Bundles loaded with TEMP_CACHE; UnloadUnusedResCache unloads and clears them.
        /// </summary>
        static private Dictionary<string, UnityEngine.AssetBundle> _tempAssetBundelDic = new Dictionary<string, UnityEngine.AssetBundle>();
        /// <summary>
        /// URLs downloading through LoadRawEnum or LoadAssetBundleEnum. The set is shared, so a raw
        /// load and a bundle load of the same URL wait for each other.
        /// </summary>
        static private HashSet<string> _loadingBundleSet = new HashSet<string>();
        /// <summary>
        /// LoadRes keys in flight, so concurrent requests for one asset download it once and the
        /// rest read the cache.
        /// </summary>
        static private HashSet<string> _loadingSet = new HashSet<string>();
        /// <summary>
        /// Scratch list for keys to remove, filled and emptied within one UnloadUnusedResCache
        /// call.
        /// </summary>
        static private List<string> _removeObjList = new List<string>();

        /// <summary>
        /// Drops the request, with no callback, if the URL is already downloading. Otherwise the
        /// coroutine adds the URL to the set before its first yield, so a repeat call in the same
        /// frame is caught.
        /// </summary>
        public static void LoadRaw(string url, Action<byte[]> onLoaded, Action onError = null, Action<float> onProgress = null, WWWForm form = null)
        {
            if (_loadingBundleSet.Contains(url))
            {
                Logger.Error("duplicate loading raw data, url=" + url);
                return;
            }
            Instance.StartCoroutine(Instance.LoadRawEnum(url, onLoaded, onError, onProgress, form));
        }

        /// <summary>
        /// Works like LoadRaw but decodes the bytes as UTF-8 before calling onLoaded; the decode is
        /// skipped when onLoaded is null.
        /// </summary>
        public static void LoadTxt(string url, Action<string> onLoaded, Action onError = null, Action<float> onProgress = null, WWWForm form = null)
        {
            if (_loadingBundleSet.Contains(url))
            {
                Logger.Error("duplicate loading text, url=" + url);
                return;
            }
            Instance.StartCoroutine(Instance.LoadRawEnum(url,
            (bytes) =>
            {
                if (onLoaded != null)
                {
                    string str = Encoding.UTF8.GetString(bytes);

                    onLoaded(str);
                }
            }, onError, onProgress, form));
        }

        /// <summary>
        /// There is no up-front duplicate check: the coroutine waits out any in-flight download of
        /// the URL, then reuses a cached bundle if one was stored.
        /// </summary>
        public static void LoadAssetBundle(string bundleUrl, Action<UnityEngine.AssetBundle> onLoaded, ABCacheType cacheType = ABCacheType.ALWAYS_CACHE, Action onError = null, Action<float> onProgress = null)
        {
            Instance.StartCoroutine(Instance.LoadAssetBundleEnum(bundleUrl, onLoaded, onError, onProgress, cacheType));
        }

        public static void LoadRes<T>(string name, string bundleUrl, Action<T> onLoaded, Action onError = null) where T : UnityEngine.Object
        {
            Instance.StartCoroutine(Instance.LoadResEnum<T>(name, bundleUrl, onLoaded, onError));
        }

        /// <summary>
        /// Waits frame by frame while the URL is in flight, marks it, downloads it and reports
        /// progress, ending with 1. It then calls at most one of onLoaded or onError before
        /// clearing the mark.
        /// </summary>
        IEnumerator LoadRawEnum(string url, Action<byte[]> onLoaded, Action onError, Action<float> onProgress, WWWForm form)
        {   
            while (_loadingBundleSet.Contains(url))
            {
                yield return 0;
            }
            _loadingBundleSet.Add(url);
            using (var www = (form != null) ? new WWW(url, form) : new WWW(url))
            {
                while (!www.isDone)
                {
                    if (onProgress != null)
                    {
                        onProgress(www.progress);
                    }
                    // Yielding the WWW suspends the coroutine until the download finishes.
                    yield return www;
                }
                if (onProgress != null)
                {
                    onProgress(1);
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    if (onLoaded != null)
                    {
                        onLoaded(www.bytes);
                    }
                }
                else
                {
                    Logger.Error(www.error);
                    if(onError != null)
                    {
                        onError();
                    }
                }
            }
            // Runs after the using block, so the mark is cleared after both success and error; if
            // the coroutine is stopped first, only UnloadUnusedResCache clears it.
            _loadingBundleSet.Remove(url);
        }

        /// <summary>
        /// Resolves a bundle from the caches or by downloading it, caches it according to
        /// cacheType, then passes it to onLoaded or calls onError.
        /// </summary>
        IEnumerator LoadAssetBundleEnum(string bundleUrl, Action<UnityEngine.AssetBundle> onLoaded, Action onError, Action<float> onProgress, ABCacheType cacheType)
        {
            while (_loadingBundleSet.Contains(bundleUrl))
            {
                yield return 0;
            }
            AssetBundle bundle = null;
            // A cached bundle, common first and then temp, is returned without downloading or
            // marking the URL.
            if (_commonAssetBundelDic.ContainsKey(bundleUrl))
            {
                bundle = _commonAssetBundelDic[bundleUrl];
            }
            else if (_tempAssetBundelDic.ContainsKey(bundleUrl))
            {
                bundle = _tempAssetBundelDic[bundleUrl];
            }
            else
            {
                _loadingBundleSet.Add(bundleUrl);
                using (var www = new WWW(bundleUrl))
                {
                    while (!www.isDone)
                    {
                        if (onProgress != null) { onProgress(www.progress); }
                        yield return www;
                    }

                    bundle = www.assetBundle;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Logger.Error("load AssetBundle error, wwwUrl=" + bundleUrl + ", error=" + www.error);
                    }
                    else if (bundle)
                    {
                        // NO_CACHE stores nothing here; that bundle is unloaded after the
                        // callback.
                        switch (cacheType)
                        {
                            case ABCacheType.ALWAYS_CACHE:
                                if (!_commonAssetBundelDic.ContainsKey(bundleUrl))
                                {
                                    _commonAssetBundelDic.Add(bundleUrl, bundle);
                                }
                                break;
                            case ABCacheType.TEMP_CACHE:
                                if (!_tempAssetBundelDic.ContainsKey(bundleUrl))
                                {
                                    _tempAssetBundelDic.Add(bundleUrl, bundle);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                _loadingBundleSet.Remove(bundleUrl);
            }
            // Uses Unity's object truth test, so an unloaded or destroyed bundle counts as
            // missing.
            if (bundle)
            {
                if(onProgress != null)
                {
                    onProgress(1.0f);
                }
                if(onLoaded != null)
                {
                    onLoaded(bundle);
                }
                // Unload(false) keeps assets already loaded from the bundle, so with NO_CACHE
                // onLoaded must load what it needs before returning.
                if (cacheType == ABCacheType.NO_CACHE)
                {
                    bundle.Unload(false);
                }
            }
            else
            {
                if (onError != null)
                {
                    onError();
                }
            }
        }

        IEnumerator LoadResEnum<T>(string name, string bundlePath, Action<T> onLoaded, Action onError) where T : UnityEngine.Object
        {
			var key = bundlePath + "|" + name;
			AssetBundle ab = null;
            while (_loadingSet.Contains(key))
            {
                yield return 0;
            }
            if (_loadedObjDic.ContainsKey(key))
            {
                if (onLoaded != null)
                {
                    T obj = (T)_loadedObjDic[key];
                    onLoaded(obj);
                }
                yield break;
            }
            _loadingSet.Add(key);
            var www = new WWW(bundlePath);
            yield return www;

            ab = www.assetBundle;
            T objLoaded = null;
            if (ab != null)
            {
				// LoadAsset filters by type; the as-cast gives null when the result is not a T,
				// which counts as failure below.
				var srcOBJ = ab.LoadAsset(name, (typeof(T)));
				if (srcOBJ) {
					objLoaded = srcOBJ as T;
				}
                ab.Unload(false);
            }
            www.Dispose();
            if (objLoaded != null)
            {
                // Only successes are cached; after a failure the key stays absent, so a later call
                // downloads again.
                _loadedObjDic.Add(key, objLoaded);
                if (onLoaded != null)
                {
                    onLoaded(objLoaded);
                }
            }
            else
            {
                Logger.Error("failed to load res file, bundle=" + bundlePath + ", objName=" + name);
                if (onError != null)
                {
                    onError();
                }
            }
            // Cleared on both paths, releasing any callers waiting on this key.
            _loadingSet.Remove(key);
        }

        /// <summary>
        /// Stops every coroutine on the loader, so pending loads never call back, and clears both
        /// in-flight sets to match.
        /// </summary>
        public static void UnloadUnusedResCache()
        {
            Instance.StopAllCoroutines();
            _loadingSet.Clear();
            _loadingBundleSet.Clear();

            // Each key's part before '|' is checked against the common bundle cache; assets whose
            // bundle URL was also loaded with ALWAYS_CACHE stay, and the rest are dropped.
            foreach (var cache in _loadedObjDic)
            {
                var keyParts = cache.Key.Split('|');
                if (!_commonAssetBundelDic.ContainsKey(keyParts[0]))
                {
                    _removeObjList.Add(cache.Key);
                }
            }

            // Removal happens after the loop because a dictionary cannot be changed while it is
            // being enumerated.
            for (int i = 0; i < _removeObjList.Count; ++i)
            {
                _loadedObjDic.Remove(_removeObjList[i]);
            }
            _removeObjList.Clear();

            foreach (var bundle in _tempAssetBundelDic)
            {
                bundle.Value.Unload(false);
            }
            _tempAssetBundelDic.Clear();

            // Frees assets that are no longer referenced, including those just dropped from the
            // cache.
            Resources.UnloadUnusedAssets();
        }
    }
}
