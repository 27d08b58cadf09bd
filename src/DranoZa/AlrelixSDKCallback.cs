/*
 * Receives JSON result strings, parses each into a ResultData and passes it to the CallbackHandler
 * registered under that result's platform key. Instance lazily creates a GameObject named
 * "AlrelixSDK" that is kept across scene loads and adds this component to it, so handlers survive
 * scene changes. A handler has to be registered through RegCallbackHandler before its results
 * arrive, or OnResult only logs an error.
 */
using UnityEngine;

using System.Collections.Generic;

namespace DranoZa
{
	public class AlrelixSDKCallback : MonoBehaviour {
		
		private Dictionary<string, CallbackHandler > callbackHandlers;
		
		#region Singleton
		private static AlrelixSDKCallback _instance = null;
		public static AlrelixSDKCallback Instance
		{
			get 
			{  
				if(_instance == null)
				{
					GameObject go = new GameObject("AlrelixSDK");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<AlrelixSDKCallback>();
				}
				return _instance; 
			} 
		}
		#endregion
		
		
		
		/// <summary>
		/// Creates the handler map when the component is constructed, because both
		/// RegCallbackHandler and OnResult read it with no null check.
		/// </summary>
		private AlrelixSDKCallback()
		{
			callbackHandlers = new  Dictionary<string, CallbackHandler >();
		}
		
		/// <summary>
		/// Registering a platform a second time replaces the earlier handler rather than adding
		/// one, so each platform has exactly one receiver.
		/// </summary>
		public void RegCallbackHandler(string platform ,CallbackHandler callback)
		{
			if(callbackHandlers.ContainsKey(platform)){
				callbackHandlers[platform] = callback;
			}else{
				callbackHandlers.Add(platform, callback);
			}
		}
		
		public void OnResult(string jsonData)
		{
			Debug.Log ("OnResult:" + jsonData);
			ResultData resultData = parseResult (jsonData);
			if (resultData == null) {
				Debug.LogError("The data parse error." + jsonData);
				return;
			}
			
			if(callbackHandlers.ContainsKey(resultData.platform)){
				callbackHandlers[resultData.platform].OnResult(resultData.resultCode, resultData.expansion);
			}else{
				Debug.LogError("unregister login callback, platform=" + resultData.platform);
			}
			
			
		}

		/// <summary>
		/// Keys missing from the JSON leave their field at the default. For example,
		/// {"resultCode":1,"platform":"Quick"} gives code 1 and platform "Quick" and leaves
		/// expansion unset. Input that does not deserialize returns null, and OnResult then logs an
		/// error.
		/// </summary>
		private ResultData parseResult(string str)
		{
			object obj = Common.MiniJSON.Json.Deserialize (str);
			if (obj != null) {
				Dictionary <string,object> dic = obj as Dictionary <string,object>;
				
				ResultData result = new ResultData();
				if(dic.ContainsKey("resultCode")){
					result.resultCode = int.Parse( dic["resultCode"].ToString() );
				}
				
				if(dic.ContainsKey("expansion")){
					result.expansion = dic["expansion" ].ToString();
				}

				if(dic.ContainsKey("platform")){
					result.platform = dic["platform" ].ToString();
				}
				
				return result;
			}
			return null;
		}
	}
}
