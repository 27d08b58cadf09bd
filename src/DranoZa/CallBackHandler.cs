/*
 * Sends native SDK results to typed callbacks. Each code is chosen by a switch on ResultCode.
 * Login and account-switch successes are first parsed from a JSON message into a LoginResult, and
 * every other case passes the raw message string. Codes without a case reach OnUnkownError with
 * the raw integer. It also defines a code, platform and expansion record that converts to and from
 * a JSON object.
 */
using System;
using System.Collections.Generic;

namespace DranoZa
{
    /// <summary>
    /// Like the AidTools record, but it also carries a platform string.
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
        public string platform
        {
            get; set;
        }

        /// <summary>
        /// Writes all three keys whether or not they are set, so unset strings appear with null
        /// values.
        /// </summary>
        public  string ToJsonStr(){
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("resultCode",resultCode);
            data.Add("platform", platform);
            data.Add("expansion",expansion);

            return Common.MiniJSON.Json.Serialize(data);
        }
    }
    /// <summary>
    /// Holds one public delegate per SDK outcome. OnResult is the only method that reads them, and
    /// a result whose delegate is null is dropped silently.
    /// </summary>
    public  class CallbackHandler
    {

    
        /// <summary>
        /// Receives the original int because the switch found no case for it.
        /// </summary>
        public Action<int, string> OnUnkownError;
        public Action<string>  OnInitSuccess;
        public Action<string>  OnInitFail;
        public Action<string>  OnUnInit;
        /// <summary>
        /// Unlike most callbacks, this receives a parsed LoginResult, not the message text. The
        /// value can be null when the message deserializes to null.
        /// </summary>
        public Action<LoginResult>  OnLoginSuccess;
        public Action<string>  OnLoginFail;
        public Action<string>  OnLoginTimeOut;
        public Action<string>  OnUnLogin;
        public Action<string>  OnLogoutSuccess;
        public Action<string>  OnLogoutFail;
        public Action<string>  OnPaySuccess;
        public Action<string>  OnPayFail;
        public Action<string>  OnPayRefundOrCancel;
        public Action<string>  OnShareSuccess;
        public Action<string>  OnShareFail;
        public Action<string>  OnRegisterSuccess;
        public Action<string>  OnRegisterFail;
        public Action<string>  OnRegisterTimeOut;
        public Action<string>  OnRandRegSuccess;
        public Action<string>  OnRandRegFail;
        public Action<string>  OnRandRegTimeout;
        /// <summary>
        /// Uses the same LoginResult shape as a login, since both carry the account's session data.
        /// </summary>
        public Action<LoginResult>  OnSwitchAccountSuccess;
        public Action<string>  OnSwitchAccountFail;

        /// <summary>
        /// Only the two success-with-account cases parse msg, and only when someone is subscribed.
        /// A message whose top level is not a JSON object throws out of this method, but only for
        /// those two codes.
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
                case ResultCode.CODE_UNINIT:
                    if (OnUnInit != null)
                    {
                        OnUnInit(msg);
                    }
                    break;
                // Parsing happens inside the null check, so an unsubscribed login success costs no
                // JSON work and can never throw.
                case ResultCode.CODE_LOGIN_SUCCESS:
                    if (OnLoginSuccess != null)
                    {
                        LoginResult data = parseLoginResult(msg);
                        OnLoginSuccess(data);
                    }
                    break;
                case ResultCode.CODE_LOGIN_FAIL:
                    if (OnLoginFail != null)
                    {
                        OnLoginFail(msg);
                    }
                    break;
                case ResultCode.CODE_LOGIN_TIMEOUT:
                    if (OnLoginTimeOut != null)
                    {
                        OnLoginTimeOut(msg);
                    }
                    break;
                case ResultCode.CODE_UNLOGIN:
                    if (OnUnLogin != null)
                    {
                        OnUnLogin(msg);
                    }
                    break;
                case ResultCode.CODE_LOGOUT_SUCCESS:
                    if (OnLogoutSuccess != null)
                    {
                        OnLogoutSuccess(msg);
                    }
                    break;
                case ResultCode.CODE_LOGOUT_FAIL:
                    if (OnLogoutFail != null)
                    {
                        OnLogoutFail(msg);
                    }
                    break;
                case ResultCode.CODE_PAY_SUCCESS:
                    if (OnPaySuccess != null)
                    {
                        OnPaySuccess(msg);
                    }
                    break;
                case ResultCode.CODE_PAY_FAIL:
                    if (OnPayFail != null)
                    {
                        OnPayFail(msg);
                    }
                    break;
                case ResultCode.CODE_PAY_REFUND_OR_CANCELED:
                    if (OnPayRefundOrCancel != null)
                    {
                        OnPayRefundOrCancel(msg);
                    }
                    break;
                case ResultCode.CODE_SHARE_SUCCESS:
                    if (OnShareSuccess != null)
                    {
                        OnShareSuccess(msg);
                    }
                    break;
                case ResultCode.CODE_SHARE_FAIL:
                    if (OnShareFail != null)
                    {
                        OnShareFail(msg);
                    }
                    break;
                case ResultCode.CODE_REGISTER_SUCCESS:
                    if (OnRegisterSuccess != null)
                    {
                        OnRegisterSuccess(msg);
                    }
                    break;
                case ResultCode.CODE_REGISTER_FAILED:
                    if (OnRegisterFail != null)
                    {
                        OnRegisterFail(msg);
                    }
                    break;
                case ResultCode.CODE_REGISTER_TIMEOUT:
                    if (OnRegisterTimeOut != null)
                    {
                        OnRegisterTimeOut(msg);
                    }
                    break;
                case ResultCode.CODE_RAND_REG_SUCCESS:
                    if (OnRandRegSuccess != null)
                    {
                        OnRandRegSuccess(msg);
                    }
                    break;
                case ResultCode.CODE_RAND_REG_FAIL:
                    if (OnRandRegFail != null)
                    {
                        OnRandRegFail(msg);
                    }
                    break;
                case ResultCode.CODE_RAND_REG_TIMEOUT:
                    if (OnRandRegTimeout != null)
                    {
                        OnRandRegTimeout(msg);
                    }
                    break;
                // Parsed by the same routine as a login success, so it has the same null and
                // exception behaviour.
                case ResultCode.CODE_SWITCHACCOUNT_SUCCESS:
                    if (OnSwitchAccountSuccess != null)
                    {
                        LoginResult data = parseLoginResult(msg);
                        OnSwitchAccountSuccess(data);
                    }
                    break;
                case ResultCode.CODE_SWITCHACCOUNT_FAIL:
                    if (OnSwitchAccountFail != null)
                    {
                        OnSwitchAccountFail(msg);
                    }
                    break;

                // Receives any code missing from the cases above, including codes the enum may
                // name but that have no branch here.
                default:
                    if (OnUnkownError != null)
                    {
                        OnUnkownError(resultCode, msg); ;
                    }
                    break;
            }





        }

        /// <summary>
        /// Reads resultCode, expansion and platform from a JSON object. It returns null when
        /// Deserialize gives null, and throws NullReferenceException when the top level is not an
        /// object.
        /// </summary>
        private ResultData parseResult(string str)
        {
            object obj = Common.MiniJSON.Json.Deserialize(str);
            if (obj != null)
            {
                Dictionary<string, object> dic = obj as Dictionary<string, object>;

                ResultData data = new ResultData();
                if (dic.ContainsKey("resultCode"))
                {
                    // Going through ToString accepts any numeric JSON type, but a value outside
                    // the int range makes int.Parse throw OverflowException.
                    data.resultCode = int.Parse(dic["resultCode"].ToString());
                }
                if (dic.ContainsKey("expansion"))
                {
                
                    data.expansion = dic["expansion"].ToString();
                }
                if (dic.ContainsKey("platform"))
                {
                
                    data.platform= dic["platform"].ToString();
                }
                return data;

            }
            return null;
        }

        /// <summary>
        /// Copies up to four keys into a LoginResult, converting each with ToString, and leaves
        /// missing keys as null. For example, {"sid":"abc","channel":12} gives sid "abc" and
        /// channel "12", with expansion and platform null.
        /// </summary>
        private LoginResult parseLoginResult(string str)
        {


            object obj = Common.MiniJSON.Json.Deserialize(str);
            if (obj != null)
            {
                // If the JSON is not an object, dic is null and the first ContainsKey throws.
                Dictionary<string, object> dic = obj as Dictionary<string, object>;

                LoginResult data = new LoginResult();
                if (dic.ContainsKey("sid"))
                {
                    data.sid = dic["sid"].ToString();
                }
                if (dic.ContainsKey("expansion"))
                {
                    data.expansion = dic["expansion"].ToString();
                }
                if (dic.ContainsKey("channel"))
                {
                    data.channel = dic["channel"].ToString();
                }
                if (dic.ContainsKey("platform"))
                {
                    data.platform = dic["platform"].ToString();
                }
                return data;

            }
            return null;
        }


    }
}
