/*
 * Holds one instance of each game state in an array indexed by EState and forwards Unity's update
 * and pause calls to the current state. Enter exits the current state, clears the resource pool
 * and unused resource cache, and then enters the new state with the given arguments. Init must run
 * before any other call, and the current state starts at EState's default value.
 */
using Common.Res;
using Common.Log;

namespace Game
{
	public class StateMgr
	{
		private IState[] _states;
		private EState _curState;

		public EState Current{
			get{
				return _curState;
			}
		}

		public void Init ()
		{
			// Every EState below COUNT that may become current needs an entry here, because the
			// forwarding calls do not check for null.
			_states=new IState[(int)EState.COUNT];
			_states[(int)EState.UNKNOWN]=new UnknownState();
			_states[(int)EState.BOOT]=new BootState();
			_states[(int)EState.OSS]=new OssState();
			_states[(int)EState.VERSION]=new VersionState();
			_states[(int)EState.PRELOAD]=new PreloadState();
			_states[(int)EState.LOGIN]=new LoginState();
			_states[(int)EState.HALL]=new HallState();
			_states[(int)EState.GAME]=new GameState();
		}
		
		public void Update() {
			_states[(int)_curState].Update();
		}

		public void LateUpdate() {
			_states[(int)_curState].LateUpdate();
		}

		public void FixedUpdate() {
			_states[(int)_curState].FixedUpdate();
		}

		public IState GetState(EState estate){
			return _states[(int)estate];
		}

		public void Enter(EState estate, params object[] args){
			// Entering the state that is already current still runs its OnExit and OnEnter.
			_states [(int)_curState].OnExit ();

			// Cleanup runs after the old state's OnExit and before the new state's OnEnter.
			ResPool.ClearPool();
			ResLoader.UnloadUnusedResCache();

			_curState = estate;
			_states [(int)_curState].OnEnter (args);
		}

		public void OnPause(bool pause){
			_states [(int)_curState].OnPause (pause);
		}
	}
}
