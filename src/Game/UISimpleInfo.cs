/*
 * Shows a small card for another player, held in a SimplePlayer: name, grade, constellation,
 * follow and fan counts, gender and icon. RefreshInfo stores the player and redraws only while the
 * panel is active. The card's buttons send server commands keyed by that player's UID, so _info
 * must be set before the panel is refreshed or a button is pressed. Showing and hiding animate the
 * panel's scale.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UISimpleInfo : BaseUI
    {
        private Button _btnBack;
        private GradeTempRef _grade;
        private Image _imgIcon;
        private Text _txtName;
        private Image _imgGender;
        private Text _txtConstellation;
        private Text _txtFollow;
        private Text _txtFans;
        private Button _btnDetail;
        private Button _btnFollow;
        private Button _btnGame;
        private SimplePlayer _info;

        public UISimpleInfo() : base("SimpleInfo") { }
        
        public SimplePlayer Info { get { return _info; } }

        protected override void InitCompoments()
        {
            // The close button is the root object itself, not a child.
            _btnBack = _obj.GetComponent<Button>();
            _grade = _obj.transform.FindChild("Grade").GetComponent<GradeTempRef>();
            _imgIcon = _obj.transform.FindChild("Icon/Image").GetComponent<Image>();
            _imgGender = _obj.transform.FindChild("Gender").GetComponent<Image>();
            _txtName = _obj.transform.FindChild("Name").GetComponent<Text>();
            _txtConstellation = _obj.transform.FindChild("Constellation").GetComponent<Text>();
            _txtFollow = _obj.transform.FindChild("Follow/Count").GetComponent<Text>();
            _txtFans = _obj.transform.FindChild("Fans/Count").GetComponent<Text>();
            _btnDetail = _obj.transform.FindChild("BtnDetail").GetComponent<Button>();
            _btnFollow = _obj.transform.FindChild("BtnFollow").GetComponent<Button>();
            _btnGame = _obj.transform.FindChild("BtnGame").GetComponent<Button>();

            _btnBack.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            _btnDetail.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.GETDETAILINFO, _info.UID);
            });

            _btnFollow.onClick.AddListener(() =>
            {
                // The relation kind is sent as an int, followed by the target's UID.
                App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Follow, _info.UID);
            });

            _btnGame.onClick.AddListener(() =>
            {
                // Asks to join the target player's game and sends the local player's nickname
                // along with the target UID.
                App.RPC.Send(ServerGSCmdsCodes.JOINGAME_BY_USER, _info.UID, App.Game.Player.NickName);
            });
        }

        public override void Refresh()
        {
            base.Refresh();

            // Obj is checked because Refresh can run before the panel object exists.
            if (Obj)
            {
                _txtName.text = _info.UName;
                _grade.RefreshGradeAndTitle(_info.Grade);
                _txtConstellation.text = UITools.GetConstellationTxt(_info.Constellation);
                _txtFollow.text = _info.FollowCount.ToString();
                _txtFans.text = _info.FansCount.ToString();
                _imgGender.sprite = UITools.GetGenderSprite(_info.Gender);
                // Only one of the two buttons is shown: follow while the player is not yet
                // followed, join game once they are.
                _btnFollow.gameObject.SetActive(!_info.IsFollowed);
                _btnGame.gameObject.SetActive(_info.IsFollowed);
                UITools.SetIcon(_info.IconID, _imgIcon);
            }
        }

        public void RefreshInfo(SimplePlayer sp)
        {
            _info = sp;
            // While the panel is hidden, the player is only stored and nothing is redrawn.
            if (IsActived)
            {
                Refresh();
            }
        }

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
                // base.DeActive waits for the shrink tween to finish, and runs at once when there
                // is no Obj.
                GameTools.TweenScale(Obj, false, (go) =>
                {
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
