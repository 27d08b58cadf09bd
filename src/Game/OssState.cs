/*
 * Runs the OSS startup sequence one step at a time: version check, patch list, server list, ads
 * and notice, then enters PRELOAD. Update runs the current step once and sets _waiting, so later
 * frames do nothing until an asynchronous callback calls SetState with the next step, which clears
 * the flag. Failed queries move to ERROR, whose dialog restarts from VERSION, while a failed ads
 * query is ignored. Version strings sent to the server carry a platform suffix from GetVerStr.
 */
using System;
using UnityEngine;
using Common.OSS;
using Common.Ver;
using Common.Log;

namespace Game
{
	public class OssState : IState
	{
		private VersionCode _version;
		private OssStep _ossState;
		/// <summary>
		/// True from the moment a step's request is issued until a callback picks the next step.
		/// This keeps the same query from being sent again every frame.
		/// </summary>
		private bool _waiting;
		
		public OssState()
		{
		}
		
		public void OnEnter (params object[] args)
		{
			Logger.Log ("OssState Enter");
			App.Game.MapTrans.localScale = new Vector3(Screen.width*2/128, Screen.height*2/128, 0);
			App.Game.MapTrans.gameObject.GetComponent<Renderer>().material.SetFloat ("_ScrollXSpeed", 1.5f);

			SetState(OssStep.BOOT);
		}
		
		public void OnExit ()
		{
		}

		public void FixedUpdate() {
		}

		public void LateUpdate() {
		}
		
		public void Update() {

			if(_waiting){
				return;
			}
			// The flag is set before the switch, so a callback that completes during the call can
			// still clear it through SetState.
			_waiting=true;

			switch(_ossState){
				case OssStep.BOOT:
				{
					App.Instance.LoadingFrame.SetProgress(0);
					_version=new VersionCode(ExportSetting.Version);
					Logger.Log("current version="+_version);
						
					App.Instance.LoadingFrame.SetVersion(string.Format(Constant.VERSION_TIP, _version.ToString()));
					SetState(OssStep.VERSION);
				}
				break;
				case OssStep.VERSION:
				{
					// The loading progress climbs 0, 0.03, 0.06 and 0.1 across the steps.
					OssMgr.Instance.QueryVersion (ExportSetting.OssUrl+"/package_update", GetVerStr(_version), (VersionInfo verInfo)=> {
						switch (verInfo.UpgradeFlag)
						{
							case UpgradeFlag.NO_UPGRADE:
							{
								SetState(OssStep.PATCH);
								App.Instance.LoadingFrame.SetProgress(0.03f);
							}
							break;
							case UpgradeFlag.OPTION_UPGRADE:
							{
								// Choosing Yes opens the store URL without changing the step, so
								// the sequence stays paused. Choosing No continues to the patch
								// step.
								App.Instance.Dialog.ShowYesNo(Constant.UPGRADE_TIP, ()=>{
									Application.OpenURL(verInfo.UpgradeUrl);
								}, ()=>{
									SetState(OssStep.PATCH);
									App.Instance.LoadingFrame.SetProgress(0.03f);
								}, false);
							}
							break;
							case UpgradeFlag.FORCE_UPGRADE:
							{
								// A forced upgrade only opens the URL and never moves the sequence
								// forward.
								App.Instance.Dialog.ShowOK(Constant.UPGRADE_TIP, ()=>{
									Application.OpenURL(verInfo.UpgradeUrl);
								}, false);
							}
							break;

						}

					}, (int resCode)=>{
						SetState(OssStep.ERROR);
					});
				}
				break;
				case OssStep.PATCH:
				{
					OssMgr.Instance.QueryPatch (ExportSetting.OssUrl+"/package_list", GetVerStr(_version), (PatchInfo patchInfo)=> {
						SetState(OssStep.SERVER_LIST);
					}, (int resCode)=>{
						SetState(OssStep.ERROR);
					});
				}
				break;
				case OssStep.SERVER_LIST:
				{
					OssMgr.Instance.QueryServerList (ExportSetting.OssUrl+"/server_list", GetVerStr(_version), 1, (int totalRows, System.Collections.Generic.List<ServerInfo> serverList)=> {
						PlayerSetting.SetServerInfos (serverList);

						SetState(OssStep.ADS);
						App.Instance.LoadingFrame.SetProgress(0.06f);

					}, (int resCode)=>{
						SetState(OssStep.ERROR);
					});
				}
				break;
				case OssStep.ADS:
				{
					// Ads failures are not fatal: AdsMgr is initialized anyway and the sequence
					// continues to the notice.
					OssMgr.Instance.QueryAds (ExportSetting.OssUrl+"/partner_advert", (System.Collections.Generic.List<string> adsList)=> {

						AdsMgr.SetAdsList(adsList);
						AdsMgr.Init();
						SetState(OssStep.NOTICE);
					}, (int resCode)=>{
						AdsMgr.Init();
						SetState(OssStep.NOTICE);
					});
				}
				break;
				case OssStep.NOTICE:
				{
					OssMgr.Instance.QueryNoticeInfo (ExportSetting.OssUrl+"/partner_notice", App.LangTag, (NoticeInfo notice)=> {
						// PRELOAD is entered before the notice text is stored, and the UI lookup
						// may return null.
						App.State.Enter(EState.PRELOAD);

						UINotice ui=(UINotice)App.UI.GetUI("Notice");
						if(ui!=null){
							ui.Notice=notice.Content;
						}

						App.Instance.LoadingFrame.SetProgress(0.1f);
					}, (int resCode)=>{
						SetState(OssStep.ERROR);
					});
					
				}
				break;
				// Handles ERROR and any step not listed above. After the OK, the sequence restarts
				// at VERSION and skips BOOT.
				default: {
					App.Instance.Dialog.ShowOK(Constant.NET_ERROR_TIP, ()=>{
						SetState(OssStep.VERSION);
					}, true);
				}
				break;
			}
		}

		private void SetState(OssStep s){
			_ossState=s;
			_waiting=false;
		}

		/// <summary>
		/// If ToString gives "1.2.3", an Android build sends "1.2.3_Android" and an iOS build
		/// "1.2.3_IOS". The BANSHU partner gets "1.2.3_BANSHU" on every platform.
		/// </summary>
		private string GetVerStr(VersionCode ver){
			if (ExportSetting.ParternerID == PlatformIDs.BANSHU) {
				return ver.ToString () + "_BANSHU";
			} else {
				switch (Application.platform) {
					case RuntimePlatform.Android:
						return ver.ToString () + "_Android";
					case RuntimePlatform.IPhonePlayer:
						return ver.ToString () + "_IOS";
					default:
						return ver.ToString ();
				}
			}
		}

		public void OnPause(bool p)
		{
		}
	}
}
