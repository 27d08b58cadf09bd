/*
 * Builds signed URLs for an account service's register, login and password-change endpoints, loads
 * them through ResLoader.LoadTxt, and turns the JSON reply into success or error callbacks. Each
 * request carries the user name, the password or passwords, a timestamp and a signature derived
 * from the user name, the timestamp and the key set by Init, so Init should run before any
 * request. All three methods handle replies the same way: a missing or unreadable return_code
 * yields RET_CODE_ERROR, code 1 means success, and any other code is logged and passed to onError.
 * A failed load also reports RET_CODE_ERROR.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Common.Res;
using Common.MiniJSON;
using Common.Utils;

namespace Common.OSS
{
    /// 调用帐号平台的登录服务
    public class LoginMgr
    {
        /// <summary>
        /// onError receives either the service's own return_code or RET_CODE_ERROR when no usable
        /// code exists.
        /// </summary>
        private const int RET_CODE_SUCCESS = 1;
        private const int RET_CODE_ERROR = -99999;

        private string _key = string.Empty;

        /// <summary>
        /// Shared instance; the constructor is also public, so other instances with their own key
        /// can exist.
        /// </summary>
        public static LoginMgr s_instance = new LoginMgr();
        public static LoginMgr Instance { get { return s_instance; } }

        public LoginMgr()
        {
        }
        public void Init(string key)
        {
            _key = key;
        }
        ///< 注册接口
        public void Register(string url, string uname, string pwd, Action<string> onSuccess, Action<int> onError)
        {
            // The signature is the MD5 string of user name, timestamp and key concatenated,
            // keeping the 28 characters that start at index 2.
            long ts = TimeUtil.GetTimestamp(DateTime.Now);
            string md5Original = string.Format("{0}{1}{2}", uname, ts, _key);
            string sign = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(2, 28);
            StringBuilder sb = new StringBuilder();
            // The user name and password are URL-encoded; the timestamp and signature are appended
            // as they are.
            sb.Append(url).Append("?user=").Append(SysUtil.UrlEncode(uname)).Append("&pwd=").Append(SysUtil.UrlEncode(pwd)).Append("&timestamp=").Append(ts).Append("&sign=").Append(sign);
            ///< 加载
            ResLoader.LoadTxt(sb.ToString(), (string text) =>
            {
                // JSON that is not an object, or cannot be parsed, falls back to an empty
                // dictionary, which leaves code at RET_CODE_ERROR and routes the reply to onError.
                var dict = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = RET_CODE_ERROR;
                string msg = string.Empty;
                if (dict.ContainsKey("return_code"))
                {
                    code = (int)dict["return_code"];
                }
                if (dict.ContainsKey("return_msg"))
                {
                    msg = (string)dict["return_msg"];
                }
                switch (code)
                {
                    case RET_CODE_SUCCESS:
                        {
                            string user;
                            // A success code without a user field is treated as an error, and
                            // onError then receives code 1.
                            if (dict.ContainsKey("user"))
                            {
                                user = (string)dict["user"];
                                if (onSuccess != null)
                                {
                                    onSuccess(user);
                                }
                            }
                            else
                            {
                                Log.Logger.Error("json string error, str=" + text);
                                if (onError != null)
                                {
                                    onError(code);
                                }
                            }
                            break;
                        }
                    default:
                        {
                            Log.Logger.Error("register error, code=" + code + ", msg=" + msg);
                            if (onError != null)
                            {
                                onError(code);
                            }
                            break;
                        }
                }
            }
            , () => {
                // A load failure is logged, and reported, only when an error callback was given.
                if (onError != null)
                {
                    Log.Logger.Error(url);
                    onError(RET_CODE_ERROR);
                }
            }, null, null);
        }
        ///< 登录接口
        public void Login(string url, string uname, string pwd, Action<string> onSuccess, Action<int> onError)
        {
            long ts = TimeUtil.GetTimestamp(DateTime.Now);
            string md5Original = string.Format("{0}{1}{2}", uname, ts, _key);
            string sign = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(2, 28);
            StringBuilder sb = new StringBuilder();
            sb.Append(url).Append("?user=").Append(SysUtil.UrlEncode(uname)).Append("&pwd=").Append(SysUtil.UrlEncode(pwd)).Append("&timestamp=").Append(ts).Append("&sign=").Append(sign);
            ResLoader.LoadTxt(sb.ToString(), (string text) =>
            {
                var dict = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = RET_CODE_ERROR;
                string msg = string.Empty;
                if (dict.ContainsKey("return_code"))
                {
                    code = (int)dict["return_code"];
                }
                if (dict.ContainsKey("return_msg"))
                {
                    msg = (string)dict["return_msg"];
                }
                switch (code)
                {
                    case RET_CODE_SUCCESS:
                        {
                            string user,sessionkey;
                            user = string.Empty;
                            sessionkey = string.Empty;
                            // Unlike Register, success here does not require the user field:
                            // onSuccess receives an empty string when it is absent.
                            if (dict.ContainsKey("user"))
                            {
                                user = (string)dict["user"];
                            }
                            if(dict.ContainsKey("sessionkey"))
                            {
                                sessionkey = (string)dict["sessionkey"];
                            }
                            if (onSuccess != null)
                            {
                                onSuccess(user);
                            }
                            break;
                        }
                    default:
                        {
                            Log.Logger.Error("login error, code=" + code + ", msg=" + msg);
                            if (onError != null)
                            {
                                onError(code);
                            }
                            break;
                        }
                }
            }
            , () => {
                if (onError != null)
                {
                    Log.Logger.Error(url);
                    onError(RET_CODE_ERROR);
                }
            }, null, null);
        }
        ///< 修改密码接口
        public void ChangePwd(string url, string uname, string pwd, string newPwd, Action onSuccess, Action<int> onError)
        {
            long ts = TimeUtil.GetTimestamp(DateTime.Now);
            string md5Original = string.Format("{0}{1}{2}", uname, ts, _key);
            string sign = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(2, 28);
            StringBuilder sb = new StringBuilder();
            // newPwd is only added as a query parameter; the signed string is the same as for
            // Login and Register.
            sb.Append(url).Append("?user=").Append(SysUtil.UrlEncode(uname)).Append("&pwd=").Append(SysUtil.UrlEncode(pwd)).Append("&newpwd=").Append(SysUtil.UrlEncode(newPwd)).Append("&timestamp=").Append(ts).Append("&sign=").Append(sign);
            ResLoader.LoadTxt(sb.ToString(), (string text) =>
            {
                var dict = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = RET_CODE_ERROR;
                string msg = string.Empty;
                if (dict.ContainsKey("return_code"))
                {
                    code = (int)dict["return_code"];
                }
                if (dict.ContainsKey("return_msg"))
                {
                    msg = (string)dict["return_msg"];
                }
                switch (code)
                {
                    case RET_CODE_SUCCESS:
                        {
                            // Success carries no data, so onSuccess takes no arguments.
                            if (onSuccess != null)
                            {
                                onSuccess();
                            }
                            break;
                        }
                    default:
                        {
                            Log.Logger.Error("change password error, code=" + code + ", msg=" + msg);
                            if (onError != null)
                            {
                                onError(code);
                            }
                            break;
                        }
                }
            }
            , () => {
                if (onError != null)
                {
                    Log.Logger.Error(url);
                    onError(RET_CODE_ERROR);
                }
            }, null, null);
        }
    }
}
