/*
 * Drives the main hall screen: it wires the account panel, the nickname field, the battle-mode
 * buttons, the feature buttons with their hint markers and the rewarded-ad button. InitCompoments
 * looks up every child once and attaches the click handlers. Refresh then re-reads the player's
 * state to set names, grade, hint markers, lock overlays and ad-button visibility. Update keeps
 * only the ad countdown text current between refreshes. Feature gating goes through LevelUpConfig:
 * a button is usable when its config entry is missing or its required level is at or below the
 * player's grade.
 */
namespace Game
{
	using System.Collections;
	using System.Collections.Generic;
	using Common.Res;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class UIHall : BaseUI
	{
		/// <summary>
		/// Set once the player opens the store, so Refresh keeps the store hint hidden even when
		/// NeedHintStore would show it; ResetCheckHint clears it so the hint can return.
		/// </summary>
		private bool _checkHintStore;

		private Button _btnAcc;
		private Transform _account;

		private Image _imgIcon;
		private Text _textName;
		private AccountGradeTempRef _gradeRef;

		private Button _btnChangeName;
		private InputField _inputName;

		private Button[] _btnBattleModes;

		private Button _btnAward;
		private Button _btnStore;
		private Button _btnRanking;
		private Button _btnAchieve;
		private Button _btnSetting;
		private Button _btnSocial;
		
		private Transform _hintAward;
		private Transform _hintStore;
		private Transform _hintRanking;
		private Transform _hintAchieve;
		private Transform _hintSetting;
		private Transform _hintSocial;

		private Button _btnQQ;
		private Text _textQQ;
		
		//解锁项目管理
		private Dictionary<int, Button> lockDic = new Dictionary<int, Button>();

        private Button _btnAds;
	    private Image _imgAds;
        private Text _textAds;
	    private Text _textAdsCount;

        public UIHall() : base("Hall")
		{
		}

		/// <summary>
		/// The two sprite bundles load in sequence, and base.Load runs only inside the innermost
		/// callback, so the hall and match-result sprites are loaded before the screen itself
		/// loads.
		/// </summary>
		public override void Load()
		{
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/hall.bundle"), (ab) =>
            {
                ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/matchresult.bundle"), (a) =>
                {
                    base.Load();
                });
            });
            
		}
        
		/// <summary>
		/// The loading frame is moved to the last sibling and shows its background and logo before
		/// the hall activates; the money bar is activated alongside the hall.
		/// </summary>
		public override void Active()
		{
			App.Instance.LoadingFrame.transform.SetAsLastSibling();
			App.Instance.LoadingFrame.ShowBG(true);
			App.Instance.LoadingFrame.ShowLogo(true);

			base.Active();
			App.UI.Active("MoneyBar");
		}

		/// <summary>
		/// Only the loading frame's background and logo are hidden here; the money bar activated in
		/// Active is left as it is.
		/// </summary>
		public override void DeActive()
		{
			App.Instance.LoadingFrame.ShowBG(false);
			App.Instance.LoadingFrame.ShowLogo(false);

			base.DeActive();
		}

		
		/// <summary>
		/// Runs the child lookups against fixed paths, so renaming a child in the hall prefab
		/// breaks the matching FindChild call.
		/// </summary>
		protected override void InitCompoments()
		{

			_account = _obj.transform.FindChild("Account").GetComponent<Transform>();
			_btnAcc = _account.GetComponent<Button>();

			_imgIcon = _obj.transform.FindChild("Account/Icon/Image").GetComponent<Image>();
			_imgIcon = _obj.transform.FindChild("Account/Icon/Image").GetComponent<Image>();
			_imgIcon = _obj.transform.FindChild("Account/Icon/Image").GetComponent<Image>();
			_imgIcon.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
			_textName = _obj.transform.FindChild("Account/User/ID").GetComponent<Text>();
			_gradeRef = _obj.transform.FindChild("Account/Grade").GetComponent<AccountGradeTempRef>();

			_imgIcon.enabled = false;

			_inputName = _obj.transform.FindChild("InputName").GetComponent<InputField>();
			_btnChangeName = _obj.transform.FindChild("ChangeName").GetComponent<Button>();

			// Index order matters: initUnlockItems maps lock ids to these slots by position (0 to
			// 1, 1 to 4, 2 to 12, 3 to 13, 4 to 14).
			_btnBattleModes = new Button[5];
			_btnBattleModes[0] = _obj.transform.FindChild("BattleGroup/Local").GetComponent<Button>();
			_btnBattleModes[1] = _obj.transform.FindChild("BattleGroup/PVP").GetComponent<Button>();
			_btnBattleModes[2] = _obj.transform.FindChild("BattleGroup/Crazy").GetComponent<Button>();
		    _btnBattleModes[3] = _obj.transform.FindChild("BattleGroup/Endless").GetComponent<Button>();
		    _btnBattleModes[4] = _obj.transform.FindChild("BattleGroup/Friend").GetComponent<Button>();

		    // Local play switches the app state to GAME before starting the local match.
		    _btnBattleModes[0].onClick.AddListener(() =>
		    {
		        App.Audio.PlaySe("button");
                App.State.Enter(EState.GAME);
		        App.Game.StartLocal();
		    });
		    _btnBattleModes[1].onClick.AddListener(() =>
		    {
                App.Audio.PlaySe("button");
                App.UI.Active("PvpMode");
		    });
		    _btnBattleModes[2].onClick.AddListener(() =>
		    {
                App.Audio.PlaySe("button");
                App.UI.Active("CrazyMode");
		    });
		    _btnBattleModes[3].onClick.AddListener(() =>
		    {
                App.Audio.PlaySe("button");
                App.UI.Active("EndlessMode");
		    });


		    // The Friend button is hidden here but still registered in lockDic, so setUnlockItems
		    // keeps updating its lock overlay.
		    _btnBattleModes[4].gameObject.SetActive(false);

            //QQ群
            _btnQQ = _obj.transform.FindChild("QQ/Text").GetComponent<Button>();
            _textQQ = _btnQQ.gameObject.GetComponent<Text>();
            _textQQ.text = ClientTextConfig.Dic[141].Value;
		    // The QQ row is shown only when the export location is China and the partner is not
		    // BANSHU.
		    _btnQQ.transform.parent.gameObject.SetActive(ExportSetting.Location == LocationEnum.China && ExportSetting.ParternerID != PlatformIDs.BANSHU);
		    _btnQQ.onClick.AddListener(() =>
		    {
                // The clipboard callback is reassigned on every click, so only the handler from
                // the latest click reports the result; a "success" message picks one tip text and
                // any other message picks the other.
                AidTools.AidTool.Instance.OnCopyTextToClipboard = msg =>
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
                AidTools.AidTool.Instance.CopyTextToClipboard(_textQQ.text);

            });

			_btnAcc.onClick.AddListener (() => {
				UIInfo ui = App.UI.GetUI("Info") as UIInfo;
				ui.RefreshInfo(App.Game.Player);
				App.UI.Active("Info");
			});

			// Each edit is run through the shield-word filter (China builds only), cut with
			// GetGBKLenLimitStr to a limit of 16, and written back to the field. The server is
			// told through SETNICKNAME only when the result differs from the stored nickname.
			_inputName.onValueChange.AddListener((text) =>
			{
			    var result = text;
			    if (ExportSetting.Location == LocationEnum.China)
			    {
                    Common.ShieldWords.FilterWords(text, out result);
                }
				
				_inputName.text = GameTools.GetGBKLenLimitStr(result, 16);

				if (App.Game.Player.NickName != _inputName.text)
				{
					App.Game.Player.NickName = _inputName.text;

					App.RPC.Send(ServerGSCmdsCodes.SETNICKNAME, App.Game.Player.NickName);
				}
			});

			// The listener is already attached here, so any change event this assignment raises
			// finds the text equal to the stored nickname and sends nothing.
			_inputName.text = App.Game.Player.NickName;

			_btnAward = _obj.transform.FindChild("SetLayout/Award").GetComponent<Button>();
			_btnStore = _obj.transform.FindChild("SetLayout/Skin").GetComponent<Button>();
		    _btnRanking = _obj.transform.FindChild("SetLayout/Ranking").GetComponent<Button>();
			_btnAchieve = _obj.transform.FindChild("SetLayout/Achieve").GetComponent<Button>();
			_btnSetting = _obj.transform.FindChild("SetLayout/Setting").GetComponent<Button>();
		    _btnSocial = _obj.transform.FindChild("SetLayout/Social").GetComponent<Button>();


			_hintAward = _btnAward.transform.FindChild("Hint");
			_hintStore = _btnStore.transform.FindChild("Hint");
			_hintRanking = _btnRanking.transform.FindChild("Hint");
			_hintAchieve = _btnAchieve.transform.FindChild("Hint");
			_hintSetting = _btnSetting.transform.FindChild("Hint");
		    _hintSocial = _btnSocial.transform.FindChild("Hint");


			// A random name is picked from RandomName using the column that matches LangTag ("zh",
			// "tw", otherwise English). The stored nickname is then set directly.
			_btnChangeName.onClick.AddListener(() =>
			{
                App.Audio.PlaySe("button");


				if (App.LangTag == "zh")
				{
					_inputName.text = RandomName.Arr[Random.Range(0, RandomName.Arr.Count)].PlayerName;
				}
				else if (App.LangTag == "tw")
				{
					_inputName.text = RandomName.Arr[Random.Range(0, RandomName.Arr.Count)].PlayerNameTw;
				}
				else
				{
					_inputName.text = RandomName.Arr[Random.Range(0, RandomName.Arr.Count)].PlayerNameEn;
				}

				App.Game.Player.NickName = _inputName.text;
			});

			// isUnlock returns an empty string when the feature is open. Opening the store also
			// sets _checkHintStore, so later refreshes keep its hint hidden.
			_btnStore.onClick.AddListener(() =>
			{
			    var tip = isUnlock(5);
                if (tip.Length == 0)
                {
                    _checkHintStore = true;
                    _hintStore.gameObject.SetActive(false);
                    App.Audio.PlaySe("button");
                    App.UI.Active("Store");
                }
                else
                {
                    App.Instance.ErrorTip.Show(tip);
                }
				
			});
            
            _btnSetting.onClick.AddListener (() => {
                  App.Audio.PlaySe("button");

                App.UI.Active("SetUp");
			});
		    

            // The Award and Social buttons are hidden for the BANSHU partner. Their click handlers
            // are still attached.
            _btnAward.gameObject.SetActive(ExportSetting.ParternerID != PlatformIDs.BANSHU);
		    _btnAward.onClick.AddListener(() =>
		    {
                App.Audio.PlaySe("button");

                App.UI.Active("Share");
            });

			_btnRanking.onClick.AddListener(() =>
			{
			    var tip = isUnlock(7);
                if (tip.Length == 0)
                {
                    App.Audio.PlaySe("button");

                    App.UI.Active("Rank");
                }
                else
                {
                    App.Instance.ErrorTip.Show(tip);
                }
			});

			_btnAchieve.onClick.AddListener(() =>
			{
			    var tip = isUnlock(6);
                if (tip.Length == 0)
                {
                    App.Audio.PlaySe("button");

                    App.UI.Active("AchieveMent");
                }
                else
                {
                    App.Instance.ErrorTip.Show(tip);
                }
			});

            _btnSocial.gameObject.SetActive(ExportSetting.ParternerID != PlatformIDs.BANSHU);
		    _btnSocial.onClick.AddListener(() =>
		    {
                var tip = isUnlock(9);
                if (tip.Length == 0)
                {
                    App.Audio.PlaySe("button");

                    App.UI.Active("Social");
                }
                else
                {
                    App.Instance.ErrorTip.Show(tip);
                }
            });

            _btnAds = _obj.transform.FindChild("BtnAds").GetComponent<Button>();
		    _textAds = _btnAds.transform.FindChild("Text").GetComponent<Text>();
		    _imgAds = _btnAds.transform.FindChild("Image").GetComponent<Image>();
		    _textAdsCount = _btnAds.transform.FindChild("Count").GetComponent<Text>();

		    // The click does nothing once the daily count reaches the cap read from GlobalConfig
		    // key 107. During the cooldown it shows a tip instead. Otherwise it plays an ad, and
		    // both of AdsMgr.ShowAds's callbacks report WATCH_AD_END with the value 1.
		    _btnAds.onClick.AddListener(() =>
		    {
		        if (App.Game.Player.DailyAdsCount1 >= GlobalConfig.Dic[107].Value)
		        {
		            return;
		        }
                

		        // The cooldown is measured on Unity's real-time clock. For example, with
		        // LastAdsUpdateTime 100, AdsRemainTime 600 and a clock of 400, 300 seconds have
		        // passed and 300 < 600, so the ad is still blocked.
		        if (Time.realtimeSinceStartup - App.Game.Player.LastAdsUpdateTime < App.Game.Player.AdsRemainTime)
		        {
		            App.Instance.ErrorTip.Show(string.Format(ClientTextConfig.Dic[171].Value, GlobalConfig.Dic[106].Value));
		            return;
		        }

		        AdsMgr.ShowAds(() =>
		        {
		            App.RPC.Send(ServerGSCmdsCodes.WATCH_AD_END, (short) 1);
		        }, () =>
		        {
		            App.RPC.Send(ServerGSCmdsCodes.WATCH_AD_END, (short)1);
		        });
		    });

            // Must run after _btnBattleModes is filled, because it stores those button references
            // in lockDic.
            initUnlockItems();
		}

	    /// <summary>
	    /// The ad button can be offered only when the ad manager reports an ad and the player's
	    /// daily count is still below the key-107 cap.
	    /// </summary>
	    private bool HasAds()
	    {
	        if (!AdsMgr.HasAds)
	        {
	            return false;
	        }

	        if (App.Game.Player.DailyAdsCount1 >= GlobalConfig.Dic[107].Value)
	        {
	            return false;
	        }

	        return true;
	    }


	    /// <summary>
	    /// Everything below touches components found in InitCompoments, so it is skipped while the
	    /// screen object does not exist yet.
	    /// </summary>
	    public override void Refresh()
		{
			base.Refresh();

			if (Obj)
			{
				_textName.text = App.Game.Player.UserName;
				_inputName.text = App.Game.Player.NickName;

				_gradeRef.RefreshGrade(App.Game.Player.Grade, App.Game.Player.TotalScore);
				
			  
                _hintAward.gameObject.SetActive(App.Game.Player.ValidShareReward > 0);
                _hintAchieve.gameObject.SetActive(App.Game.Player.HaveTaskCompeleteToGet());

			    //只有设备账户和默认名字的账户才会提示去改名
			    _hintSetting.gameObject.SetActive(App.Game.AccountInfo.PID == LoginPIDs.DEVICE ||("#" + App.Game.Player.UID == App.Game.Player.UserName));

                //解锁项目相关
			    setUnlockItems();

			    // The store hint follows NeedHintStore only until the player has opened the store
			    // through this screen.
			    if (!_checkHintStore)
			    {
			        _hintStore.gameObject.SetActive(NeedHintStore());
			    }
			    else
			    {
			        _hintStore.gameObject.SetActive(false);
			    }

			    UITools.SetIcon(App.Game.Player.IconID, _imgIcon);
			    // Besides HasAds, the ad button also requires a grade above 3.
			    var haveAds = HasAds() && App.Game.Player.Grade > 3;

			    //免费加时按钮显隐
			    _btnAds.gameObject.SetActive(haveAds);

			    if (haveAds)
			    {
			        // Shows the views left today as cap minus count. For example, a cap of 5 with
			        // 2 watched shows "3".
			        _textAdsCount.text = (GlobalConfig.Dic[107].Value - App.Game.Player.DailyAdsCount1).ToString();

			        // Once the cooldown has passed, the ad image pulses between full size and 0.9
			        // scale every 0.3 seconds and the label gets its ready text. While cooling
			        // down, any pulse is stopped and the scale reset, and Update writes the
			        // countdown.
			        if (Time.realtimeSinceStartup - App.Game.Player.LastAdsUpdateTime >= App.Game.Player.AdsRemainTime)
			        {
                        Hashtable panelAin = new Hashtable();
			            panelAin.Add("looptype", iTween.LoopType.pingPong);
			            panelAin.Add("scale", new Vector3(0.9f, 0.9f, 1f));
			            panelAin.Add("time", 0.3f);
			            iTween.ScaleTo(_imgAds.gameObject, panelAin);

			            _textAds.text = ClientTextConfig.Dic[170].Value;
			        }
			        else
			        {
			            iTween.Stop(_imgAds.gameObject);
			            _imgAds.transform.localScale = new Vector3(1, 1, 1);
			        }
			    }
                
			}
		}

	    public void ResetCheckHint()
	    {
	        _checkHintStore = false;
	    }

	    /// <summary>
	    /// Rewrites the ad label only while the button is visible, below the daily cap and still
	    /// cooling down. After the cooldown ends, the last countdown text stays until Refresh
	    /// replaces it.
	    /// </summary>
	    public override void Update()
	    {
	        if (_btnAds && _btnAds.gameObject.activeSelf)
	        {
	            if (App.Game.Player.DailyAdsCount1 >= GlobalConfig.Dic[107].Value)
	            {
	                return;
	            }

	            if (Time.realtimeSinceStartup - App.Game.Player.LastAdsUpdateTime < App.Game.Player.AdsRemainTime)
	            {
	                // The elapsed time is truncated to whole seconds. With AdsRemainTime 3725 and
	                // under one second elapsed, remainTime is 3725, which gives 1 hour, 125/60 = 2
	                // minutes and 5 seconds, shown as "01:02:05".
	                var remainTime = App.Game.Player.AdsRemainTime - (int)(Time.realtimeSinceStartup - App.Game.Player.LastAdsUpdateTime);

	                int hour = remainTime/3600;
	                int minute = (remainTime%3600)/60;
	                int seconds = remainTime%60;

	                _textAds.text = string.Format("{0:D2}:{1:D2}:{2:D2}",hour, minute, seconds);
	            }
	        }
	    }

	    /// <summary>
	    /// Returns true at the first skin the player does not hold but can afford: MoneyType 1 is
	    /// checked against Money and MoneyType 2 against Coin. A skin with Price 0 or less counts
	    /// as held even if never bought.
	    /// </summary>
	    private bool NeedHintStore()
		{
			bool needHint = false;

			for (int i = 0; i < SkinConfig.Arr.Count; i++)
			{
				SkinConfig skin = SkinConfig.Arr[i];

				bool valid = skin.Price <= 0;

                if (App.Game.Player.BuyedSkins.ContainsKey(skin.Id))
                {
                    long time = App.Game.Player.BuyedSkins[skin.Id];

                    // A bought skin with ValidTime 0 or less is permanent. Otherwise it is owned
                    // until the server's expiry stamp.
                    valid = skin.ValidTime <= 0;

                    if (!valid)
                    {
                        // The stored value in BuyedSkins is compared with the current local time
                        // converted by TimeUtil, so both must use the same timestamp unit.
                        var nowTime = Common.Utils.TimeUtil.GetTimestamp(System.DateTime.Now);

                        if (nowTime < time)
                        {
                            valid = true;
                        }
                    }
                }

				if (!valid)
				{
					if (skin.MoneyType == 1 && App.Game.Player.Money >= skin.Price)
					{
						needHint = true;
						break;
					}

					if (skin.MoneyType == 2 && App.Game.Player.Coin >= skin.Price)
					{
						needHint = true;
						break;
					}

				}
			}

			return needHint;
		}

		///设置是否解锁项目---------------------------------
		private void setUnlockItems()
		{
			// Every registered battle button is toggled between two states: usable, with its
			// "Image" child shown, or blocked, with its "lock" child shown and the required-level
			// text from isBattleUnlock in "lock/tip". Each button must have these three children.
			foreach (var kvp in lockDic)
			{
				Button btn = kvp.Value;
				int id = kvp.Key;

                var tip = isBattleUnlock(id);
				if (tip.Length == 0)
				{		
                    btn.interactable = true;
					btn.transform.FindChild("Image").gameObject.SetActive(true);
					btn.transform.FindChild("lock").gameObject.SetActive(false);
				}
				else
				{
                    btn.interactable = false;
					btn.transform.FindChild("Image").gameObject.SetActive(false);
					btn.transform.FindChild("lock").gameObject.SetActive(true);
					btn.transform.FindChild("lock/tip").GetComponent<Text>().text =tip;
				}
			}
		}
		/// <summary>
		/// Dictionary.Add throws on a repeated key, so this may run only once while lockDic holds
		/// these entries.
		/// </summary>
		private void initUnlockItems()
		{
			lockDic.Add(1, _btnBattleModes[0]);

			lockDic.Add(4, _btnBattleModes[1]);

			lockDic.Add(12, _btnBattleModes[2]);

		    lockDic.Add(13, _btnBattleModes[3]);

		    lockDic.Add(14, _btnBattleModes[4]);
		}

		/// <summary>
		/// Collects the Id of every LevelUpConfig entry whose Level is at or below the player's
		/// grade, in config order.
		/// </summary>
		private int[] getUnlockItemsByLevel()
		{
			var list = new List<int>();
			
			foreach (var LevelUpConfigItem in LevelUpConfig.Arr)
			{
				if (LevelUpConfigItem.Level <= App.Game.Player.Grade)
				{
					list.Add(LevelUpConfigItem.Id);			 
				}
			}

			return list.ToArray();
		}

		/// <summary>
		/// An id missing from LevelUpConfig counts as unlocked. Otherwise a required level above
		/// the grade returns a message built from text 233 with the level and the entry's Title;
		/// the empty string means open.
		/// </summary>
		private string isUnlock(int id)
		{
			if (!LevelUpConfig.Dic.ContainsKey(id))
				return string.Empty;

			var levelUpConfig = LevelUpConfig.Dic[id];
		    if (levelUpConfig.Level > App.Game.Player.Grade)
		    {
                return string.Format(ClientTextConfig.Dic[233].Value, levelUpConfig.Level, levelUpConfig.Title);
		    }

		    return string.Empty;
		}

		/// <summary>
		/// Same level check as isUnlock, but the message uses text 232 and passes only the required
		/// level, since the tip shown on a battle button's lock overlay takes no title.
		/// </summary>
		private string isBattleUnlock(int id)
		{
			if (!LevelUpConfig.Dic.ContainsKey(id))
				return string.Empty;

			var levelUpConfig = LevelUpConfig.Dic[id];
		    if (levelUpConfig.Level > App.Game.Player.Grade)
		    {
                return string.Format(ClientTextConfig.Dic[232].Value, levelUpConfig.Level);
		    }
		    return string.Empty;
		}
	}
}
