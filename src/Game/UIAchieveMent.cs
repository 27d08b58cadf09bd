/*
 * Shows three tabbed panels. Daily tasks and achievements are scrolling lists filled through
 * ScrollLoopFitter row callbacks, and designations are a grid of rows built once. InitCompoments
 * wires the tabs, splits the configs into the two static lists and then builds each panel, so the
 * lists are filled before the scrollers are set up. Each row reads the player's record through
 * CheckAchievement; a ready reward sends GETACHIEVEMENT, and designation rows send SETDESIGNATION.
 * GetAchievementSuccess, GetDailySuccess and the Update methods show reward tips and redraw the
 * affected lists.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Common.Log;
using System;

namespace Game
{
	public class UIAchieveMent:BaseUI
	{
		public UIAchieveMent ():base ("AchieveMent")
		{
		}

        /// <summary>
        /// Selected tab: 0 daily, 1 achievements, 2 designations, matching the order of _togTitles
        /// and _subPanels.
        /// </summary>
        int _selectIdx;
		private UnityEngine.UI.Toggle[] _togTitles;
		private Transform[] _subPanels;
        private Button _btnClose;

		/// <summary>
		/// Static, so shared by every instance; InitData clears and refills both lists on each
		/// load.
		/// </summary>
		private static List<AchievementConfig> _achieveArr = new List<AchievementConfig>();
		private static List<AchievementConfig> _dailyArr = new List<AchievementConfig>();

		protected override void InitCompoments ()
        {
			InitToggles ();
			InitData ();
			InitAchieveMent ();
			InitDaily ();
			InitDesgnation ();
		}

		private void InitToggles(){

            _btnClose = Obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(() => { App.UI.DeActive(Name); });
            var ts = Obj.transform.FindChild("Tabs/");
			_togTitles = new UnityEngine.UI.Toggle[]{
                ts.FindChild("TogDaily").GetComponent<Toggle>(),
                ts.FindChild("TogAchieve").GetComponent<Toggle>(),
                ts.FindChild("TogDesignation").GetComponent<Toggle>(),
			};

			_subPanels = new Transform[]{
				Obj.transform.FindChild("daily"),
				Obj.transform.FindChild("achieve"),
				Obj.transform.FindChild("designation")
			};

			// Three toggles and three panels; this bound must match both arrays.
			for(int i=0; i<3;i++){
				InitToggleEvent (i);
			}
		}

		private void InitData(){
			_achieveArr.Clear ();
			_dailyArr.Clear ();

			for (int i = 0; i < AchievementConfig.Arr.Count; i++) {
				AchievementConfig config = AchievementConfig.Arr [i];
				// Task_type 0 goes to achievements and 1 to daily; configs with any other type
				// appear in neither list.
				if (config.Task_type == 0) {
					_achieveArr.Add (config);
				} else if (config.Task_type == 1) {
					_dailyArr.Add(config);
				}
			}
		}

		private void InitToggleEvent(int idx){
			// Only the toggle being turned on reacts, so the one turned off in the same switch
			// does not trigger a second Refresh.
			_togTitles [idx].onValueChanged.AddListener ((b) => {
				if (b) {
					_selectIdx = idx;
					Refresh ();
				}
			});
		}

		/// <summary>
		/// Rows the achievement scroller shows, rebuilt by initAchievementData.
		/// </summary>
		List<AchievementConfig>  _achDataAchieveArr = new List<AchievementConfig>();
		private void initAchievementData(){
			_achDataAchieveArr.Clear();
			for (int i = 0; i < _achieveArr.Count; i++) {
				AchievementConfig config = _achieveArr [i];
				AchievementInfo info = CheckAchievement(config.Id);
				// Claimed achievements are skipped, and HasAchievementTypeInArray keeps only the
				// first remaining config of each Ach_type in config order. For configs A, B and C
				// of one type, with A claimed and B and C not, only B is listed; once B is claimed
				// and the list is rebuilt, C takes its place.
				if (info == null || info.AchievementState != AchievementStatuEnum.GOTTEN) {
					if(!HasAchievementTypeInArray(_achDataAchieveArr, config)) {
						_achDataAchieveArr.Add(config);
					}
				}
			}
			// Requires _scrollFitter to be assigned already, which is why InitAchieveMent looks it
			// up first.
			_scrollFitter.TotalCount = _achDataAchieveArr.Count;

		}

		private ScrollLoopFitter _scrollFitter;
		private RectTransform _achievecontent;
		private Transform _achievePrfab;
		private int _achievecount;
		private Scrollbar _achBar;
		private void InitAchieveMent ()
		{
			_scrollFitter = _obj.transform.FindChild ("achieve/ScrollView").GetComponent<ScrollLoopFitter> ();
			_achievecontent = Obj.transform.FindChild ("achieve/ScrollView/Viewport/Content").GetComponent<RectTransform> ();
			_achievePrfab = _achievecontent.FindChild ("acheveTmp").transform;

			initAchievementData ();
			_scrollFitter.TempObj = _achievePrfab.gameObject;
			// Called with a list index and a row object; an index outside the current list leaves
			// the row as it is.
			_scrollFitter.OnRefreshObj = (idx, go) => {
				if(idx < 0 || idx >= _achDataAchieveArr.Count){
					return;
				}
				AchievementTempRef achRef = go.GetComponent<AchievementTempRef>();
				AchievementConfig config=_achDataAchieveArr[idx];
                achRef.ach_id = config.Id;
				AchievementInfo info = CheckAchievement(config.Id);

				if(info != null){
					if(info.AchievementState == AchievementStatuEnum.FINISHED){
						// The final argument is true only in the FINISHED state, when a reward is
						// ready to claim; with no record the score shown is 0.
						achRef.setAchievement(config.Ach_desc, config.Ach_gold, info.AchievementScore, config.Ach_num, config.Ach_type, config.Rew_type, true);
						var bt =achRef.AchievementBtn;
						// The same row object may be bound again, so old listeners are dropped
						// before adding one; otherwise a click could send the request more than
						// once.
						bt.onClick.RemoveAllListeners();
						bt.onClick.AddListener(()=>{
							App.RPC.Send(ServerGSCmdsCodes.GETACHIEVEMENT,new object[]{config.Id});
							// Redraws the rows right away; the list itself is rebuilt only when
							// GetAchievementSuccess or Refresh runs.
							_scrollFitter.Refresh();
						});
					}else{
						achRef.setAchievement(config.Ach_desc, config.Ach_gold, info.AchievementScore, config.Ach_num, config.Ach_type, config.Rew_type, false);
					}
				}else{
					achRef.setAchievement(config.Ach_desc, config.Ach_gold, 0, config.Ach_num, config.Ach_type, config.Rew_type, false);
				}
			};
			

			_scrollFitter.Refresh ();

		}
		private ScrollLoopFitter _dailyscrollFitter;
		private RectTransform _dailycontent;
		private Transform _dailyPrefab;
		private int _dailycount;
		private void InitDaily(){
			_dailyscrollFitter = _obj.transform.FindChild ("daily/ScrollView").GetComponent<ScrollLoopFitter>();
			_dailycontent = Obj.transform.FindChild ("daily/ScrollView/Viewport/Content").GetComponent<RectTransform> ();
			_dailyPrefab = _dailycontent.FindChild ("dailyTmp").transform;
			// Count is taken once at build time. Unlike achievements, the daily list is never
			// filtered, so claimed tasks stay listed and show as complete.
			_dailycount = _dailyArr.Count;
			_dailyscrollFitter.TempObj = _dailyPrefab.gameObject;
			_dailyscrollFitter.TotalCount = _dailycount;
			_dailyscrollFitter.OnRefreshObj =(idx,go)=>{
				if(idx < 0 || idx >= _dailycount){
					return;
				}
				AchievementTempRef achRef = go.GetComponent<AchievementTempRef>();
				AchievementConfig config=_dailyArr[idx];
				achRef.ach_id = config.Id;
				AchievementInfo info = CheckAchievement(config.Id);
				
				if(info != null){
					if(info.AchievementState == AchievementStatuEnum.FINISHED){
						achRef.setAchievement(config.Ach_desc, config.Ach_gold, info.AchievementScore, config.Ach_num, config.Ach_type, config.Rew_type, true);
						var bt =achRef.AchievementBtn;
						bt.onClick.RemoveAllListeners();
						bt.onClick.AddListener(()=>{
							App.RPC.Send(ServerGSCmdsCodes.GETACHIEVEMENT,new object[]{config.Id});
						});
						achRef.SetComplete(false);
					}else{
						achRef.setAchievement(config.Ach_desc, config.Ach_gold, info.AchievementScore, config.Ach_num, config.Ach_type, config.Rew_type, false);
						if(info.AchievementState == AchievementStatuEnum.GOTTEN){
							achRef.SetComplete(true);
							// A claimed task shows full progress, Ach_num of Ach_num, rather than
							// the stored score.
							achRef.SetCountAndScore(config.Ach_num, config.Ach_num);
						}else{
							achRef.SetComplete(false);
							achRef.SetCountAndScore(info.AchievementScore, config.Ach_num);
						}
					}
				}else{
					achRef.setAchievement(config.Ach_desc, config.Ach_gold, 0, config.Ach_num, config.Ach_type, config.Rew_type, false);
				}
			};

			_dailyscrollFitter.Refresh ();
		}


		private RectTransform _designationcontent;
		private Transform _designationPrfab;
		private int _designationcount;
		private void InitDesgnation(){
			_designationcontent = Obj.transform.FindChild ("designation/Viewport/Content").GetComponent<RectTransform> ();
			_designationPrfab = _designationcontent.FindChild ("designation").transform;
			_designationcount = DesignationConfig.Dic.Count;

			// Rows of three items, each row 175 units high, plus 30 units of padding: 7
			// designations give ceil(7/3) = 3 rows, so 525, and the content becomes 938 by 555.
			int height = Mathf.CeilToInt (_designationcount / 3f) * 175;
			_designationcontent.sizeDelta = new UnityEngine.Vector2 (938, height + 30);

			// The count comes from DesignationConfig.Dic, but items are read from
			// DesignationConfig.Arr by index, so Arr must hold at least that many entries.
			for (int i = 0; i < _designationcount; i++) {
				GameObject go = (GameObject)GameObject.Instantiate(_designationPrfab.gameObject, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
				go.SetActive(true);
				go.name = "Designation" + i;
				go.transform.SetParent(_designationcontent);
				go.transform.localScale = Vector3.one;

				DesignationTempRef desRef = go.GetComponent<DesignationTempRef>();
				DesignationConfig config =DesignationConfig.Arr[i];
				desRef.DesId = config.Id;
				// Owned designations get a select button, shown in Set mode when equal to
				// CurDesignation and in Get mode otherwise; unowned ones are shown in None mode
				// with no listener.
				if(App.Game.Player.Designations.Contains(config.Id)){
					//get
					if(App.Game.Player.CurDesignation == config.Id){
						desRef.setDesignation(config.Des_desc, config.Des_type, DesignationTempRef.DesignationMode.Set);
					}else{
						desRef.setDesignation(config.Des_desc, config.Des_type, DesignationTempRef.DesignationMode.Get);
					}
					var tglBt =go.transform.FindChild("SelectBtn").GetComponent<Button>();
					tglBt.onClick.RemoveAllListeners();
					tglBt.onClick.AddListener(()=>{
						// The mode is read at click time, not at build time, so a row later
						// switched by an update sends the matching request: clicking the current
						// designation sends 0, and any other sends its Id.
						if(desRef.des_state==DesignationTempRef.DesignationMode.Set){
							App.RPC.Send(ServerGSCmdsCodes.SETDESIGNATION,new object[]{0});
						}else{
							App.RPC.Send(ServerGSCmdsCodes.SETDESIGNATION, new object[]{config.Id});
						}
					});
				}else{
					desRef.setDesignation(config.Des_desc, config.Des_type, DesignationTempRef.DesignationMode.None);
				}
			}
		}



		public override void Load ()
		{
            // The achievement sprite bundle and then the game bundle are loaded before base.Load,
            // so the prefab's sprites can resolve when it is instantiated; the two use different
            // cache types.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/achievement.bundle"), (ab) => {
                ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/game.bundle"), a => {
                    base.Load();
                }, ABCacheType.ALWAYS_CACHE);
            }, ABCacheType.TEMP_CACHE);
		}

		public override void Active ()
		{
			// base.Active already runs Refresh, which shows the selected panel; the loop below
			// hides all panels again, so none is visible until the scale tween callback.
			base.Active ();

			if(_obj){
				for (int i = 0; i < _subPanels.Length; i++) {
					_subPanels [i].gameObject.SetActive (false);
				}

				GameTools.TweenScale (Obj, true, (go)=>{
					// A vertical normalized position of 1 is the top, so every list reopens
					// scrolled to its start.
					_scrollFitter.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition=1;
					_dailyscrollFitter.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition=1;
					// The designation panel carries its own ScrollRect, while the other two are
					// reached through their scroll fitters.
					_subPanels[2].GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition=1;

					_subPanels [_selectIdx].gameObject.SetActive (true);
				});
			}
            // The money bar is requested even when this screen has not loaded yet.
            App.UI.Active("MoneyBar");
		}

		public override void DeActive ()
		{
			if(_obj){
				// base.DeActive runs inside the tween callback, so the object stays active, and
				// IsActived stays true, until that callback fires.
				GameTools.TweenScale (Obj, false,(go)=>{
					base.DeActive();
				});
			}else{
				base.DeActive();
			}
		}

		public override void Refresh ()
		{
			base.Refresh ();

			for (int i = 0; i < _subPanels.Length; i++) {
				_subPanels [i].gameObject.SetActive (i == _selectIdx);
			}

			for (int i = 0; i < _togTitles.Length; i++) {
				var text = _togTitles [i].transform.FindChild ("Label").GetComponent<Text>();
				// Selected tab label in opaque white, the others in an opaque brown.
				text.color = i == _selectIdx ? new Color32 (0xFF, 0xFF, 0xFF, 0xFF) : new Color32 (0x88, 0x55, 0x1E, 0xFF);
			}
			// Rebuilds the achievement list from current player state; the daily scroller is not
			// redrawn here.
			initAchievementData ();
			_scrollFitter.Refresh ();
			UpdateDesignationForGetNew ();
			RefreshAchTip ();
		}

		//是否显示成就可领取
		private void RefreshAchTip(){
			var achievementIcon = Obj.transform.FindChild ("Tabs/TogAchieve/AchievementIcon");
			// Each badge shows whether an achievement or a daily reward is waiting to be claimed,
			// as reported by the player object.
			achievementIcon.gameObject.SetActive (App.Game.Player.HaveAchievementCompeleteToGet());

			var dailyIcon = Obj.transform.FindChild ("Tabs/TogDaily/DailyIcon");
			dailyIcon.gameObject.SetActive (App.Game.Player.HaveDailyCompeleteToGet());
		}

		public void GetNewDesignation(int desid){
			// Resets every designation row from player state, not only the one for desid.
			UpdateDesignationForGetNew ();
		}
		public void UpdateAchievement(){
			if (_scrollFitter != null) {
				_scrollFitter.Refresh ();
			}
		}
		public void UpdateDaily(){
			if (_dailyscrollFitter != null) {
				_dailyscrollFitter.Refresh ();
			}
		}

		public void GetAchievementSuccess (int achid)
		{
			// An id of 0 returns without showing anything.
			if(achid == 0){
				return;
			}
			AchievementConfig config = AchievementConfig.Dic [achid];
			if(config != null){
				string str = string.Empty;
				// When the achievement grants a designation, a tip naming it is shown first.
				if(DesignationConfig.Dic.ContainsKey(config.Ach_designation)){
					DesignationConfig desConfig = DesignationConfig.Dic[config.Ach_designation];
					if(desConfig != null){
						str = string.Format(ClientTextConfig.Dic[220].Value,desConfig.Des_desc);
						App.Instance.ErrorTip.Show (str);
					}
				}
				// The reward tip is chosen by Rew_type: 0, 1 and 2 each use their own text entry
				// formatted with Ach_gold, and any other value shows no reward tip.
				if(config.Rew_type == 0){
					str = string.Format(ClientTextConfig.Dic[221].Value, config.Ach_gold);
					App.Instance.ErrorTip.Show(str);
				}else if(config.Rew_type == 1){
					str = string.Format(ClientTextConfig.Dic[222].Value, config.Ach_gold);
					App.Instance.ErrorTip.Show(str);
				}else if(config.Rew_type == 2){
					str = string.Format(ClientTextConfig.Dic[223].Value, config.Ach_gold);
					App.Instance.ErrorTip.Show(str);
				}
				// The claimed achievement is now GOTTEN, so the list is rebuilt and the next
				// config of the same type can appear.
				initAchievementData ();
				_scrollFitter.Refresh ();
				RefreshAchTip ();
			}
		}

		public DesignationConfig GetDesignationConfig(int id){
			// Linear search of Arr by Id; returns null when nothing matches.
			for (int i = 0; i < DesignationConfig.Arr.Count; i++) {
				DesignationConfig config = DesignationConfig.Arr [i];
				if (config.Id == id) {
					return config;
				}
			}
			return null;
		}

		public void GetDailySuccess(int achid){
			if(achid == 0){
				return;
			}
			AchievementConfig config = AchievementConfig.Dic [achid];
			if(config != null){
				string str = string.Empty;
				if(DesignationConfig.Dic.ContainsKey(config.Ach_designation)){
					DesignationConfig desConfig = DesignationConfig.Dic[config.Ach_designation];
					if(desConfig != null){
						str = string.Format(ClientTextConfig.Dic[220].Value,desConfig.Des_desc);
						App.Instance.ErrorTip.Show (str);
					}
				}
				if(config.Rew_type == 0){
					str = string.Format(ClientTextConfig.Dic[221].Value, config.Ach_gold);
					App.Instance.ErrorTip.Show(str);
				}else if(config.Rew_type == 1){
					str = string.Format(ClientTextConfig.Dic[222].Value, config.Ach_gold);
					App.Instance.ErrorTip.Show(str);
				}else if(config.Rew_type == 2){
					str = string.Format(ClientTextConfig.Dic[223].Value, config.Ach_gold);
					App.Instance.ErrorTip.Show(str);
				}
				// Daily rows are not filtered, so redrawing the scroller is enough; the claimed
				// task then shows as complete.
				_dailyscrollFitter.Refresh();
				RefreshAchTip();
			}
		}

		//或得称号之后试用

		public void UpdateDesignationForGetNew(){

			// The default overload skips inactive objects, so only active designation rows are
			// reset.
			DesignationTempRef[] DesItems =	_designationcontent.GetComponentsInChildren<DesignationTempRef>();
			for(int i=0;i< DesItems.Length;i++){
				// desref is declared inside the loop body, so each listener below captures its own
				// row.
				var desref=DesItems[i];
				if(App.Game.Player.Designations.Contains(desref.DesId)){
					if(desref.DesId==App.Game.Player.CurDesignation){
						desref.SetDesignationState(DesignationTempRef.DesignationMode.Set);
					}else{
						desref.SetDesignationState(DesignationTempRef.DesignationMode.Get);
					}
					// Old listeners are dropped first, so each click sends one SETDESIGNATION
					// request however often this runs.
					desref.SelectBtn.onClick.RemoveAllListeners();
					desref.SelectBtn.onClick.AddListener(()=>{
						if(desref.des_state==DesignationTempRef.DesignationMode.Set){
							App.RPC.Send(ServerGSCmdsCodes.SETDESIGNATION,new object[]{0});
						}else{
							App.RPC.Send(ServerGSCmdsCodes.SETDESIGNATION,new object[]{desref.DesId});
						}
					});
				}else{
					desref.SetDesignationState(DesignationTempRef.DesignationMode.None);
				}
			}
		}

		public void UpdateDesignation(){
			// Same state update as UpdateDesignationForGetNew, but button listeners are left
			// untouched.
			DesignationTempRef[] DesItems = _designationcontent.GetComponentsInChildren<DesignationTempRef>();
			foreach(DesignationTempRef des in DesItems){
				if(App.Game.Player.Designations.Contains(des.DesId)){
					if(des.DesId == App.Game.Player.CurDesignation){
						des.SetDesignationState(DesignationTempRef.DesignationMode.Set);
					}else{
						des.SetDesignationState(DesignationTempRef.DesignationMode.Get);
					}
				}else{
					des.SetDesignationState(DesignationTempRef.DesignationMode.None);
				}
			}
		}

		public AchievementInfo CheckAchievement (int id)
		{
			// Linear scan returning the first record whose AchievementId matches, or null when
			// there is none; callers then show zero progress.
			for (int i = 0; i < App.Game.Player.AchievementInfos.Count; i++) {
				var item = App.Game.Player.AchievementInfos [i];
				if (id == item.AchievementId) {
					return item;
				}
			}
			return null;
		}

		public bool HasAchievementTypeInArray(List<AchievementConfig> arr, AchievementConfig config){
			for (int i = 0; i < arr.Count; i++) {
				AchievementConfig cur = arr[i];
				// Matches on Ach_type alone, so any config of the same type counts as already
				// present.
				if(cur.Ach_type == config.Ach_type){
					return true;
				}
			}
			return false;
		}


        public void AddGroupMember(List<string> ids)
        {

        }

	}
}
