/*
 * Endless-mode selection screen: after the shared battlemode sprite bundle loads, the base load
 * runs and the components are wired. Each of the three speed buttons calls EnterToGame with its
 * SpeedMode, which enters GameMode.ENDLESS with that speed as the second argument. Activation
 * refreshes the instrument list for GameMode.ENDLESS and scales the panel in, and deactivation
 * scales it out before the base deactivation runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace Game
{
    /// <summary>
    /// 无尽模式选择界面
    /// </summary>
    public class UIEndlessMode : BaseUI
    {

        #region Components

        private Button _btnBack;

        private Button _btnSlow;
        private Button _btnNormal;
        private Button _btnFast;

        private InstrumentsList itemList;

        private Button _tapClose;
        #endregion

        #region Constructor

        public UIEndlessMode() : base("EndlessMode")
        {

        }

        public override void Load()
        {

            // Deferring base.Load to the bundle callback keeps the screen from loading before its
            // sprites are available.
            Common.Res.ResLoader.LoadAssetBundle(Common.Res.ResPath.GetResUrl("sprites/ui/battlemode.bundle"), (ab) =>
            {
                base.Load();
            }, Common.Res.ABCacheType.TEMP_CACHE);

        }

        protected override void InitCompoments()
        {
            this._tapClose = _obj.transform.FindChild("TapClose").GetComponent<Button>();
            this._btnBack = _obj.transform.FindChild("BtnBack").GetComponent<Button>();

            this._btnSlow = _obj.transform.FindChild("SpeedGroup/Slow").GetComponent<Button>();
            this._btnNormal = _obj.transform.FindChild("SpeedGroup/Normal").GetComponent<Button>();
            this._btnFast = _obj.transform.FindChild("SpeedGroup/Fast").GetComponent<Button>();

            this.itemList = _obj.transform.FindChild("Instrument/ItemList").GetComponent<InstrumentsList>();

            // Each lambda fixes its own SpeedMode, so the three buttons differ only in the speed
            // handed to EnterToGame.
            this._btnSlow.onClick.AddListener(() =>
            {
                EnterToGame(SpeedMode.SLOW);
            });
            this._btnNormal.onClick.AddListener(() =>
            {
                EnterToGame(SpeedMode.NORMAL);
            });
            this._btnFast.onClick.AddListener(() =>
            {
                EnterToGame(SpeedMode.FAST);
            });

            this._btnBack.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            this._tapClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
        }

        public void ResetTakeInstrument()
        {
            this.itemList.SetInit((int)GameMode.ENDLESS);
            this.itemList.UpdateInstrumentItems();
        }

        /// <summary>
        /// Casts both the game mode and the speed to short as EnterGame takes them; being public,
        /// it can also be called apart from the speed buttons.
        /// </summary>
        public void EnterToGame(SpeedMode mode)
        {
            App.Game.GSInfo.EnterGame((short)GameMode.ENDLESS, (short)mode);
        }

        #region UI API
        public override void Active()
        {
            base.Active();
            // The reset and scale-in are skipped when Obj has not been created yet.
            if (Obj)
            {
                ResetTakeInstrument();
                GameTools.TweenScale(Obj, true);
            }
        }


        public override void DeActive()
        {
            if (Obj)
            {
                // Deactivation waits for the scale-out tween's callback, and falls back to
                // immediate base deactivation when there is no object.
                GameTools.TweenScale(Obj, false, (go) => { base.DeActive(); });
            }
            else
            {
                base.DeActive();
            }
        }

        #endregion

        #endregion
    }
}
