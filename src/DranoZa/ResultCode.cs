using UnityEngine;

namespace DranoZa
{
    public enum ResultCode
    {
        /// <summary>
        /// Numbered by position from 1, so CODE_SWITCHACCOUNT_FAIL is 22 and 0 is unnamed.
        /// Inserting a member renumbers every code after it.
        /// </summary>
        CODE_INIT_SUCCESS = 1,          // 初始化成功
        CODE_INIT_FAIL,                 // 初始化失败
        CODE_UNINIT,                    // 初始化未完成
        CODE_LOGIN_SUCCESS,             // 登录成功
        CODE_LOGIN_FAIL,                // 登录失败
        CODE_LOGIN_TIMEOUT,             // 登录超时
        CODE_UNLOGIN,                   // 未登录
        CODE_LOGOUT_SUCCESS,            // 退出成功
        CODE_LOGOUT_FAIL,               // 退出失败
        CODE_PAY_SUCCESS,               // 支付成功
        CODE_PAY_FAIL,                  // 支付失败
        CODE_PAY_REFUND_OR_CANCELED,    // 支付退款或者取消
        CODE_SHARE_SUCCESS,             // 分享成功
        CODE_SHARE_FAIL,                // 分享失败
        CODE_REGISTER_SUCCESS,          // 注册成功
        CODE_REGISTER_FAILED,           // 注册失败
        CODE_REGISTER_TIMEOUT,          // 注册超时
        CODE_RAND_REG_SUCCESS,          // 快速注册成功
        CODE_RAND_REG_FAIL,             // 快速注册失败
        CODE_RAND_REG_TIMEOUT,          // 快速注册超时
        CODE_SWITCHACCOUNT_SUCCESS,     //切换账号成功
        CODE_SWITCHACCOUNT_FAIL,        //切换账号失败
    }
}
