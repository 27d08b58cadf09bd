/*
 * Lets the player pick an avatar. The six icon slots are bound to the leading entries of
 * CreatePlayerConfig.Arr[0].RandIconIDs, each sending SETICON with its id. Refresh loads each
 * icon's head sprite from its skin bundle and marks the player's current one. The photo section's
 * add button only shows a tip text, and its heading is hidden when ExportSetting.ParternerID is
 * PlatformIDs.BANSHU.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UIChooseIcon : BaseUI
    {
        public UIChooseIcon() : base("ChooseIcon") { }

        private Button _btnClose;
        private Button[] _gameIcons;
        private ScrollRect _viewRect;
        private Button _photoTemp;
        private Button _btnAddPic;
        private Text _txtClassic;
        private Text _txtPhoto;

        public override void Load()
        {
            base.Load();
        }

        protected override void InitCompoments()
        {
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();

            _viewRect = _obj.transform.FindChild("ScrollView").GetComponent<ScrollRect>();
            _txtClassic = _viewRect.transform.FindChild("Viewport/Content/TxtClassic").gameObject.GetComponent<Text>();
            _txtPhoto = _viewRect.transform.FindChild("Viewport/Content/TxtPhoto").gameObject.GetComponent<Text>();
            _txtPhoto.gameObject.SetActive(ExportSetting.ParternerID != PlatformIDs.BANSHU);

            _gameIcons = new Button[6];
            for(int i= 0;i< _gameIcons.Length; ++i)
            {
                _gameIcons[i] = _viewRect.transform.FindChild("Viewport/Content/GameIcons/Icon" + i).gameObject.GetComponent<Button>();
                // Slots beyond the number of configured icons get no listener, so clicking them
                // does nothing.
                if (i < CreatePlayerConfig.Arr[0].RandIconIDs.Length)
                {
                    // Copied into a local inside the loop, so each listener sends its own id
                    // rather than the last one.
                    int iconID = CreatePlayerConfig.Arr[0].RandIconIDs[i];
                    _gameIcons[i].onClick.AddListener(() =>
                    {
                        App.RPC.Send(ServerGSCmdsCodes.SETICON, iconID);
                    });
                }
            }

            _btnAddPic = _viewRect.transform.FindChild("Viewport/Content/PhotoIcons/Add").GetComponent<Button>();
            _btnAddPic.onClick.AddListener(() =>
            {
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[10].Value);
            });

            _btnClose.onClick.AddListener(() => { App.UI.DeActive(Name); });
        }

        public override void Refresh()
        {
            base.Refresh();

            for(int i= 0; i< _gameIcons.Length; ++i)
            {
                // Stops at the number of configured icons; the remaining slots keep whatever they
                // already show.
                if (i >= CreatePlayerConfig.Arr[0].RandIconIDs.Length) break;

                int iconID = CreatePlayerConfig.Arr[0].RandIconIDs[i];
                // The icon id is used as a SkinConfig key, so every configured icon needs a skin
                // entry.
                SkinConfig skinCfg = SkinConfig.Dic[iconID];
                Image img = _gameIcons[i].transform.FindChild("Image").GetComponent<Image>();
                // The image stays hidden until its sprite arrives; if loading yields nothing, it
                // remains hidden.
                img.enabled = false;
                Transform chuan = _gameIcons[i].transform.FindChild("Choosed");
                chuan.gameObject.SetActive(App.Game.Player.IconID == iconID);
                // SetNativeSize resets size but not scale, so the head is drawn at 65% of its
                // native size.
                img.transform.localScale = new Vector3(.65f, .65f, 1);
                // Because base.Active calls Refresh, these loads are repeated each time the screen
                // opens.
                ResLoader.LoadRes<Sprite>(skinCfg.Head, ResPath.GetResUrl("sprites/snake/" + skinCfg.Bundle), (sp) =>
                {
                    if (sp)
                    {
                        img.sprite = sp;
                        img.enabled = true;
                        img.SetNativeSize();
                    }
                });
            }
        }

        public override void Active()
        {
            base.Active();

            if (_obj)
            {
                // The list is hidden during the opening tween and shown, scrolled to the top, only
                // in its callback.
                _viewRect.gameObject.SetActive(false);
                GameTools.TweenScale(Obj, true, (go) => {
                    _viewRect.verticalNormalizedPosition = 1;
                    _viewRect.gameObject.SetActive(true);
                });
            }
        }


        public override void DeActive()
        {
            if (_obj)
            {
                GameTools.TweenScale(Obj, false, (go) => {
                    base.DeActive();
                });
            }
            else
            {
                base.DeActive();
            }
        }
    }
}
