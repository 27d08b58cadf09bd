/*
 * Lobby state. On enter it fills in a random nickname and skin if they are missing, sets up the
 * camera and scrolling background, activates the Hall UI, and then either offers to rejoin an
 * unfinished game or shows the notice once. RPC send and receive hooks show the "Connecting"
 * indicator when a request gets no reply within 0.5 s. When the connection is lost, Update
 * schedules retries with growing delays, and once the counter passes three the player must confirm
 * each retry in a dialog. OnExit undoes the UI, background and RPC hooks that OnEnter set.
 */
using System;
using Common.Res;
using Common.Net;
using UnityEngine;
using Common;
using Common.OSS;
using Common.Log;

namespace Game
{
	public class HallState : IState
	{
		/// <summary>
		/// A value of -1 means there is no unfinished game to offer. SetLastGame fills these fields
		/// and ShowBackBattleDlg clears them.
		/// </summary>
		private short _lastGameMode=-1;
		private short _lastSubMode=-1;
		/// <summary>
		/// Realtime of the last send that is still waiting for a reply, or -1 when nothing is
		/// waiting.
		/// </summary>
		private float _lastSendTime=-1f;
		/// <summary>
		/// Realtime at which a retry was scheduled, or -1 when none is scheduled. Reconnect clears
		/// it before each attempt.
		/// </summary>
		private float _tryReconnectTime=-1f;
		private bool _noticeShowed;
		/// <summary>
		/// Number of consecutive scheduled retries. It returns to 0 only in the login callback
		/// after a successful connect.
		/// </summary>
		private int _tryReconnectCount;

		public HallState()
		{
		}

		public void SetLastGame(short gametype, short subtype)
		{
			_lastGameMode=gametype;
			_lastSubMode=subtype;

			// Outside the hall, or before the Hall UI object exists, the prompt waits for the
			// OnLoadedEvent handler set in OnEnter.
			if(App.State.Current==EState.HALL){
				UIHall ui=(UIHall)App.UI.GetUI("Hall");
				if(ui.Obj){
					ShowBackBattleDlg();
				}
			}
		}

		public void SetNoticeShowed(bool showed)
		{
			_noticeShowed=showed;
		}
		
		public void OnEnter (params object[] args)
		{
			UITools.InitGenderSprites();

			if(string.IsNullOrEmpty(App.Game.Player.NickName)){
				string name = "";
				// The name column depends on LangTag: "zh", "tw", and English for any other value.
				// The chosen name is then sent to the server.
				if(App.LangTag == "zh")
				{
					name= RandomName.Arr [UnityEngine.Random.Range (0, RandomName.Arr.Count)].PlayerName;
				}
				else if(App.LangTag == "tw")
				{
					name= RandomName.Arr [UnityEngine.Random.Range (0, RandomName.Arr.Count)].PlayerNameTw;
				}
				else
				{
					name= RandomName.Arr [UnityEngine.Random.Range (0, RandomName.Arr.Count)].PlayerNameEn;
				}

				App.Game.Player.NickName = name;
				App.RPC.Send (ServerGSCmdsCodes.SETNICKNAME,App.Game.Player.NickName);
			}
			if (App.Game.Player.SkinId <= 0) {
				App.Game.Player.SkinId = SkinConfig.Arr [UnityEngine.Random.Range (0, SkinConfig.Arr.Count)].Id;
			}

			App.Instance.MainCam.transform.localPosition = Vector3.zero;

			// The scale uses integer division, so a 1000x600 screen gives 1000*2/128 = 15 (not
			// 15.6) by 600*2/128 = 9.
			App.Game.MapTrans.localScale = new Vector3(Screen.width*2/128, Screen.height*2/128, 0);
			App.Game.MapTrans.gameObject.GetComponent<Renderer>().material.SetFloat ("_ScrollXSpeed", 1.5f);

			App.RPC.OnDisconnectEvent=OnDisconnect;

			BaseUI ui=App.UI.Active("Hall");
			// The handler is assigned before Loaded is checked, so it runs either immediately or
			// later when the UI finishes loading.
			ui.OnLoadedEvent=delegate() {
				if(_lastGameMode>=0 && _lastSubMode>=0){
					ShowBackBattleDlg();
				}else if(!_noticeShowed){
					App.UI.Active("Notice");
					_noticeShowed=true;
				}
			};
			if(ui.Loaded)
				ui.OnLoadedEvent();

			App.Instance.LoadingFrame.ShowVersion (true);
			if (string.IsNullOrEmpty(App.Game.AccountInfo.ShortUrl)) {
				App.Game.AccountInfo.CreateShortUrl ();
			}

			App.RPC.OnSendEvent=delegate {
				_lastSendTime=Time.realtimeSinceStartup;
			};
			App.RPC.OnRecvEvent=delegate {
				_lastSendTime=-1f;
				App.Instance.Connecting.SetActive(false);
			};
			// If the connection is already down on entry, the retry sequence starts right away.
			if(!App.RPC.IsConnected){
				OnDisconnect();
			}
		}
		
