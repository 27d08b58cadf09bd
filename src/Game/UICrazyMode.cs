/*
 * Mode screen registered as "CrazyMode". Loading first fetches the shared battlemode sprite bundle
 * and then runs the base load. On activation it refreshes the instrument list for GameMode.CRAZY
 * and scales the panel in. The back and tap-close buttons deactivate it through App.UI, and the
 * start button enters the game.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UICrazyMode : BaseUI
    {
        #region Components

        private Button _btnBack;
        private Button _tapClose;
        private Button _btnStart;

        private InstrumentsList itemList;

        #endregion

        #region Constructor

        public UICrazyMode() : base("CrazyMode")
        {

        }

        public override void Load()
        {
              // base.Load runs only inside the bundle callback, so the screen's own loading waits
              // until the battlemode bundle is available; the bundle is kept under TEMP_CACHE.
              Common.Res.ResLoader.LoadAssetBundle(Common.Res.ResPath.GetResUrl("sprites/ui/battlemode.bundle"), (ab) =>  
        {
            base.Load();
        }, Common.Res.ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            this._tapClose = _obj.transform.FindChild("TapClose").GetComponent<Button>();
            this._btnBack = _obj.transform.FindChild("BtnBack").GetComponent<Button>();
            this._btnStart = _obj.transform.FindChild("BtnStart").GetComponent<Button>();
       
            this.itemList = _obj.transform.FindChild("Instrument/ItemList").GetComponent<InstrumentsList>();

            this._btnBack.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            this._tapClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            this._btnStart.onClick.AddListener(() =>
            {
                // Crazy mode passes 0 as the second EnterGame argument, where the endless screen
                // passes its speed mode.
                App.Game.GSInfo.EnterGame((short)GameMode.CRAZY, 0);
            });
        }

        public void ResetTakeInstrument()
        {
            this.itemList.SetInit((int)GameMode.CRAZY);
            this.itemList.UpdateInstrumentItems();
        }

        #region UI API
        public override void Active()
        {
            base.Active();
            // The list reset and scale-in run only when Obj exists; base.Active has already run
            // either way.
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
                // base.DeActive is deferred to the scale-out callback so the panel stays active
                // until the tween ends; without an object it is deactivated at once.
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
