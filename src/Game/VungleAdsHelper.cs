/*
 * Wraps the Vungle SDK. Init passes the Android ID and an iOS ID chosen by ExportSetting.Location,
 * and subscribes one completion handler. ShowAds stores the caller's callbacks in static fields
 * and plays an ad. When the ad finishes, the handler calls the stored finish callback for a
 * completed view, or the skip callback when the view was incomplete but the call to action was
 * clicked. Init must run before ShowAds, and each ShowAds call replaces the callbacks of the one
 * before.
 */
using System;

using Common.Log;

namespace Game
{
    public class VungleAdsHelper
    {
        private static string androidID = "VUNGLE_ANDROID_APP_ID";
        private static string iosID = "VUNGLE_IOS_APP_ID";
        private static string iosIDCN = "VUNGLE_IOS_CN_APP_ID";

        public static bool IsReady
        {
            get
            {
                return Vungle.isAdvertAvailable();
            }
        }

        public static void Init()
        {
            // The iOS ID is chosen by the export location: OverSea uses iosID, and any other
            // location uses iosIDCN.
            Vungle.init(androidID, ExportSetting.Location == LocationEnum.OverSea ? iosID : iosIDCN, string.Empty);

            Vungle.onAdFinishedEvent += (AdFinishedEventArgs a) =>
            {
                // When the view was incomplete and the call to action was not clicked, neither
                // callback runs.
                if (a.IsCompletedView)
                {
                    if (_onFinish != null)
                    {
                        _onFinish();
                    }
                }
                else if (a.WasCallToActionClicked)
                {
                    if (_onSkip != null)
                    {
                        _onSkip();
                    }
                }
            };

            Vungle.onLogEvent += msg => { Logger.Error(msg);  };
        }

        private static Action _onFinish;
        private static Action _onSkip;
        private static Action _onError;

        public static void ShowAds(Action handleFinished, Action handleSkipped, Action handleFailed)
        {
            // The callbacks are stored before playAd, because the finish event reads these fields
            // whenever it arrives.
            _onFinish = handleFinished;
            _onSkip = handleSkipped;
            _onError = handleFailed;

            Vungle.playAd();
        }
    }
}
