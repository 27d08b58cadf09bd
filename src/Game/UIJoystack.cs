/*
 * Turns touches on a full-screen background into a steering direction for the player's snake and
 * sends that direction on when it changes enough. The pointer and drag handlers on the background
 * move an on-screen knob and set its reference point, _origin, according to
 * PlayerSetting.ControlMode. Each Update then clamps the knob, derives the unit vector
 * _movePosNorm from the knob's offset to _origin, aims a direction arrow and calls SendDir. Load
 * must complete, and so create Obj, before InitCompoments can find the child images; Reset puts
 * the knob and its backing back at the fixed resting corner.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Res;

namespace Game
{
	public class UIJoystack : BaseUI
	{

		/// <summary>
		/// Throttling state for SendDir: when the last direction was sent and which direction it
		/// was.
		/// </summary>
		float _lastSendTime;
		Vector3 _lastSendDir = Vector3.zero;
		public UIJoystack () : base("Joystack")
		{

		}

		/// <summary>
		/// Reference point in the parent's local space that the knob's offset is measured from;
		/// Reset sets it to JoystackPos and each first touch moves it.
		/// </summary>
		Vector3 _origin;
		Image _bg;
		Image _bgJoystack;
		Image _direction;
		Image _joystackController;
		Vector2 _deltaPos;
        //封装方便调用
        public Vector3 Direction
        {
            // Written by Update each frame; it is zero while the knob sits within
            // _activationDistance of _origin.
            get { return _movePosNorm; }
        }
		#region implemented abstract members of BaseUI

        public override void Load()
        {
            // base.Load runs only once the sprite bundle has arrived, so the UI's children are not
            // built before their sprites are loaded.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/game.bundle"), (ab) =>
            {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }
		/// <summary>
		/// Furthest the knob may sit from _origin in local units; Update pulls it back onto this
		/// radius.
		/// </summary>
		float _moveMaxDistance = 640;
		protected override void InitCompoments ()
		{
			_bg = Obj.transform.FindChild ("Bg").GetComponent<Image> ();
			_bgJoystack = Obj.transform.FindChild ("BgJoystack").GetComponent<Image> ();
			_direction = Obj.transform.FindChild ("Direction").GetComponent<Image> ();
			_joystackController = Obj.transform.FindChild ("JoystackControl").GetComponent<Image> ();
			// Hides the knob, backing and arrow and zeroes the touch counter before any pointer
			// handler can fire.
			Reset ();

			// All four handlers hang on the background image, so a touch anywhere on it drives the
			// joystick.
			GUI_EventTriggrListener.GetEventTriggerListener(_bg.gameObject).OnPointDownDelegate = OnPointerDownDelegate;
			GUI_EventTriggrListener.GetEventTriggerListener(_bg.gameObject).OnDragDelegate = OnDragDelegate;
			GUI_EventTriggrListener.GetEventTriggerListener(_bg.gameObject).OnDragEndDelegate = OnDragEndDelegate;
			GUI_EventTriggrListener.GetEventTriggerListener(_bg.gameObject).OnPointUpDelegate = OnPointerUpDelegate;
		}

		#endregion

		Vector3 JoystackPos{
			get{ 
				// Resting spot 168 local units in from the left and bottom edges when the local
				// origin is the screen centre; with ScreenWidth 1280, x = -640 + 168 = -472.
				return new Vector3(-ScreenWidth/2 + 168, -ScreenHeight/2 + 168, 0);	
			}
		}

		public void Reset()
		{
			// The visuals are moved only once Obj exists, but the touch counter and send state are
			// reset either way.
			if (_obj) {
                _direction.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				_direction.gameObject.SetActive (false);
                _origin = JoystackPos;
				_joystackController.gameObject.SetActive (false);
				_joystackController.transform.localPosition = _origin;
				_bgJoystack.gameObject.SetActive (false);
				_bgJoystack.transform.localPosition = _origin;
			}
			_pointDownCount = 0;
			_lastSendTime = 0;
			_lastSendDir = Vector3.zero;
		}
		public override void Active ()
		{
			base.Active ();
			Reset ();
		}

		float _distance;
		/// <summary>
		/// Offsets of 1 unit or less count as no input, so a knob resting on _origin sends nothing.
		/// </summary>
		float _activationDistance = 1;
		Vector3 _movePosNorm;
		Vector3 _lastMovePosNorm;
		public override void Update ()
		{
			if (_joystackController) {
				//--cal move pos begin
				_distance = Vector3.Distance (_joystackController.transform.localPosition, _origin);
				// Rescales the offset onto the 640 radius: a knob 800 units right of _origin is
				// moved to offset * 640 / 800, i.e. 640 units right.
				if (_distance >= _moveMaxDistance) {
					Vector3 direction = (_joystackController.transform.localPosition - _origin) * _moveMaxDistance / _distance;
					Vector3 targetPos = _origin + direction;
					_joystackController.transform.localPosition = targetPos;
				}
				if (Vector3.Distance (_joystackController.transform.localPosition, _origin) > _activationDistance) {
					_movePosNorm = (_joystackController.transform.localPosition - _origin).normalized;
					// The z component is cleared so the direction stays in the XY plane.
					_movePosNorm = new Vector3 (_movePosNorm.x, _movePosNorm.y, 0);
				} else {
					_movePosNorm = Vector3.zero;
				}
				//--cal move pos end

				//控制直接三角标箭头
				if (_direction) {
					if (_movePosNorm != Vector3.zero) {
						// Atan2 gives the heading in degrees about the z axis, e.g. a direction of
						// (0, 1) turns the arrow 90 degrees.
						_direction.transform.rotation = Quaternion.Euler (Vector3.forward * Mathf.Atan2 (_movePosNorm.y, _movePosNorm.x) * Mathf.Rad2Deg);
						// Uses _distance as measured before the clamp, so the arrow is pushed
						// further out the further the finger is dragged: at 100 units it sits 2
						// world units from the origin.
						_direction.transform.position = Vector3.zero + _movePosNorm * (1 + _distance/100);
					} else {
						// With no input the arrow follows the snake head's own rotation and
						// heading instead.
						if (App.Game.SelfSnake != null && App.Game.SelfSnake.HeadNode != null) {
							_direction.transform.rotation = App.Game.SelfSnake.HeadNode.Rot;
							_direction.transform.position = Vector3.zero + App.Game.SelfSnake.HeadNode.Dir * 1.5f;

						}
					}
				}
				SendDir ();
			}
		}

		void OnDragEndDelegate (GameObject go)
		{
			if (App.Game.SelfSnake == null) {
				return;
			}
			// Only joystick mode recentres the knob when a drag ends; the other modes leave it
			// where it was.
			if (PlayerSetting.ControlMode == ControlMode.JOYSTICK_MODE) {
				_joystackController.transform.localPosition = _origin;
			}
		}

		Vector2 _startPos;
		void OnDragDelegate (GameObject go, Vector2 delta, Vector2 screenPos)
		{
			if (App.Game.SelfSnake == null) {
				return;
			}
			var pos = App.Instance.UICam.ScreenToWorldPoint(screenPos);
			// The knob first jumps to the finger; the switch below may then pull it back in local
			// space.
			_joystackController.transform.position = pos;
			Vector3 targetPos = _joystackController.transform.localPosition;

            var distance = Vector3.Distance(_joystackController.transform.localPosition, _bgJoystack.transform.localPosition);
            var dir = (_joystackController.transform.localPosition - _bgJoystack.transform.localPosition).normalized;
            switch (PlayerSetting.ControlMode)
            {
                case ControlMode.ARROW_MODE://箭头mode
                    targetPos = _bgJoystack.transform.localPosition + (dir * distance);
                break;
                // Joystick mode keeps the knob within 20 units of its backing; arrow mode lets it
                // follow the finger freely.
                case ControlMode.JOYSTICK_MODE://摇杆mode 受限制
                    targetPos = _bgJoystack.transform.localPosition + (dir * distance);
                    if (distance > 20)
                    {
                        targetPos = _bgJoystack.transform.localPosition + (dir * 20);
                    }
                break;
            }
            _joystackController.transform.localPosition = targetPos;

		}

        int _pointDownCount = 0;
        void OnPointerDownDelegate (GameObject go, Vector2 pos)
		{
			if (App.Game.SelfSnake == null) {
				return;
			}
            // Counts the touches that are down so that only the first one sets up the joystick;
            // later touches are counted but ignored until all are lifted.
            _pointDownCount++;
            if (_pointDownCount > 1)
                return;
			var screenPos = App.Instance.UICam.ScreenToWorldPoint (pos);
			switch(PlayerSetting.ControlMode)
			{
			case ControlMode.ARROW_MODE:
				{
					_direction.gameObject.SetActive (true);
					_joystackController.transform.position = screenPos;
					_origin = _joystackController.transform.localPosition;
                    // _origin is placed 20 times the head direction behind the touch, so the knob
                    // starts off-centre along the snake's current heading rather than exactly on
                    // _origin.
                    _origin -= App.Game.SelfSnake.HeadNode.Dir * 20;
					_bgJoystack.transform.localPosition = _origin;

				}
				break;
			case ControlMode.JOYSTICK_MODE:
				{
					_joystackController.gameObject.SetActive (true);
					_bgJoystack.gameObject.SetActive (true);
					_joystackController.transform.position = screenPos;
                    _origin = _joystackController.transform.localPosition;
                    _origin -= App.Game.SelfSnake.HeadNode.Dir * 20;
                    _bgJoystack.transform.localPosition = _origin;
					_joystackController.transform.position = screenPos;
					float distance = Vector3.Distance (_joystackController.transform.localPosition, _bgJoystack.transform.localPosition);
					// Applies the same 20-unit limit as OnDragDelegate, for the case where the
					// offset from the head direction is longer than that.
					if (distance > 20) {
						Vector3 dir = (_joystackController.transform.localPosition - _bgJoystack.transform.localPosition).normalized;
						_joystackController.transform.localPosition = _bgJoystack.transform.localPosition + (dir * 20);
					}
				}

				break;
			case ControlMode.CLASSIC_MODE:
				{
					_direction.gameObject.SetActive (false);
					// Classic mode measures from the local origin, so direction is the finger's
					// position relative to the centre of the parent.
					_origin = Vector3.zero;
					_joystackController.transform.position = screenPos;
				}


				break;
			}
		}

        void OnPointerUpDelegate (GameObject go)
		{
			if (App.Game.SelfSnake == null) {
				return;
			}
            _pointDownCount--;
            // The joystick is torn down only when the last touch is lifted.
            if (_pointDownCount > 0)
                return;
			switch(PlayerSetting.ControlMode)
			{
			case ControlMode.ARROW_MODE:
				break;
			case ControlMode.JOYSTICK_MODE:
                // Snaps the knob back onto its backing before hiding both.
                _joystackController.transform.localPosition = _bgJoystack.transform.localPosition;
                _joystackController.gameObject.SetActive(false);
                _bgJoystack.gameObject.SetActive(false);
				break;
			}
            _direction.gameObject.SetActive(false);
		}

		void SendDir()
		{
			if (_movePosNorm == Vector3.zero) {
				return;
			}
			// _lastMovePosNorm is updated only when a message is sent, so a direction that was
			// already sent is not sent again.
			if (_lastMovePosNorm == _movePosNorm) {
				return;
			}
			Vector3 dir = new Vector3(_movePosNorm.x, _movePosNorm.y, 0);
			if (App.Game.SelfSnake == null) {
				return;
			}
            // In a local scene the direction goes straight to the snake on every call with
            // non-zero input; _lastMovePosNorm is never updated on this path.
            if (App.Game.LocalScene != null)
            {
                App.Game.SelfSnake.WantedDir = dir;
                return;
            }
            bool shouldSend = false;
			// The angle to the last sent direction picks the throttle: over 30 degrees sends at
			// once, over 15 degrees waits JOYSTACK_INTERVAL_FAST, and anything smaller waits
			// JOYSTACK_INTERVAL_SLOW.
			float angle = Vector3.Angle (dir, _lastSendDir);
			float time = Time.realtimeSinceStartup - _lastSendTime;
			if (angle > 30) { //quick
				shouldSend = true;
			} else if (angle > 15 && time > Constant.JOYSTACK_INTERVAL_FAST) {
				shouldSend = true;
			} else if (time > Constant.JOYSTACK_INTERVAL_SLOW) {
				shouldSend = true;
			}
			if (shouldSend) {
                // Goes over the game-server connection when it is up and falls back to App.RPC
                // otherwise.
                if (App.GameRPC.IsConnected)
                    App.GameRPC.Send(ServerGSCmdsCodes.CHANGEDIR, CmdUtils.GetVector2Wrap1E4(dir));
                else
				    App.RPC.Send(ServerGSCmdsCodes.CHANGEDIR, CmdUtils.GetVector2Wrap1E4(dir));
				_lastSendDir = dir;
				_lastSendTime = Time.realtimeSinceStartup;
				_lastMovePosNorm = _movePosNorm;
			}
		}
	}
}
