/*
 * Shows the level-up popup for the level stored by ResetLevelUpCount: the level drawn as one or
 * two digit sprites, up to three features unlocked at exactly that level, and up to three features
 * of the next level that unlocks anything. Active draws everything with setUIData and then clears
 * the stored level, so ResetLevelUpCount must be called before each activation. Both the unlock
 * list and the upcoming list come from LevelUpConfig.Arr. Clicking an unlocked item closes the
 * popup and opens the matching mode screen; opening and closing are animated with a scale tween.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Common.Res;
using Common;
using System;

namespace Game{
    public class UILevelup:BaseUI
    {
        public UILevelup() : base("Levelup") {
        }
        
        /// <summary>
        /// Level to display; set by ResetLevelUpCount and put back to 0 by Reset right after
        /// setUIData has used it.
        /// </summary>
        int level = 0;
    
        Button _btnClose;
        Button _btnNext;
        GameObject oneNum;
        GameObject tenNum;
        GameObject unlock;
        GameObject[] unlockItems;
        GameObject nextunlock;
        GameObject[] willUnlockItems;
        /// <summary>
        /// Holds at most the one level from ResetLevelUpCount; IsLevelup reads it to tell callers
        /// whether a level-up is waiting.
        /// </summary>
        List<int> pendingLevels = new List<int>(1);
        #region implemented abstract members of BaseUI

        public override void Load()
        {
            // Defers base.Load until the Levelup sprite bundle has arrived, since all digit and
            // icon sprites come from it.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/Levelup.bundle"), (a) =>
            {
                base.Load();
            }, Common.Res.ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            oneNum = Obj.transform.FindChild("titleBar/LogoTitle/one").gameObject;
            oneNum.SetActive(false);
            tenNum = Obj.transform.FindChild("titleBar/LogoTitle/ten").gameObject;
            tenNum.SetActive(false);
            unlock = Obj.transform.FindChild("Unlock").gameObject;
            unlock.SetActive(false);
            nextunlock = Obj.transform.FindChild("Unlock/nextUnlock").gameObject;
            nextunlock.SetActive(false);
            // Exactly three slots per list; showUnlock and showWillUnlock fill at most this many
            // and ignore the rest.
            unlockItems = new GameObject[]{
                unlock.transform.FindChild("thisUnlock/UnlockGroup/Item1").gameObject,
                unlock.transform.FindChild("thisUnlock/UnlockGroup/Item2").gameObject,
                unlock.transform.FindChild("thisUnlock/UnlockGroup/Item3").gameObject
            };
            willUnlockItems = new GameObject[]{
                nextunlock.transform.FindChild("WillUnlockGroup/Item1").gameObject,
                nextunlock.transform.FindChild("WillUnlockGroup/Item2").gameObject,
                nextunlock.transform.FindChild("WillUnlockGroup/Item3").gameObject
            };
            _btnNext = Obj.transform.FindChild("BtnNext").GetComponent<Button>();
            // Both buttons only close the popup; showUnlock decides which of the two is visible.
            _btnNext.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
            _btnClose = Obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
        }

        #endregion

        private void showUnlock()
        {
            LevelUpConfig[] items =  getUnlockItemsByLevel(level);
            // Without unlocks at this level only Next is shown and the unlock panel is hidden;
            // otherwise Close replaces Next and the panel is shown.
            switch (items.Length)
            {
                case 0:
                    _btnNext.gameObject.SetActive(true);
                    _btnClose.gameObject.SetActive(false);
                    unlock.SetActive(false);
                    break;
                default:
                    _btnNext.gameObject.SetActive(false);
                    _btnClose.gameObject.SetActive(true);
                    unlock.SetActive(true);
                    break;
            }
            // Every slot is hidden first so slots from an earlier level with more items do not
            // stay visible.
            for (int i = 0; i < unlockItems.Length; i++)
            {
                unlockItems[i].SetActive(false);
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (i < 3)
                {
                    var item = items[i];
                    var unlockI = unlockItems[i];
                    unlockI.SetActive(true);
                    unlockI.transform.FindChild("Name").GetComponent<Text>().text = item.Content;
                    var icon = unlockI.transform.FindChild("Icon").GetComponent<Image>();
                    // Sprite is named by the config's icon value turned into a string and is
                    // assigned when the asynchronous load completes.
                    ResLoader.LoadRes<Sprite>("" + item.Unlock_icon, ResPath.GetResUrl("sprites/ui/Levelup.bundle"), sp =>
                    {
                        icon.sprite = sp;
                        icon.SetNativeSize();
                    });

                    var btn = unlockI.GetComponent<Button>();
                    // Clears the previous listener, since slots are reused across activations and
                    // handlers would otherwise pile up.
                    btn.onClick.RemoveAllListeners();

                    // item is declared inside the loop, so each button keeps its own config Id.
                    btn.onClick.AddListener(() => { EnterGame(item.Id); });
                }
                else break;
            }
        }

        private void EnterGame(int unlockid) {
            
            // Closes this popup before opening the target screen; ids 4, 10 and 11 open PvpMode,
            // 12 opens CrazyMode, 13 opens EndlessMode, and any other id only closes.
            App.UI.DeActive(Name);
            switch (unlockid) { 
                case 4://组队
                    App.UI.Active("PvpMode");
                    break;
                case 11://组队
                    App.UI.Active("PvpMode");
                    break;
                case 10://组队
                    App.UI.Active("PvpMode");
                    break;
                case 12://无限挑战  
                    App.UI.Active("CrazyMode");
                    break;
                case 13://无限模式
                    App.UI.Active("EndlessMode");
                    break;
                default: 
                    break;
            
            }
        }

        /// <summary>
        /// Sends the enter-game request for a PVP sub-mode; EnterToCrazyGame does the same for
        /// CRAZY with sub-mode 0.
        /// </summary>
        private void EnterToGame(PvpMode mode)
        {
            App.Game.GSInfo.EnterGame((short)GameMode.PVP, (short)mode);
        }

        /// <summary>
        /// 进入无限挑战
        /// </summary>
        private void EnterToCrazyGame()
        {
            App.Game.GSInfo.EnterGame((short)GameMode.CRAZY, 0);
        }

    

        private void showWillUnlock() 
        {
            // Gets every entry of the lowest configured level above the current one, so the items
            // it returns share one level.
            LevelUpConfig[] items = getWillUnlockItemsByLevel(level);
            if (items.Length == 0)
            {
                nextunlock.SetActive(false);
            }
            else
            { 
                nextunlock.SetActive(true);
            }
            foreach (var item in willUnlockItems)
            {
                item.SetActive(false);
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (i < 3)
                {
                    var item = items[i];
                    var willUnlockI = willUnlockItems[i];
                    willUnlockI.SetActive(true);
                    willUnlockI.transform.FindChild("Name").GetComponent<Text>().text = item.Content;
                    // The level number is placed into the format string held in ClientTextConfig
                    // entry 232.
                    willUnlockI.transform.FindChild("Level").GetComponent<Text>().text = string.Format(ClientTextConfig.Dic[232].Value, item.Level);
                    var icon = willUnlockI.transform.FindChild("Icon").GetComponent<Image>();
                    ResLoader.LoadRes<Sprite>("" + item.Unlock_icon, ResPath.GetResUrl("sprites/ui/Levelup.bundle"), sp =>
                        {
                            icon.sprite = sp;
                            icon.SetNativeSize();
                        });
                }
                else break;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        private void setUIData()
        {
            // Levels 0 to 9 use one digit image; others split into tens and ones, e.g. 23 loads
            // "text2" and "text3".
            if (level < 10)
            {
                oneNum.SetActive(true);
                tenNum.SetActive(false);
                var numSpr = oneNum.transform.FindChild("num").GetComponent<Image>();
                ResLoader.LoadRes<Sprite>("text" + level, ResPath.GetResUrl("sprites/ui/Levelup.bundle"), sp => 
                    {
                        numSpr.sprite = sp;
                        numSpr.SetNativeSize();
                    });
            }
            else
            {
                // Only two places exist, so a level of 100 or more gives a tens value of 10 or
                // more.
                int ten = level/10;
                int one = level%10;
                oneNum.SetActive(false);
                tenNum.SetActive(true);
                var num1Spr =  tenNum.transform.FindChild("num1").GetComponent<Image>();
                ResLoader.LoadRes<Sprite>("text" + ten, ResPath.GetResUrl("sprites/ui/Levelup.bundle"), sp =>
                {
                    num1Spr.sprite = sp;
                    num1Spr.SetNativeSize();
                });

                var num2Spr = tenNum.transform.FindChild("num2").GetComponent<Image>();
                ResLoader.LoadRes<Sprite>("text" + one, ResPath.GetResUrl("sprites/ui/Levelup.bundle"), sp =>
                {
                    num2Spr.sprite = sp;
                    num2Spr.SetNativeSize();
                }); 
            }
            // Runs after the digits so both lists are built for the same level value.
            showUnlock();
            showWillUnlock();
        }

        /// <summary>
        /// Replaces any earlier pending level rather than queueing, so only the newest level is
        /// shown.
        /// </summary>
        public void ResetLevelUpCount(int newLevel)
        {
            level = newLevel;
            pendingLevels.Clear();
            pendingLevels.Add(newLevel);
        }

        /// <summary>
        /// Returns the pending level, or 0 when none waits; a pending level of 0 therefore reads
        /// the same as none.
        /// </summary>
        public int IsLevelup()
        {
            if (pendingLevels.Count>0) {
                return pendingLevels[0];
            }
            return 0;
        }

        public void ClearData()
        {
            pendingLevels.Clear();
        }

        private void Reset()
        {
            level = 0;
            pendingLevels.Clear();
        }
      
        public override void Active()
        {
           
            
            base.Active();
            if (Obj)
            {
                // setUIData must run before Reset, because Reset zeroes the level it draws.
                setUIData();
                Reset();
                GameTools.TweenScale(Obj, true, (go) =>
                {
                }, false);
            }
        }

        public override void DeActive()
        {
            if (Obj)
            {
				// base.DeActive is delayed until the shrink tween finishes; without Obj it runs at
				// once.
				GameTools.TweenScale(Obj, false, (go) => {
					base.DeActive();
				}, false);
            }
            else
            {
                base.DeActive();
            }
        }

        /// <summary>
        /// 获取当前等级解锁的道具
        /// </summary>
        /// <returns></returns>
        private LevelUpConfig[] getUnlockItemsByLevel(int level) 
        {
            // Keeps entries whose level matches exactly, in the list's current order.
            var list = new List<LevelUpConfig>();
            foreach (var item in LevelUpConfig.Arr)
            {
                if (item.Level == level)
                {
                    list.Add(item);
                }
                else continue;
            }
            return list.ToArray();
        }

    /// <summary>
        /// 获取下一级要解锁的道具
        /// </summary>
        /// <returns></returns>
        private LevelUpConfig[] getWillUnlockItemsByLevel(int level)
        {
            var list = new List<LevelUpConfig>();
            // Sorts the shared config list in place, so later walks of LevelUpConfig.Arr,
            // including getUnlockItemsByLevel, see it in level order; List.Sort is not stable, so
            // the order of equal levels may change.
            LevelUpConfig.Arr.Sort((a,b)=>{
                return a.Level.CompareTo(b.Level);
            });
            foreach (var item in LevelUpConfig.Arr)
            {
                // The first entry above the current level decides the target level, and later
                // entries are kept only if they share it: at level 5 with config levels 3, 6, 6, 8
                // the two level-6 entries come back.
                if (list.Count == 0)
                {
                        if (item.Level >= level + 1)
                        {
                            list.Add(item);
                        }

                }
                else
                {
                    var first = list[0];
                    if (first.Level == item.Level)
                    {
                        list.Add(item);
                    }
                    else continue;
                }
            }
            return list.ToArray();
        }
 
  
    }
}
