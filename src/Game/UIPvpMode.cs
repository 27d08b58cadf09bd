/*
 * Lets the player choose a PVP variant: each of three buttons enters the game with GameMode.PVP as
 * type and its own PvpMode as subtype. Load fetches the battle-mode sprite bundle before the base
 * load. On every Active, the buttons are locked or unlocked against LevelUpConfig by the player's
 * grade, and the instrument list is reset for PVP before the scale-in tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Res;

namespace Game
{
	//战斗模式界面
	public class UIPvpMode:BaseUI
	{
		//返回按钮
		private Button _btnBack;
		private Button _tapClose;
		//PVP
		private Button _btnPvp;
		//团队
		private Button _btnGvg;
		//红蓝
		private Button _btnRvb;

		InstrumentsList itemList;

		private Dictionary<int, Button> lockDic = new Dictionary<int, Button>();

		public UIPvpMode() : base("PvpMode")
		{
		}

		public override void Load()
		{
			ResLoader.LoadAssetBundle(ResPath.GetResUrl(UITexABs.AB_BATTLEMODE), (ab) => base.Load());
		}

		//初始化控件
		protected override void InitCompoments()
		{
			_tapClose = _obj.transform.FindChild("TapClose").GetComponent<Button>();
			_btnBack = _obj.transform.FindChild("BtnBack").GetComponent<Button>();
			_btnPvp = _obj.transform.FindChild("PVPGroup/PVP").GetComponent<Button>();
			// Each lockDic key is the LevelUpConfig ID that isBattleUnlock checks for the button
			// stored with it.
			lockDic.Add(4, _btnPvp);
			_btnGvg = _obj.transform.FindChild("PVPGroup/GVG").GetComponent<Button>();
			lockDic.Add(11, _btnGvg);
			_btnRvb = _obj.transform.FindChild("PVPGroup/RVB").GetComponent<Button>();
			lockDic.Add(10, _btnRvb);

            itemList = _obj.transform.FindChild("Instrument/ItemList").GetComponent<InstrumentsList>();

			_btnPvp.onClick.AddListener(() =>
				{
					EnterToGame(PvpMode.PVP);
				});

			_btnGvg.onClick.AddListener(() =>
				{
					EnterToGame(PvpMode.GVG);
				});

			_btnRvb.onClick.AddListener(() =>
				{
					EnterToGame(PvpMode.RVB);
				});

			_btnBack.onClick.AddListener(() =>
				{
					App.UI.DeActive(Name, false);
				});
			// The tap-close button closes the panel the same way the back button does.
			_tapClose.onClick.AddListener(() =>
				{
					App.UI.DeActive(Name, false);
				});
		}

        public void ResetTakeInstrument()
        {
            itemList.SetInit((int)GameMode.PVP);
            itemList.UpdateInstrumentItems();
        }

		private void EnterToGame(PvpMode mode)
		{
			App.Game.GSInfo.EnterGame((short)GameMode.PVP, (short)mode);
		}

		public override void Active()
		{
			base.Active();
			if (Obj)
			{
                setUnlockItems();
                ResetTakeInstrument();
				GameTools.TweenScale(Obj);
			}
		}

		public override void DeActive()
		{
			if (Obj)
			{
				GameTools.TweenScale(Obj, false, (go) => base.DeActive());
			}
			else
			{
				base.DeActive();
			}
		}

        /// <summary>
        /// An empty tip means unlocked: the button becomes clickable and shows its unlock child.
        /// Otherwise it is disabled, and the lock child shows the tip text.
        /// </summary>
        private void setUnlockItems()
        {
            foreach (var kv in lockDic)
            {
                Button btn = kv.Value;
                int id = kv.Key;

                string tip = isBattleUnlock(id);
                if (tip.Length == 0)// 解锁
                {
                    btn.interactable = true;
                    btn.transform.FindChild("unlock").gameObject.SetActive(true);
                    btn.transform.FindChild("lock").gameObject.SetActive(false);
                }
                else
                {
                    btn.interactable = false;
                    btn.transform.FindChild("unlock").gameObject.SetActive(false);
                    btn.transform.FindChild("lock").gameObject.SetActive(true);
                    btn.transform.FindChild("lock/tip").GetComponent<Text>().text = tip;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no config entry exists or the player's grade reaches the
        /// required level. Otherwise it returns ClientTextConfig entry 232 formatted with that
        /// level. Example: level 5 with grade 3 gives a tip; grade 5 gives empty.
        /// </summary>
        private string isBattleUnlock(int id)
        {
            if (!LevelUpConfig.Dic.ContainsKey(id))
            {
                return string.Empty;
            }

            LevelUpConfig conf = LevelUpConfig.Dic[id];
            if (conf.Level > App.Game.Player.Grade)// 需要解锁
            {
                return string.Format(ClientTextConfig.Dic[232].Value, conf.Level);
            }

            return string.Empty;
        }
	}
}
