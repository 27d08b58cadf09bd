/*
 * Forwards three operations (saving a photo, copying text to the clipboard and launching a
 * scanner) to the Android side through AndroidCaller.Call, passing the current activity first.
 * Init, clipboard reading, the ad session, banners, interstitials and video ads have empty bodies
 * here, so calling them on this platform does nothing.
 */
using UnityEngine;

namespace AidTools
{
    class AidAndroid : AidTool
    {

        public override void Init()
        {
        }

        public override void SavePhoto(string path) {
            // The string selects the method on the Android side, and the object array is its
            // argument list: the activity, then the file path.
            AndroidCaller.Call("SavePhoto",
                      new object[] { AndroidCaller.Instance.Activity,path });
        }

        public override void CopyTextToClipboard(string text) {
            AndroidCaller.Call("CopyTextToClipboard",
                          new object[] { AndroidCaller.Instance.Activity, text });
        }

        public override void GetTextFromClipboard() {
        }

        public override void LaunchScanner() {
            AndroidCaller.Call("LaunchScanner",
                          new object[] { AndroidCaller.Instance.Activity });
        }

        public override void StartSession(string publisherID) {
        }

        public override void ShowBanner(string placeId, BannerPosition position, BannerMoveDirection direction) {
        }

        public override void RemoveBanner(BannerMoveDirection direction) {
        }

        public override void LoadInterstitial(string placeId) {
        }

        public override void ShowInterstitial(string placeId) {
        }

        public override void ShowVideoAd(string placeId, bool portrait) {
        }
    }
}
