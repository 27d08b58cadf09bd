/*
 * Receives result strings through OnResult on one GameObject that persists across scenes. Each
 * string is parsed from JSON into a ResultData holding resultCode and expansion, and then handed
 * to the registered CallBackHandler. The handler has to be registered with SetCallbackHandler
 * before results arrive, which AidTool.Instance does on first access. A result that arrives with
 * no handler set is logged and then dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.MiniJSON;

namespace AidTools
{
    public class AidCallBack : MonoBehaviour
    {
        /// <summary>
        /// Only one handler is held, so each SetCallbackHandler call replaces the previous one.
        /// </summary>
        private CallBackHandler callbackHandler;

        /// <summary>
        /// Instances come from AddComponent in Instance, never from this constructor.
        /// </summary>
        private AidCallBack()
        {
        }

        private static AidCallBack _instance = null;
        public static AidCallBack Instance {
            get {
                if (_instance == null) {
                    GameObject go=new GameObject ("AidTool");
                    // Keeps the receiver alive through scene loads, so results that arrive after a
                    // scene change still reach the handler.
                    DontDestroyOnLoad (go);
                    _instance = go.AddComponent<AidCallBack> ();
                }

                return _instance;
            }
        }

        public void SetCallbackHandler (CallBackHandler callback)
        {
            callbackHandler = callback;
        }

        public void OnResult(string jsonData)
        {
            Debug.Log ("OnResult:" + jsonData);
            ResultData resultdata=parseResult(jsonData);
 
            // A null result means the text did not deserialize to anything, and nothing is
            // forwarded.
            if(resultdata==null)
            {
                Debug.LogError("The data parse error." + jsonData);
                return;
            }

            if (callbackHandler != null) {

                callbackHandler.OnResult(resultdata.resultCode,resultdata.expansion);
            }
        }

        private ResultData parseResult(string str)
        {
            // Missing keys leave the matching ResultData field unset, but the object is still
            // returned and forwarded.
            var parsed = Json.Deserialize (str);
            if (parsed != null) {
                var resultItem = parsed as Dictionary<string, object>;
                ResultData resultdata=new ResultData ();
                if(resultItem.ContainsKey("resultCode"))
                {
                    // MiniJSON gives numbers as numeric objects, so the value is turned into text
                    // and parsed again; a JSON 3 becomes "3" and then 3.
                    resultdata.resultCode=int.Parse(resultItem["resultCode"].ToString());
                }

                if(resultItem.ContainsKey("expansion"))
                {
                    resultdata.expansion= resultItem["expansion"].ToString();
                }
                return resultdata;
            }
            return null;
        }
    }
}
