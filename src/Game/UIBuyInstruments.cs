/*
 * Purchase dialog for one instrument. A caller picks the item with Open, Active hands it to
 * BuyInstrumentsRef, and a confirmed purchase sends BUY_INSTRUMENTS with the id and count. Open
 * must run before Active, since Active reads _config. BuyResult passes the outcome code to the
 * callback given to Open, if there is one.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Res;
using System;

namespace Game
{
    public class UIBuyInstruments : BaseUI
    {
        public UIBuyInstruments() : base("BuyInstruments") { }
        private Button _tapClose;
        private Button _btnClose;
        private Action<int> m_action;
        private InstrumentConfig _config;
        private BuyInstrumentsRef _buyInstrumentRef;
        public override void Load()
        {
            // The store sprite bundle is loaded before the prefab so its images can resolve.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/store.bundle"), a => {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            _tapClose = _obj.transform.FindChild("TapClose").GetComponent<Button>();
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _tapClose.onClick.AddListener(() => { App.UI.DeActive(Name); });
            _btnClose.onClick.AddListener(() => { App.UI.DeActive(Name); });
            _buyInstrumentRef = _obj.GetComponent<BuyInstrumentsRef>();
            _buyInstrumentRef.init(_obj.gameObject);
            _buyInstrumentRef.AddBuyListener((id, count, content) => {
                // Nothing is sent until the player confirms the yes/no dialog, which shows the
                // text supplied by BuyInstrumentsRef.
                App.Instance.Dialog.ShowYesNo(content, () => {
                    App.RPC.Send(ServerGSCmdsCodes.BUY_INSTRUMENTS, id, count);
                });
            });
        }

        public void Open(InstrumentConfig config)
        {
            _config = config;
            // Clears any callback left by an earlier Open, so BuyResult does not report to a
            // former caller.
            this.m_action = null;
        }

        public void Open(InstrumentConfig config, Action<int> action)
        {
            _config = config;
            this.m_action = action;
        }

        /// <summary>购买结果返回</summary>
        public void BuyResult(int code)
        {
            if (m_action != null)
            {
                m_action(code);
            }
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        public override void Active()
        {
            base.Active();
			if(_obj){
                // Runs only once the object exists; when Active comes before loading finishes,
                // OnLoaded calls Active again and this runs then.
                _buyInstrumentRef.OpenBuyInstrument(_config.Id, _config);
				GameTools.TweenScale (Obj, true, (go)=>{
				});
			}
        }

        public override void DeActive()
        {
			if(_obj){
				// Hiding waits for the tween callback, so the closing tween stays visible.
				GameTools.TweenScale (Obj, false,(go)=>{
					base.DeActive();
				});
			}else{
				base.DeActive();
			}
        }
    }
}
