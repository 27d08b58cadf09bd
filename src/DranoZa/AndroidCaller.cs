using UnityEngine;


namespace DranoZa
{
    /// <summary>
    /// Unlike the AidTools caller, this calls methods directly on the current Unity activity rather
    /// than on a separate helper object.
    /// </summary>
    public  class AndroidCaller
    {
        private static AndroidCaller _instance;
        private AndroidJavaObject activity;


        /// <summary>
        /// The activity is read once, on first use, and reused for every later call.
        /// </summary>
        private AndroidCaller()
        {
            using (AndroidJavaClass uPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activity = uPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
        private static AndroidCaller Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AndroidCaller();
                }

                return _instance;
            }
        }



        /// <summary>
        /// A throwing Java call is logged and returns default(T), so a failed ChannelType query
        /// reads as 0.
        /// </summary>
        public static T SDKCall<T>(string method, params object[] param)
        {
            try
            {
                return Instance.activity.Call<T>(method, param);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            return default(T);
        }


        public static void SDKCall(string method, params object[] param) {
            try
            {
                Instance.activity.Call(method, param);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

    

    }



}
