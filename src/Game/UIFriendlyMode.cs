/*
 * Back-only screen registered as "FriendlyMode". It loads after the shared battlemode bundle,
 * scales in on activation and scales out before its base deactivation. Unlike the other mode
 * screens, it has no instrument list or start action.
 */
using UnityEngine.UI;
namespace Game
{
    public class UIFriendlyMode : BaseUI
    {
        #region Components

        private Button _btnBack;

        #endregion

        #region Constructor

        public UIFriendlyMode() : base("FriendlyMode")
        {

        }

        public override void Load()
        {
             // The base load runs only once the battlemode bundle has loaded into the temporary
             // cache.
             Common.Res.ResLoader.LoadAssetBundle(Common.Res.ResPath.GetResUrl("sprites/ui/battlemode.bundle"), (ab) =>  
        {
            base.Load();
        }, Common.Res.ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            this._btnBack = _obj.transform.FindChild("BtnBack").GetComponent<Button>();
            this._btnBack.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
        }

        #region UI API
        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                GameTools.TweenScale(Obj, true);
            }
        }


        public override void DeActive()
        {
            if (Obj)
            {
                // The base deactivation is held until the scale-out finishes.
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
