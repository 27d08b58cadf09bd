/*
 * A state that does nothing: every IState callback is empty, so the UNKNOWN slot acts as an idle
 * placeholder.
 */
namespace Game
{
	public class UnknownState : IState
	{
		public UnknownState()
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
		
		public void OnPause (bool p)
		{
		}
	}
}
