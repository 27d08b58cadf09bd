/*
 * Chooses among rewarded-video ad networks kept as an ordered list of AdsDef codes. The static
 * constructor seeds a default list, SetAdsList replaces it by platform and region, and Init then
 * starts each listed network, so SetAdsList has to run before Init for the started networks to
 * match the list. HasAds and ShowAds walk the same list in order and act on the first network that
 * is ready. ShowAds reports each request, finish, skip and error to the server through App.RPC and
 * passes the outcome to the caller's callbacks.
 */
using System;
using System.Collections.Generic;
using AidTools;
using Common.Log;
using UnityEngine;
using Logger = Common.Log.Logger;

namespace Game
{
    public class AdsMgr
    {
        /// <summary>
        /// Ordered network codes; HasAds and ShowAds try earlier entries first.
        /// </summary>
        static List<string> _adsList;

        static AdsMgr()
        {
            // Default order, Vungle before Unity, used until SetAdsList replaces it.
            _adsList = new List<string>();
            // 默认配置
            _adsList.Add(AdsDef.VungleAds);
            _adsList.Add(AdsDef.UnityAds);
        }

        /// <summary>
        /// True once any listed network can play now. Unity and Vungle are asked whether they are
        /// ready, while a Chance entry counts as available without a check. An empty list, or one
        /// holding only codes outside these three, gives false.
        /// </summary>
        public static bool HasAds
        {
            get
            {
                if (_adsList.Count <= 0)
                    return false;

                for (int i = 0; i < _adsList.Count; i++)
                {
                    switch (_adsList[i])
                    {
                        case AdsDef.UnityAds:
                            if (UnityAdsHelper.IsReady("rewardedVideo"))
                                return true;
                            break;
                        case AdsDef.VungleAds:
                            if (VungleAdsHelper.IsReady)
                                return true;
                            break;
                        case AdsDef.ChanceAds:
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The list is cleared first, so the default list is gone even when nothing is added back.
        /// On Android a code is kept only for the OverSea location, so a China Android build ends
        /// with an empty list and HasAds false. On iPhone and in the Windows and Mac editors all
        /// codes are kept in their given order, and any other platform ends empty.
        /// </summary>
        public static void SetAdsList(List<string> adsList)
        {
            _adsList.Clear();
            for (int i = 0; i < adsList.Count; i++)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (ExportSetting.Location == LocationEnum.OverSea)
                        _adsList.Add(adsList[i]);
                    continue;
                }

                if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor)
                {
                    _adsList.Add(adsList[i]);
                }
            }
        }

        /// <summary>
        /// Starts the network for each entry in turn and skips unknown codes; a Unity entry listed
        /// twice creates two UnityAds objects.
        /// </summary>
        public static void Init()
        {
            for (int i = 0; i < _adsList.Count; i++)
            {
                switch (_adsList[i])
                {
                    case AdsDef.UnityAds:
                        

                        // Unity ads are driven by a UnityAdsHelper component, so a new GameObject
                        // is made to host it.
                        var go = new GameObject("UnityAds");
                        go.AddComponent<UnityAdsHelper>();
                        break;
                    case AdsDef.VungleAds:
                        VungleAdsHelper.Init();
                        break;
                    case AdsDef.ChanceAds:
                        AidTool.Instance.StartSession("YOUR_CHANCE_APP_ID");
                        break;
                    default:

                        break;
                }

               
            }
        }

        /// <summary>
        /// Walks the list in order and stops at the first network whose playback starts, which sets
        /// pass. onFinish and onError then come later from that network's callbacks, and a skip
        /// only reports a statistic and calls neither. If the list is empty or no network starts,
        /// onError runs at once, before the method returns.
        /// </summary>
        public static void ShowAds(Action onFinish, Action onError)
        {
            bool pass = false;
            string adsType = AdsDef.Unknown;
            for (int i = 0; i < _adsList.Count; i++)
            {
                adsType = _adsList[i];
                switch (adsType)
                {
                    case AdsDef.ChanceAds:
                        // Assigned before ShowVideoAd is called; each call replaces the handler
                        // left by the previous one.
                        AidTool.Instance.OnAdVideoMessage = delegate (string msg)
                        {
                            switch (msg)
                            {
                                case "playVideoFinished":
                                    App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.FINISH_ADS, adsType);
                                    onFinish();
                                    break;
                                case "videoADExitPlayWhenLoading":
                                    App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.SKIP_ADS, adsType);
                                    break;
                                case "requestVideoADError":
                                case "loadAdFailureWithError":
                                case "cancelPlayWithError":
                                case "showVideoADError":
                                    App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.ERROR_ADS, adsType);
                                    onError();
                                    break;

                                default:
                                    break;
                            }
                        };
                        // A throw from ShowVideoAd reports an error and leaves pass false, so the
                        // loop moves on to the next network; if no other plays, onError runs below.
                        try
                        {
                            App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.REQ_ADS, adsType);
                            AidTool.Instance.ShowVideoAd(Constant.CHANCE_PLACEMENT_ID, false);
                            pass = true;
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e.Message, e);
                            App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.ERROR_ADS, adsType);
                        }
                        break;
                    case AdsDef.UnityAds:
                        // Only a ready Unity placement counts; otherwise pass stays false and the
                        // next network in the list is tried.
                        if (UnityAdsHelper.IsReady("rewardedVideo"))
                        {
                            App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.REQ_ADS, adsType);
                            UnityAdsHelper.ShowAd("rewardedVideo", () =>
                            {
                                App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.FINISH_ADS, adsType);
                                onFinish();
                            }, () =>
                            {
                                

                                App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.SKIP_ADS, adsType);
                            }, () =>
                            {
                                App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.ERROR_ADS, adsType);
                                onError();
                            });
                            pass = true;
                        }
                        break;
                    case AdsDef.VungleAds:
                        // Same readiness gate as the Unity branch, using Vungle's own flag and
                        // callbacks.
                        if (VungleAdsHelper.IsReady)
                        {
                            VungleAdsHelper.ShowAds(() =>
                            {
                                App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.FINISH_ADS, adsType);
                                onFinish();
                            }, () =>
                            {
                                

                                App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.SKIP_ADS, adsType);
                            }, () =>
                            {
                                App.RPC.Send(ServerGSCmdsCodes.UPLOAD_AD_DATA, StatDef.ERROR_ADS, adsType);
                                onError();
                            });
                            pass = true;
                        }
                        break;

                }
                // Stop at the first network that started, so only one ad plays per call.
                if (pass)
                    break;
            }

            if (!pass)
            {
                Debug.LogError("##### all error");
                onError();
            }
                
        }
    }
}
