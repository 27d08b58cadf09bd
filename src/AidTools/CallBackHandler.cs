/*
 * Sends each incoming result code and message to the callback field that matches it. Codes that
 * match no case go to OnUnkownError with the raw integer. It also defines a small code-plus-string
 * record that converts to and from a JSON object with MiniJSON. Assign the delegates before
 * results start to arrive; a result for an unassigned delegate is dropped with no trace.
 */
using System;
using System.Collections.Generic;

namespace AidTools
{
    /// <summary>
    /// Pairs a numeric result code with a free-form expansion string.
    /// </summary>
    public class ResultData
    {
        public ResultData()
        {
        }
        public int resultCode
        {
            get;set;
        }
        public string expansion
        {
            get; set;
        }

        /// <summary>
        /// Both keys are always written, even when expansion is null. For example, resultCode 3
        /// with expansion "ok" gives an object holding resultCode 3 and expansion "ok".
        /// </summary>
        public string ToJsonStr()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("resultCode", resultCode);
            data.Add("expansion", expansion);

            return Common.MiniJSON.Json.Serialize(data);
        }
    }
    /// <summary>
    /// Holds one public delegate per kind of result. OnResult is the single entry point that
    /// chooses which delegate to call.
    /// </summary>
    public  class CallBackHandler
    {

        /// <summary>
        /// Takes the original int because that code has no case below.
        /// </summary>
        public Action<int, string> OnUnkownError;
        public Action<string> OnInitSuccess;
        public Action<string> OnInitFail;
        public Action<string> OnSavePhoto;
        public Action<string> OnCopyTextToClipboard;
        public Action<string> OnGetTextToClipboard;
        public Action<string> OnScannerMessage;
        public Action<string> OnScannerEvent;
        public Action<string>  OnDecoderMessage;
        public Action<string>  OnAdBannerMessage;
        public Action<string>  OnAdInterstitialMessage;
        public Action<string>  OnAdVideoMessage;
        /// <summary>
        /// Casting an int to the enum never throws, so a value with no case, such as a code the
        /// enum doesn't name, falls through to default. msg is passed on unchanged, and no JSON
        /// parsing happens in this method.
        /// </summary>
        public void OnResult(int resultCode, string msg)
        {
            switch ((ResultCode)resultCode)
            {
                case ResultCode.CODE_INIT_SUCCESS:
                    if (OnInitSuccess != null)
                    {
                        OnInitSuccess(msg);
                    }
                    break;

                case ResultCode.CODE_INIT_FAIL:
                    if (OnInitFail != null)
                    {
                        OnInitFail(msg);
                    }
                    break;

                case ResultCode.CODE_SAVE_PHOTO:
                    if (OnSavePhoto != null)
                    {
                        OnSavePhoto(msg);
                    }
                    break;

                case ResultCode.CODE_COPY_TEXT_TO_CLIPBOARD:
                    if (OnCopyTextToClipboard != null)
                    {
                        OnCopyTextToClipboard(msg);
                    }
                    break;

                case ResultCode.CODE_GET_TEXT_FROM_CLIPBOARD:
                    if (OnGetTextToClipboard != null)
                    {
                        OnGetTextToClipboard(msg);
                    }
                    break;

                case ResultCode.CODE_ON_SCANNERMESSAGE:
                    if (OnScannerMessage != null)
                    {
                        OnScannerMessage(msg);
                    }
                    break;
                case ResultCode.CODE_ON_SCANNEREVENT:
                    if (OnScannerEvent != null)
                    {
                        OnScannerEvent(msg);
                    }
                    break;
                case ResultCode.CODE_ON_DECODERMESSAGE:
                    if (OnDecoderMessage != null)
                    {
                        OnDecoderMessage(msg);
                    }
                    break;
                case ResultCode.CODE_AD_BANNER_MESSAGE:
                    if (OnAdBannerMessage != null)
                    {
                        OnAdBannerMessage(msg);
                    }
                    break;
                case ResultCode.CODE_AD_INTERSTITIAL_MESSAGE:
                    if (OnAdInterstitialMessage != null)
                    {
                        OnAdInterstitialMessage(msg);
                    }
                    break;
                case ResultCode.CODE_AD_VIDEO_MESSAGE:
                    if (OnAdVideoMessage != null)
                    {
                        OnAdVideoMessage(msg);
                    }
                    break;
                // Catches every code not listed above. The code is reported here even when a
                // matching delegate exists but the enum has no case for it.
                default:
                    if (OnUnkownError != null)
                    {
                        OnUnkownError(resultCode, msg); ;
                    }
                    break;
            }





        }


        /// <summary>
        /// Returns null when Deserialize gives null. If the JSON top level is not an object, for
        /// example an array, the `as` cast yields null and ContainsKey throws
        /// NullReferenceException.
        /// </summary>
        private ResultData parseResult(string str)
        {
            object obj = Common.MiniJSON.Json.Deserialize(str);
            if (obj != null)
            {
                Dictionary<string, object> dic = obj as Dictionary<string, object>;

                // Keys that are missing keep their defaults, so an empty object {} gives
                // resultCode 0 and expansion null.
                ResultData data = new ResultData();
                if (dic.ContainsKey("resultCode"))
                {
                    // The value goes through its string form, so any number type works; a number
                    // outside the int range makes int.Parse throw OverflowException.
                    data.resultCode = int.Parse(dic["resultCode"].ToString());
                }
                if (dic.ContainsKey("expansion"))
                {

                    // The value is converted with ToString, so a non-string JSON value is kept as
                    // its text form.
                    data.expansion = dic["expansion"].ToString();
                }
                return data;

            }
            return null;
        }

    }
}
