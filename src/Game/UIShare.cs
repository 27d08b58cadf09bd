/*
 * Builds the share panel, whose two pages are switched by a pair of toggles: one shows the
 * player's share link, QR code and share reward counts, the other takes a gift code and shows a
 * second QR code. Load fetches two sprite bundles before the base class builds the panel.
 * InitCompoments then wires the buttons to closing the panel, server commands, a clipboard copy,
 * image saves or a native share. Refresh fills the texts and QR sprite from config tables and the
 * current account, and Active and DeActive animate the panel's scale.
 */
using System;
using System.Text;
using AidTools;
using Common.Res;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UIShare : BaseUI
    {
        private Button _btnBack;
        private Text _linkText;
        private Text _wordContent;
        private Text _wordTitle;
        private Text _notReCount;
        private Text _reCount;
        private Text _wordContent2;
        private Text _receiveCount;
        private Image _shareQrCode;
        private Image _actionQrCode;
        private Button _copyUrl;
        private Button _saveImg;
        private Button _saveImg2;
        private Button _receive;
        private Button _receive2;
        private Button _btnShare;
        private Toggle _share;
        private Toggle _action;
        private Transform _sharePage;
        private Transform _actionPage;
        private InputField _receiveNum;

        public UIShare() : base("Share") { }

        public override void Load()
        {
            // The bundle loads are nested so base.Load runs only after both the hall and share
            // sprite bundles have arrived; the two are requested with different cache types.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/hall.bundle"), (hallAb)=>
            {
                ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/share.bundle"), (shareAb) =>
                {
                    base.Load();
                }, ABCacheType.TEMP_CACHE);
            }, ABCacheType.ALWAYS_CACHE);
        }

        public override void Active()
        {
            // Obj is checked because the scale tween needs the panel object, which may not exist
            // yet.
            base.Active();
            if (Obj)
            {
                GameTools.TweenScale(Obj, true);
            }
            App.UI.Active("MoneyBar");
        }

        public override void DeActive()
        {
            if (Obj)
            {
                // Deactivation is deferred into the tween's completion callback so the panel stays
                // visible while it shrinks; without an Obj there is nothing to animate and the
                // base runs at once.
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

        private Sprite _numberSprite;
        private Sprite _shareImage;
        protected override void InitCompoments()
        {
            _btnBack = Obj.transform.FindChild("BtnBack").GetComponent<Button>();
            _linkText = Obj.transform.FindChild("SharePage/Link/LinkText").GetComponent<Text>();
            _wordContent = Obj.transform.FindChild("SharePage/Words/Content").GetComponent<Text>();
            _wordTitle = Obj.transform.FindChild("SharePage/Words/Title").GetComponent<Text>();
            _wordContent2 = Obj.transform.FindChild("ActionPage/Words/Context").GetComponent<Text>();
            _notReCount = Obj.transform.FindChild("SharePage/Receive/NotRe/Count").GetComponent<Text>();
            _reCount = Obj.transform.FindChild("SharePage/Receive/Re/Count").GetComponent<Text>();
            _btnShare = Obj.transform.FindChild("SharePage/BtnShare").GetComponent<Button>();
            _shareQrCode = Obj.transform.FindChild("SharePage/Qr/QrCode").GetComponent<Image>();
            _actionQrCode = Obj.transform.FindChild("ActionPage/Qr/QrCode").GetComponent<Image>();
            _copyUrl = Obj.transform.FindChild("SharePage/Link/CopyUrl").GetComponent<Button>();
            _saveImg = Obj.transform.FindChild("SharePage/Qr/SaveImg").GetComponent<Button>();
            _saveImg2 = Obj.transform.FindChild("ActionPage/Qr/SaveImg").GetComponent<Button>();
            _receive = Obj.transform.FindChild("SharePage/Receive/BtnReceive").GetComponent<Button>();
            _receive2 = Obj.transform.FindChild("ActionPage/Receive/BtnReceive").GetComponent<Button>();
            _share = Obj.transform.FindChild("Toggle/ShareToggle").GetComponent<Toggle>();
            _action = Obj.transform.FindChild("Toggle/ActionToggle").GetComponent<Toggle>();
            _sharePage = Obj.transform.FindChild("SharePage");
            _actionPage = Obj.transform.FindChild("ActionPage");
            _receiveNum = Obj.transform.FindChild("ActionPage/Receive/InputField").GetComponent<InputField>();
            _receiveCount = Obj.transform.FindChild("ActionPage/Receive/Text").GetComponent<Text>();
            // The share page starts selected; Refresh reads this flag to decide which page to
            // show.
            _share.isOn = true;
            ResLoader.LoadRes<Sprite>("Number", ResPath.GetResUrl("sprites/ui/share.bundle"), (sp) =>
            {
                _numberSprite = sp;
            });
            ResLoader.LoadRes<Sprite>("ShareBG", ResPath.GetResUrl("sprites/ui/share.bundle"), (sp) =>
            {
                _shareImage = sp;
            });
            _btnBack.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
            _btnShare.onClick.AddListener(() =>
            {
                // Composes the share picture in place: the account's QR texture is scaled
                // bilinearly by a fixed factor and merged into the App.ShareBG texture at a fixed
                // offset, then that sprite is written to an image file whose path goes into the
                // share content.
                Sprite qrcode = PlayerSetting.LastAccountInfo.SqrCode;
                GameTools.MergeTexture(App.ShareBG.texture, GameTools.ScaleTextureBilinear(qrcode.texture, 0.703125f, false), 20, 25);
                string imagePath = GameTools.SaveSpriteToImage(App.ShareBG, Constant.SHARE_BG_NAME, false);
                // Integer Random.Range excludes its upper bound, so the index stays inside the
                // list; both ShareIcons and ShareConfig.Arr must be non-empty.
                int iconIdx = UnityEngine.Random.Range(0, App.ShareIcons.Count);
                string iconPath = GameTools.SaveSpriteToImage(App.ShareIcons[iconIdx], Constant.SHARE_ICON_NAME, false);
                int configIdx = UnityEngine.Random.Range(0, ShareConfig.Arr.Count);
                ShareConfig config = ShareConfig.Arr[configIdx];
                ShareContent content = GameTools.GetContent(config, iconPath, imagePath);
                GameTools.Share(content);
            });

            _copyUrl.onClick.AddListener(() =>
            {
                // The callback is set before the copy call so that this copy's result is reported:
                // the exact string "success" shows one configured message, and anything else shows
                // another.
                AidTool.Instance.OnCopyTextToClipboard = (msg) =>
                {
                    if (msg == "success")
                    {
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[19].Value);
                    }
                    else
                    {
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[120].Value);
                    }

                };
                AidTool.Instance.CopyTextToClipboard(_linkText.text);
            });

            _saveImg.onClick.AddListener(() =>
            {
                App.Game.AccountInfo.SaveQrImg();
            });
            _saveImg2.onClick.AddListener(() =>
            {
                // Saves the gift-code page's QR sprite under a generated name, while the share
                // page's save goes through the account info instead.
                GameTools.SaveSpriteToImage(_actionQrCode.sprite, GameTools.CreateImgName(), true);
            });

            _receive.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.GETSHAREREWARD);
            });

            _receive2.onClick.AddListener(() =>
            {
                // Sends the input text, which the value-change filter below has already reduced to
                // letters.
                App.RPC.Send(ServerGSCmdsCodes.USE_GIFTCODE, _receiveNum.text);
            });

            _share.onValueChanged.AddListener((b) =>
            {
                // Each toggle acts only when it turns on, so a page switch is done once and the
                // toggle turning off changes nothing.
                if (b)
                {
                    _sharePage.gameObject.SetActive(true);
                    _actionPage.gameObject.SetActive(false);
                }
            });
            _action.onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    _sharePage.gameObject.SetActive(false);
                    _actionPage.gameObject.SetActive(true);
                }
            });

            _receiveNum.onValueChange.AddListener((text) =>
            {
                // Keeps only ASCII letters: for example, "ab-12C" becomes "abC", and digits,
                // punctuation and non-Latin letters are dropped. Writing the result back may fire
                // this listener again, but a second pass over letters leaves the string unchanged.
                StringBuilder sb = new StringBuilder();
                foreach (var c in text)
                {
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                    {
                        sb.Append(c);
                    }
                }

                _receiveNum.text = sb.ToString();
            });
        }

        public override void Refresh()
        {
            // The account's short URL is formatted into a configured template to make the link
            // text.
            _linkText.text = string.Format(Game.ClientTextConfig.Dic[205].Value, App.Game.AccountInfo.ShortUrl);
            _wordTitle.text = ClientTextConfig.Dic[203].Value;
            // The config text holds a literal backslash followed by n, which is turned into a real
            // line break here.
            _wordContent.text = ClientTextConfig.Dic[204].Value.Replace("\\n", "\n");
            _receiveCount.text = string.Format(ClientTextConfig.Dic[206].Value, GlobalConfig.Dic[100].Value);
            _wordContent2.text = ClientTextConfig.Dic[201].Value.Replace("\\n", "\n");
            // Shows the player's unclaimed and total share rewards as "x" followed by the count.
            _notReCount.text = "x" + App.Game.Player.ValidShareReward;
            _reCount.text = "x" + App.Game.Player.TotalShareReward;
            _shareQrCode.sprite = PlayerSetting.LastAccountInfo.SqrCode;

            // Showing the pages from the toggle state makes a reopened panel return to the last
            // selected page.
            _sharePage.gameObject.SetActive(_share.isOn);
            _actionPage.gameObject.SetActive(!_share.isOn);
            // The gift-code toggle is hidden while the server's state is REVIEW.
            _action.gameObject.SetActive(PlayerSetting.LastServerInfo.State != Common.OSS.ServerState.REVIEW);
        }
    }
}
