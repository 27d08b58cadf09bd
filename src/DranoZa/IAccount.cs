/*
 * Contract for account actions: login, custom login and registration, logout, exit, sharing,
 * account center and account switching. Three IsSupport queries pair with Exit, ShowAccountCenter
 * and Share.
 */
using UnityEngine;

namespace DranoZa
{
    public interface IAccount
    {
        void Login();

        void LoginCustom(string customData);
        
        void Logout();
        
        void Exit();
        
        bool Share(ShareData shareData);
        
        bool ShowAccountCenter();
        
        bool IsSupportExit();

        bool IsSupportAccountCenter();

        bool IsSupportShare();

        void RegisterCustom(string customData);

        void QuickRegisterCustom(string customData);

        void SwitchAccount();
    }
}
