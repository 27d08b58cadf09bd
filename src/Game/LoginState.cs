/*
 * Login screen state. On enter it shows the logo, background, music and main login panel, then
 * tries to log in automatically with the saved account and server. Quick-partner builds log in
 * through QuickSDK and send the channel sid with a login id mapped from PlatformID, while other
 * builds resend the saved PID and GUID. When there is no saved account, or the automatic connect
 * fails, the notice appears after one second if the game is still in LOGIN, and it is marked as
 * shown on HallState.
 */
using System;
using Common.Res;
using Common.Net;
using UnityEngine;
using Common;
using Common.OSS;
using Common.Log;
using DranoZa;
using DranoZa.Quick;

namespace Game
{
	public class LoginState : IState
	{
		public LoginState()
		{
		}
		
		public void OnEnter (params object[] args)
		{
			Logger.Log ("LoginState Enter");

			App.Instance.LoadingFrame.ShowGovText(ExportSetting.Location == LocationEnum.China);
			App.Instance.LoadingFrame.ShowLogo (true);
			App.Instance.LoadingFrame.SetProgress (0.9f);
			App.Instance.MainCam.transform.localPosition = Vector3.zero;

			App.Game.MapTrans.localScale = new Vector3(Screen.width*2/128, Screen.height*2/128, 0);
			App.Game.MapTrans.gameObject.GetComponent<Renderer>().material.SetFloat ("_ScrollXSpeed", 1.5f);

			App.Audio.PlayBgm("BGM",Constant.AUDIO_BUNDLE_NORMAL, true);

			ActiveLoginUI ();

			AccountInfo acc = PlayerSetting.LastAccountInfo;
			if (acc != null) {
                Common.OSS.ServerInfo si = PlayerSetting.LastServerInfo;
				// If an account is saved but the server is missing or under maintenance, nothing
				// more is set up: there is no auto login, no notice and no disconnect handler.
				if (si != null  && si.State!=Common.OSS.ServerState.MAINTAIN) {
					if (ExportSetting.ParternerID == PlatformIDs.QUICK) {
						// The handler is assigned before Login is called and replaces any earlier
						// handler on the shared instance.
						DranoZa.Quick.QuickSDK.Instance.OnLoginSuccess = delegate(LoginResult loginResult) {
							Logger.Log ("QuickSDK OnLoginSuccess:" + loginResult.sid);
							string userId = loginResult.sid;
							string plat = LoginPIDs.QUICK;
							// PlatformIDs without a case here keep LoginPIDs.QUICK as the login
							// id.
							switch (App.Instance.PlatformID) {
							case QuickPlatIDs.OPPO:
								plat = LoginPIDs.OPPO;
								break;
							case QuickPlatIDs.VIVO:
								plat = LoginPIDs.VIVO;
								break;
							case QuickPlatIDs.UC:
								plat = LoginPIDs.UC;
								break;
							case QuickPlatIDs.HUAWEI:
								plat = LoginPIDs.HUAWEI;
								break;
							case QuickPlatIDs.XIAOMI:
								plat = LoginPIDs.XIAOMI;
								break;
							case QuickPlatIDs.MEIZU:
								plat = LoginPIDs.MEIZU;
								break;
							case QuickPlatIDs.YINGYONGBAO:
								plat = LoginPIDs.YINGYONGBAO;
								break;
							}
							
							// Closes any existing connection before reconnecting. This path passes
							// no failure callback.
							App.RPC.Disconnect(true);
							App.RPC.TryConnectCall (si.Domain, si.Port, () => {
								App.RPC.Call (ServerGWCmdsCodes.LOGIN_PLATFORM, plat,userId,Constant.DEVICE_ID,App.Instance.PlatformID);
							}, null);
							
						};
						
						DranoZa.Quick.QuickSDK.Instance.Login ();
					}
					else{
						App.RPC.TryConnectCall (si.Domain, si.Port, () => {
							App.RPC.Call (ServerGWCmdsCodes.LOGIN_PLATFORM, acc.PID, acc.GUID,Constant.DEVICE_ID,App.Instance.PlatformID);
							// The error dialog for later disconnects is installed only after the
							// connection succeeds.
							App.RPC.OnDisconnectEvent=delegate {
								App.Instance.Dialog.ShowOK (Constant.NET_ERROR_TIP, null, true);
							};
						}, () => {
							// The one-second delay and the state check skip the notice if the
							// player has already left LOGIN.
							App.LateExcute(1f, ()=>{
								if(App.State.Current==EState.LOGIN){
									App.UI.Active("Notice");

									HallState state=(HallState)App.State.GetState (EState.HALL);
									state.SetNoticeShowed(true);
								}
							});

							App.RPC.OnDisconnectEvent=delegate {
								App.Instance.Dialog.ShowOK (Constant.NET_ERROR_TIP, null, true);
							};
						});				
					}
				}

			} else {
				App.LateExcute(1f, ()=>{
					if(App.State.Current==EState.LOGIN){
						App.UI.Active("Notice");
						
						HallState state=(HallState)App.State.GetState (EState.HALL);
						state.SetNoticeShowed(true);
					}
				});

				App.RPC.OnDisconnectEvent=delegate {
					App.Instance.Dialog.ShowOK (Constant.NET_ERROR_TIP, null, true);
				};
			}
		}

		private void ActiveLoginUI()
		{
			UILogin ui=(UILogin)App.UI.Active ("Login");
			// Only the main panel starts visible, and Binding is reset to false on every entry.
			ui.SetRegPanelActive (false);
			ui.SetLoginPanelActive (false);
			ui.SetMainPanelActive (true);
			ui.Binding = false;
		}

		public void OnExit ()
		{
			App.UI.DeActiveAll ();

			App.Instance.LoadingFrame.ShowLogo (false);
			App.Instance.LoadingFrame.ShowVersion (true);
			App.Instance.LoadingFrame.ShowGovText (false);
		}

		public void Update(){

		}

		public void FixedUpdate() {
		}

		public void LateUpdate() {
		}

		public void OnPause(bool p)
		{
		}
	}
}
