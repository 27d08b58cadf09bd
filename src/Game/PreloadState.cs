/*
 * Loads data in stages driven by flags checked in Update: locale, then every config, then five
 * asset bundles, then the share sprites, and finally it enters LOGIN. Each stage's completion
 * callback or polling check sets the next flag, and the else-if chain runs at most one stage per
 * frame.
 */
using Common.Res;
using Common;
using UnityEngine;
using Common.Log;

namespace Game
{
	public class PreloadState : IState
	{
		/// <summary>
		/// Set in OnEnter and cleared right after the locale load starts, so that load is requested
		/// only once.
		/// </summary>
		private bool _isLoadingLocale;
		private bool _isLoadingConfig;
		private bool _isLoadingBundles;
		private bool _isLoadingShareIcons;
		private string[] _preLoadBundles={Constant.AUDIO_BUNDLE_NORMAL, Constant.AUDIO_BUNDLE_KILL, "anims.bundle", "sprites/food.bundle", "sprites/ui/common.bundle"};
		/// <summary>
		/// Incremented by each bundle completion callback without checking the bundle itself. The
		/// stage ends when this reaches _preLoadBundles.Length, which is 5.
		/// </summary>
		private int _preloadedCount;

		public PreloadState()
		{
		}
		
		public void OnEnter (params object[] args)
		{
			Logger.Log ("PreloadState Enter");
			_isLoadingLocale=true;
		}
		
		public void OnExit ()
		{
			App.Instance.LoadingFrame.ShowLoadingBar(false);
		}
		
		public void Update() {
			if(_isLoadingLocale){
				LocaleMgr.LoadLocale(()=>{
					ConfLoader.Load ();
					_isLoadingConfig=true;
				});

				_isLoadingLocale=false;
			}else if(_isLoadingConfig){
				if (ConfLoader.IsAllLoaded) {
					Logger.Log("all configures loaded");
					_isLoadingConfig=false;
					_isLoadingBundles=true;

					// All five loads are started in the same frame.
					for(int i=0;i<_preLoadBundles.Length;i++){
						ResLoader.LoadAssetBundle(ResPath.GetResUrl(_preLoadBundles[i]), (UnityEngine.AssetBundle ab)=>{
							_preloadedCount++;
						});
					}
				}
			}else if(_isLoadingBundles){
				if(_preloadedCount==_preLoadBundles.Length){
					Logger.Log ("all bundles loaded");

					string bundlePath=ResPath.GetResUrl ("sprites/ui/share.bundle");

          App.Instance.GameTip.Init();
					// The flag is cleared before the sprite loads begin, so this branch starts
					// them only once.
					_isLoadingBundles=false;
					ResLoader.LoadRes<Sprite> ("ShareBG", bundlePath, (UnityEngine.Sprite sp)=> {
						
						if (sp)  {
							App.ShareBG = sp;
						}
						
						ResLoader.LoadRes<Sprite> ("Number", bundlePath, (UnityEngine.Sprite spNumber)=> {
							if (spNumber)  {
								App.ShareNumber = spNumber;
							}
							// Requests ShareIcon0 through ShareIcon6. Only non-null sprites are
							// added, in the order their callbacks arrive.
							for (int i = 0; i < 7; ++i) {
								ResLoader.LoadRes<Sprite> ("ShareIcon" + i, bundlePath, (UnityEngine.Sprite spIcon)=> {
									
									if (spIcon)  {
										App.ShareIcons.Add(spIcon);
									}
									
								});
							}
							_isLoadingShareIcons = true;
						});
					});
				}
			}else if(_isLoadingShareIcons){
				// The state advances only once exactly seven icons are in App.ShareIcons.
				if (App.ShareIcons.Count == 7) {
					Logger.Log ("all share icons loaded");
					
					App.State.Enter (EState.LOGIN);
					
					_isLoadingShareIcons = false;
				}
			}
		}

		public void FixedUpdate() {
		}
		
		public void LateUpdate() {
		}
		
		public void OnPause(bool p)
		{
		}
	}
}
