/*
 * First state after launch: it makes sure a Player exists, then loads the shield-word config and
 * moves to the OSS state from that load's completion callback.
 */
using Common.Res;
using Common.Net;
using Common.Log;
using UnityEngine;
using Common;
using Common.OSS;

namespace Game
{
	/// <summary>
	/// 应用启动State，初始化时调用1次
	/// </summary>
	public class BootState : IState
	{
		public BootState()
		{
		}
		
		public void OnEnter (params object[] args)
		{
			Logger.Log ("BootState Enter");

			// An existing Player is kept, so entering this state again does not discard player
			// data.
			if(App.Game.Player == null){
				App.Game.Player = new Player();
			}

			ShieldWords.LoadConfig(()=>{
				App.State.Enter(EState.OSS);
			});
		}
		
		public void OnExit ()
		{
		}

		public void Update() {			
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