		public void OnExit ()
		{
			App.UI.DeActiveAll ();
			App.Game.MapTrans.localScale = Vector3.zero;
			App.Game.MapTrans.gameObject.GetComponent<Renderer>().material.SetFloat ("_ScrollXSpeed", 0f);
			App.Instance.LoadingFrame.ShowVersion (false);

			App.RPC.OnSendEvent=null;
			App.RPC.OnRecvEvent=null;
			App.Instance.Connecting.SetActive(false);
		}
		
		public void Update() {
			// The delay grows with the count. Assuming each failed attempt ends in OnDisconnect,
			// attempts run 1, 2, 3 and 4 seconds after being scheduled, and the next disconnect
			// (count 4, which is more than 3) switches to the dialog.
			if(_tryReconnectCount>0 && _tryReconnectTime>0f && Time.realtimeSinceStartup-_tryReconnectTime>1f*_tryReconnectCount){
				Reconnect();
				return;
			}

			// OnRecvEvent resets _lastSendTime to -1, which both stops this check and hides the
			// indicator.
			if(_lastSendTime>0f && Time.realtimeSinceStartup-_lastSendTime > 0.5f){
				App.Instance.Connecting.SetActive(true);
			}
		}
		
		public void FixedUpdate() {
			UIHall hall=(UIHall)App.UI.GetUI("Hall");
			if(hall.IsActived){
				UILevelup levelup=(UILevelup)App.UI.GetUI("Levelup");
				// This check runs on every fixed step while the hall is active, and the levelup
				// data is cleared right after the UI is activated.
				if(levelup!=null && levelup.IsLevelup()>0){
					App.UI.Active("Levelup");
					levelup.ClearData();
				}
			}
		}
		
		public void LateUpdate() {

		}

		private void ShowBackBattleDlg(){
			// The modes are copied into locals because the fields are reset to -1 below, before
			// the Yes callback can run.
			short mode=_lastGameMode;
			short subtype=_lastSubMode;

			App.Instance.Dialog.ShowYesNo (ClientTextConfig.Dic[8].Value, () => {
				App.Game.GSInfo.EnterGame(mode,subtype);
			}, () => {
				App.RPC.Send(ServerGSCmdsCodes.BACKHALL);
			}, true);
			
			_lastSubMode=-1;
			_lastGameMode=-1;
			// Marks the notice as shown so it does not pop up after this prompt.
			_noticeShowed=true;
		}

		/// <summary>
		/// Drops the connection and waits for the player's OK before reconnecting. The retry
		/// counters are left unchanged.
		/// </summary>
		public void ForceDisconnect(){
			App.RPC.Disconnect();
			App.Instance.Dialog.ShowOK(Constant.NET_ERROR_TIP, 
			                           ()=>{
				Reconnect();
				
			},true);
		}

		private void OnDisconnect()
		{
			Logger.Log("disconnect");
			_lastSendTime=-1f;
			App.Instance.Connecting.SetActive(false);

			if(_tryReconnectCount>3){
				App.Instance.Dialog.ShowOK(Constant.NET_ERROR_TIP, ()=>{
						Reconnect();
				},true);
			}else{
				// If a retry is already scheduled, a second disconnect reconnects immediately
				// instead of raising the count again.
				if(_tryReconnectTime>0f){
					Reconnect();
				}else{
					_tryReconnectCount++;
					_tryReconnectTime=Time.realtimeSinceStartup;
				}
			}
		}

		private void Reconnect(){
			if(App.RPC.IsConnecting){
				return;		//如果正在重连过程中收到断线协议，取消
			}
			// The schedule is cleared before the attempt, so a failure that reaches OnDisconnect
			// books a fresh delayed retry.
			_tryReconnectTime=-1f;

			AccountInfo acc=App.Game.AccountInfo;
			Common.OSS.ServerInfo si=PlayerSetting.LastServerInfo;
			if(si!=null  && si.State!=Common.OSS.ServerState.MAINTAIN){
				Debug.LogError("##### try reconnect");

				// When the connection is already up there is nothing to do, and the counter keeps
				// its value.
				if(App.RPC.IsConnected){
					return;
				}

				App.RPC.TryConnectCall(si.Domain,si.Port,()=>{
					App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, acc.PID,acc.GUID,Constant.DEVICE_ID,App.Instance.PlatformID);
					App.RPC.OnConnectEvent=null;
					_tryReconnectCount=0;
					_tryReconnectTime=-1f;
				}, OnDisconnect);
			}else{
				// With no saved server, or a server under maintenance, the player is sent back to
				// the login state.
				App.State.Enter(EState.LOGIN);
			}
		}

		public void OnPause(bool p)
		{
		}
	}
}
