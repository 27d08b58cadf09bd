/*
 * Abstract contract for the native helpers: photo saving, clipboard, scanner and advertising
 * calls. Instance lazily creates the one implementation, which is always AidAndroid here. It also
 * registers that object as AidCallBack's handler, so the first access creates the persistent
 * callback GameObject as well.
 */
using UnityEngine;

namespace AidTools
{
    /// <summary>
    /// 原生担任的角色
    /// </summary>
    public abstract class AidTool : CallBackHandler
    {
        private static AidTool _instance;

        public abstract void Init();
        public abstract void SavePhoto(string path);
        public abstract void CopyTextToClipboard(string path);
        public abstract void GetTextFromClipboard();
        public abstract void LaunchScanner();
        public abstract void StartSession(string publisherID);
        public abstract void ShowBanner(string placeId, BannerPosition position, BannerMoveDirection direction);
        public abstract void RemoveBanner(BannerMoveDirection direction);
        public abstract void LoadInterstitial(string placeId);
        public abstract void ShowInterstitial(string placeId);
        public abstract void ShowVideoAd(string placeId, bool portrait);

        public static AidTool Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AidAndroid();
                    // Registering here ensures that native results reach the same object the
                    // caller uses, for example the OnSavePhoto delegate set in SaveSpriteToImage.
                    AidCallBack.Instance.SetCallbackHandler(_instance);
                }
                return _instance;
            }
        }
    }
}
