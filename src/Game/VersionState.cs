/*
 * The state in StateMgr's VERSION slot has only empty callbacks, so entering it leaves the game
 * idle.
 */
namespace Game
{
	public class VersionState : IState
	{
		public VersionState()
		{
		}
		
		public void OnEnter (params object[] args)
		{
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
