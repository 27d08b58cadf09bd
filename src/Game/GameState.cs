/*
 * Gameplay state. OnEnter starts a match from positional arguments, the update methods forward to
 * App.Game, and OnExit resets the game and drops the game connection. When a PVP game is
 * disconnected in the GAME state, a timestamp is recorded and Update turns it into one
 * reconnect-and-login attempt five seconds later. Otherwise, if there is no local scene, play
 * stops and a dialog offers the reconnect.
 */
using System;
using Common.Res;
using UnityEngine;
using cn.sharesdk.unity3d;
using Common.Log;

namespace Game
{
	public class GameState : IState
	{
		/// <summary>
		/// A value of -1 means no retry is pending. A positive value is the realtime at which the
		/// disconnect happened.
		/// </summary>
		private float _lastReconnectTime=-1f;

		public GameState()
		{
		}
		
		public void OnEnter (params object[] args)
		{
			int challenger = 0;
			// The arguments must be int challenger, float time and short type, in that order. The
			// unboxing casts throw if, for example, time is passed as an int.
			if(args.Length>0){
				challenger=(int)args[0];
				float time=(float)args[1];
				short type=(short)args[2];

				App.Game.Start (challenger, time, type);
			}

			App.RPC.OnDisconnectEvent=OnDisconnect;
			_lastReconnectTime=-1f;
		}
		
		public void OnExit ()
		{
			App.Game.Reset();
			App.UI.DeActiveAll ();

			App.GameRPC.Disconnect(true);
		}

		public void Update() {
			App.Game.Update ();

			// Example: a disconnect at 100.0 s fires the retry on the first frame after 105.0 s.
			// The timestamp is reset before the attempt, so it runs once, and a failure that calls
			// OnDisconnect schedules a new retry.
			if(_lastReconnectTime>0f && Time.realtimeSinceStartup-_lastReconnectTime>5f){
				_lastReconnectTime=-1f;
				AccountInfo acc=App.Game.AccountInfo;
				Common.OSS.ServerInfo si=PlayerSetting.LastServerInfo;
				if(si!=null  && si.State!=Common.OSS.ServerState.MAINTAIN){
					App.RPC.TryConnectCall(si.Domain,si.Port,()=>{
						App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, acc.PID,acc.GUID,Constant.DEVICE_ID,App.Instance.PlatformID);
						_lastReconnectTime=-1f;
					}, OnDisconnect);
				}
			}
		}

		public void FixedUpdate() {
			App.Game.FixedUpdate ();
		}

		public void LateUpdate() {
			App.Game.LateUpdate ();
		}

		private void OnDisconnect(){
			App.RPC.Disconnect();
			App.GameRPC.Disconnect ();

			// Match games schedule a silent retry in Update; the offline game plays on, and every
			// other game stops and waits for the player to confirm.
			if(App.State.Current==EState.GAME && App.Game.MapConf.GameType==(int)GameMode.PVP){
				//观战断线重连
				_lastReconnectTime=Time.realtimeSinceStartup;
			}else if(App.Game.LocalScene==null){
				App.Game.Stop ();

				App.Instance.Dialog.ShowOK (Constant.NET_ERROR_TIP, () => {
					AccountInfo acc = App.Game.AccountInfo;
					Common.OSS.ServerInfo si = PlayerSetting.LastServerInfo;
					if (si != null && si.State != Common.OSS.ServerState.MAINTAIN) {
						App.RPC.TryConnectCall (si.Domain, si.Port, () => {
							App.RPC.Call (ServerGWCmdsCodes.LOGIN_PLATFORM, acc.PID, acc.GUID, Constant.DEVICE_ID,App.Instance.PlatformID);
						}, OnDisconnect);
					}
				}, true);
			}
		}

		public void OnPause(bool p)
		{
			// On pause, resets the Joystack UI. The cast assumes GetUI returns a UIJoystack there.
			if(p){
				UIJoystack joystack=(UIJoystack)App.UI.GetUI("Joystack");
				joystack.Reset();
			}
		}
	}
}
