/*
 * Shows the end-of-match summary. SetInfo copies a MatchResultWrap into private fields, and
 * Refresh writes those fields into the widgets that InitCompoments looks up, so results can arrive
 * before the view exists and appear once Refresh runs. Load fetches the match-result sprite bundle
 * before the base load, and Active and DeActive wrap the base calls in a scale tween. Refresh also
 * sizes a pool of kill-badge rows cloned from a template, and decides whether the team award and
 * ad button appear. The buttons restart the match, return to the hall, open the match rank view or
 * share a generated image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;
using Common.Res;

namespace Game
{
	//游戏结束
	public class UIMatchResult:BaseUI
	{
		//大厅按钮
		private Button _btnHall;
		//分享按钮
		private Button _btnShare;
		//排行按钮
		private Button _btnRank;
		// 继续按钮
		private Button _btnRestart;
		// 广告按钮
		private Button _btnAds;
        private Image _imgAds;

		//当前长度
		private Image _imgBest;
		private Text _textLength;
		//最长长度
		private Text _textMaxLength;
		//历史最长长度
		private Text _textHistroyMaxLength;
		//得分
		private Text _textScore;
		//得分排名
		private Text _textScoreRank;
		//获得金币
		private Text _textMoney;
		//全体奖励
		private Transform _transTeamAward;
		//团队排名
		private Text _textTeamRank;
		//金币图标
		private Image _imgMoneyIcon;
		//团队奖励金币
		private Text _textTeamMoney;
		//得分图标
		private Image _imgScoreIcon;
		//团队团队奖励得分
		private Text _textTeamScore;

		//击杀信息模板
		private Transform _transKillTipTemp;
		/// <summary>
		/// Cloned kill-badge rows kept across refreshes. Row i shows _killTips[i], and rows past
		/// the current count are hidden rather than destroyed.
		/// </summary>
		private List<Transform> _transKillTipList = new List<Transform>();

		/// <summary>
		/// Values cached by SetInfo and read by Refresh, so SetInfo may run while Obj is still
		/// null.
		/// </summary>
		private int _length;
		private int _maxLength;
		private int _maxHistroyLength;
		private int _score;
		private int _scoreRank;
		private int _killCnt;
		private int _awardMoney;
		private int _awardTeamMoney;
		private int _awardTeamScore;
		private int _teamRank;
		private List<KeyValuePair<int, int>> _killTips = new List<KeyValuePair<int, int>>();

		public UIMatchResult()
			: base("MatchResult")
		{}

		public override void Load()
		{
			// The base load runs only in the bundle callback, so the view is built only after its
			// sprite bundle has loaded.
			ResLoader.LoadAssetBundle(ResPath.GetResUrl(UITexABs.AB_MATCH_RESULT), (ab) => base.Load());
		}

		public override void Active()
		{
			base.Active();
			if (Obj)
			{
				GameTools.TweenScale(Obj);
			}
		}

		public override void DeActive()
		{
			if (Obj)
			{
				// The base deactivation waits for the shrink tween to finish, so the panel stays
				// visible while it animates; without Obj there is nothing to animate.
				GameTools.TweenScale(Obj, false, (go) => base.DeActive());
			}
			else
			{
				base.DeActive();
			}
		}

		protected override void InitCompoments()
		{
			_btnHall = Obj.transform.FindChild("Btns/BtnHall").GetComponent<Button>();
			_btnShare = Obj.transform.FindChild("Btns/BtnShare").GetComponent<Button>();
			_btnRestart = Obj.transform.FindChild("Btns/BtnRestart").GetComponent<Button>();
			_btnRank = Obj.transform.FindChild("BtnRank").GetComponent<Button>();
			_btnAds = Obj.transform.FindChild("BtnAds").GetComponent<Button>();
            _imgAds = Obj.transform.FindChild("BtnAds/Image").GetComponent<Image>();

			_imgBest = Obj.transform.FindChild("Length/Best").GetComponent<Image>();
			_textLength = Obj.transform.FindChild("Length/Text").GetComponent<Text>();
			_textHistroyMaxLength = Obj.transform.FindChild("HistroyMaxLength/Text").GetComponent<Text>();
			_textMaxLength = Obj.transform.FindChild("MaxLength/Text").GetComponent<Text>();

			_textScoreRank = Obj.transform.FindChild("ScoreRank/Text").GetComponent<Text>();
			_textMoney = Obj.transform.FindChild("AwardBG/AwardPerson/Money").GetComponent<Text>();
			_textScore = Obj.transform.FindChild("AwardBG/AwardPerson/Score").GetComponent<Text>();
			_transTeamAward = Obj.transform.FindChild("AwardTeam");
			_textTeamRank = Obj.transform.FindChild("TeamRank").GetComponent<Text>();

			// 金币奖励
			_imgMoneyIcon= Obj.transform.FindChild("AwardTeam/MoneyIcon").GetComponent<Image>();
			_textTeamMoney = Obj.transform.FindChild("AwardTeam/Money").GetComponent<Text>();
			// 得分奖励
			_imgScoreIcon = Obj.transform.FindChild("AwardTeam/ScoreIcon").GetComponent<Image>();
			_textTeamScore = Obj.transform.FindChild("AwardTeam/Score").GetComponent<Text>();

			_transKillTipTemp = Obj.transform.FindChild("BattleShowView/Viewport/Content/Temp");

			// Restart takes one of three paths. A local scene closes this panel and restarts
			// locally, a known map config re-enters the same game type and subtype, and otherwise
			// the player is sent back to the hall.
			_btnRestart.onClick.AddListener(() =>
				{
					if (App.Game.LocalScene != null)
					{
						App.UI.DeActive("MatchResult", false);
						App.Game.StartLocal(true);
					}
					else
					{
						if (App.Game.MapConf != null)
						{
							App.Game.GSInfo.EnterGame((short)App.Game.MapConf.GameType, (short)App.Game.MapConf.SubType);
						}
						else
						{
							//退出房间
							App.RPC.Send(ServerGSCmdsCodes.BACKHALL);
							
							GameTools.TweenScale(Obj, false, (go) => 
								{
									
									App.State.Enter(EState.HALL);
								});


						}
					}
				});

			_btnHall.onClick.AddListener(() =>
				{
					//退出房间
					App.RPC.Send(ServerGSCmdsCodes.BACKHALL);

					// Calls base.DeActive rather than the override, which would run a second
					// shrink tween, and changes state only after the animation ends.
					GameTools.TweenScale(Obj, false, (go) => 
						{
							base.DeActive();
							App.State.Enter(EState.HALL);
						});

				});
			
			_btnRank.onClick.AddListener(() =>
				{
					App.UI.Active("MatchRank");
				});

			_btnShare.gameObject.SetActive (ExportSetting.ParternerID != PlatformIDs.BANSHU);

			_btnShare.onClick.AddListener(() =>
			{
				Sprite qrCode=PlayerSetting.LastAccountInfo.SqrCode;
				
				//整合二维码到背景图
				GameTools.MergeTexture(App.ShareBG.texture,GameTools.ScaleTextureBilinear(qrCode.texture,0.656250f) ,20,25);
				
				//背景图保存到本地
				string pathUrl=GameTools.SaveSpriteToImage(App.ShareBG,Constant.SHARE_BG_NAME);
				
				//随机生成头像图片
				
				int rdIconIndex = UnityEngine.Random.Range(0,App.ShareIcons.Count);
				string pathIconUrl=GameTools.SaveSpriteToImage(App.ShareIcons [rdIconIndex],Constant.SHARE_ICON_NAME);
				
				//随机生成分享内容
				
				int rdIndex = UnityEngine.Random.Range(0,ShareConfig.Arr.Count);
				
				// Random.Range with int arguments excludes its upper bound, so the index falls in
				// 0..Count-1, and ShareConfig.Arr, like App.ShareIcons, must be non-empty.
				ShareConfig conf= ShareConfig.Arr[rdIndex];
				
				ShareContent sContent = GameTools.GetContent(conf,pathIconUrl,pathUrl);

				GameTools.Share (sContent);

			});
		}

		/// <summary>
		/// Team awards are reset to zero, then taken from the extra-award arrays, whose ID and
		/// count entries pair by index. IDs other than COIN and SCORE are ignored, and a repeated
		/// ID keeps its last count. Example: IDs {COIN, SCORE} with counts {50, 3} give team money
		/// 50 and team score 3.
		/// </summary>
		public void SetInfo(MatchResultWrap mrw)
		{
			_length = mrw.Length;
			_maxLength = mrw.MaxLength;
			_score = mrw.AwardScore;
			_scoreRank = mrw.Rank;
			_maxHistroyLength = mrw.HistoryLength;
			_awardMoney = mrw.AwardCoin;


			_teamRank = mrw.GroupKillRank;


			_awardTeamMoney = 0;
			_awardTeamScore = 0;
			for (int idx = 0; idx < mrw.ExAwardItemID.Length; idx++)
			{
				switch (mrw.ExAwardItemID[idx])
				{
				case ItemDef.COIN:
					_awardTeamMoney = mrw.ExAwardItemCnt[idx];
					break;
				case ItemDef.SCORE:
					_awardTeamScore = mrw.ExAwardItemCnt[idx];
					break;
				}
			}

			Debug.Log(" Length ====== " + mrw.KillTipIDs.Length);
			_killTips.Clear();
			for (int idx = 0; idx < mrw.KillTipIDs.Length; idx++)
			{
				// KillTipCounts is read at each index of KillTipIDs, so it must be at least as
				// long.
				_killTips.Add(new KeyValuePair<int, int>(mrw.KillTipIDs[idx], mrw.KillTipCounts[idx]));
			}

			// Without a loaded Obj the widgets are null, so the values wait in the fields for a
			// later Refresh.
			if (Obj)
			{
				Refresh();
			}
		}

		public override void Refresh()
		{
			base.Refresh();

			Debug.Log(" Length ====== " + _length + " _textMaxLength " + _maxLength + "  _textHistroyMaxLength " + _maxHistroyLength);
			_textLength.text = _length.ToString();
			_textMaxLength.text = _maxLength.ToString();

			_textHistroyMaxLength.text = _maxHistroyLength.ToString();
			// The history row and best badge appear only for a new record, strictly above the
			// stored history. Length 120 against history 100 shows both; 100 against 100 hides
			// them.
			_textHistroyMaxLength.transform.parent.gameObject.SetActive(_length > _maxHistroyLength);
			_imgBest.gameObject.SetActive(_length > _maxHistroyLength);
			
			_textScore.text = _score.ToString();
			_textScoreRank.text = _scoreRank.ToString();
			_textMoney.text = _awardMoney.ToString();

			//全体展示 全体模式或者检测当前是否为团队模式
			bool show = (App.Game.MapConf != null && App.Game.MapConf.GameType==(int)GameMode.PVP && App.Game.MapConf.SubType!=0 );

			// The team block needs a map config whose type is PVP and whose subtype is nonzero.
			// Inside it, each reward label and its icon appear only for a positive amount.
			_transTeamAward.gameObject.SetActive(show);
			_textTeamRank.gameObject.SetActive(show);
			if (show)
			{


				_textTeamRank.text = string.Format(ClientTextConfig.Dic[42].Value, _teamRank);
				_textTeamScore.gameObject.SetActive(_awardTeamScore>0);
				_imgScoreIcon.gameObject.SetActive(_awardTeamScore>0);
				if (_awardTeamScore > 0 )
				{
					_textTeamScore.text = _awardTeamScore.ToString();
				}

				_textTeamMoney.gameObject.SetActive(_awardTeamMoney>0);
				_imgMoneyIcon.gameObject.SetActive(_awardTeamMoney > 0);
				if (_awardTeamMoney > 0)
				{
					_textTeamMoney.text = _awardTeamMoney.ToString();
				}
			}

			// Grows the row pool lazily, cloning the template under the same parent only when this
			// index has no row yet. SetParent keeps world scale by default, so localScale is reset
			// to one.
			for (int idx = 0; idx < _killTips.Count; idx++)
			{
				if (idx >= _transKillTipList.Count)
				{
					var trans = ResPool.Instantiate(_transKillTipTemp.gameObject).transform;
					trans.SetParent(_transKillTipTemp.parent);
					trans.localScale = Vector3.one;
					_transKillTipList.Add(trans);
				}
				RefreshKillTip(idx);
			}

			// Example: five rows from an earlier result and three tips now leave rows 3 and 4
			// hidden for reuse.
			for (int idx = _killTips.Count; idx < _transKillTipList.Count; idx++)
			{
				_transKillTipList[idx].gameObject.SetActive(false);
			}

			bool ads = HasAds();
			_btnAds.gameObject.SetActive(ads);
			if (ads)
			{
				var arg = new Hashtable();
				arg["looptype"] = iTween.LoopType.pingPong;
				arg["scale"] = new Vector3(0.9f, 0.9f, 1);
				arg["time"] = 0.3f;
				iTween.ScaleTo(_imgAds.gameObject, arg);

                // Cleared first because Refresh can run many times on the same button, and each
                // run would otherwise add another handler.
                _btnAds.onClick.RemoveAllListeners();
                _btnAds.onClick.AddListener(() =>
                    {
                        // Both ShowAds callbacks report WATCH_AD_END with the same argument; only
                        // the first also hides the button.
                        AdsMgr.ShowAds(() =>
                            {
                                App.RPC.Send(ServerGSCmdsCodes.WATCH_AD_END, (short)2);
                                _btnAds.gameObject.SetActive(false);
                            }, () =>
                            {
                                App.RPC.Send(ServerGSCmdsCodes.WATCH_AD_END, (short)2);
                            });
                    });
			}
		}

		/// <summary>
		/// Ads are offered only when AdsMgr reports one available and the player's DailyAdsCount2
		/// is below the cap from GlobalConfig entry 109.
		/// </summary>
		private bool HasAds()
		{
			if (!AdsMgr.HasAds)
			{
				return false;
			}

			if (App.Game.Player.DailyAdsCount2 >= GlobalConfig.Dic[109].Value)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The count label reads x3 for three kills and stays empty for one. The icon name gets
		/// App.LangTag appended, and the row is switched on only when its sprite arrives.
		/// </summary>
		private void RefreshKillTip(int idx)
		{
			var pair = _killTips[idx];
			var conf = KillTipConfig.Dic[pair.Key];
			Transform trans = _transKillTipList[idx];
			trans.FindChild("Text").GetComponent<Text>().text = (pair.Value > 1) ? ("x" + pair.Value) : string.Empty;
			string iconName = conf.Icon;
			ResLoader.LoadRes<Sprite>(iconName + "_" + App.LangTag, ResPath.GetResUrl(UITexABs.AB_MATCH_RESULT), (sp) =>
				{
					// A later refresh may have hidden this row or given it another badge.
					if (idx >= _killTips.Count || _killTips[idx].Key != pair.Key)
						return;
					trans.FindChild("Image").GetComponent<Image>().sprite = sp;
					trans.gameObject.SetActive(true);
				});
		}

	}
}
