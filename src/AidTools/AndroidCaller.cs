/*
 * Opens one lazily created bridge to a Java object and the current Unity activity. It forwards
 * named method calls to that Java object by reflection. Any exception is logged and swallowed.
 */
using UnityEngine;


namespace AidTools
{
    public  class AndroidCaller
    {   
        private static AndroidCaller _instance;
        private AndroidJavaObject _activity;
        private AndroidJavaObject _aidTools;

        /// <summary>
        /// Runs once, on the first read of Instance. If either Java lookup throws here, the
        /// exception surfaces inside Call and is logged there, and _instance stays null, so the
        /// next call tries again.
        /// </summary>
        private AndroidCaller()
        {
            _aidTools = new AndroidJavaObject("com.alrelix.AidTools");

            using (AndroidJavaClass uPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                _activity = uPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        /// <summary>
        /// Exposes the activity captured at construction. Neither Call overload uses it.
        /// </summary>
        public AndroidJavaObject Activity
        {
            get { return _activity; }
        }

        public static AndroidCaller Instance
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
        /// The method name and arguments are passed straight to AndroidJavaObject.Call. On any
        /// exception it returns default(T): false for bool, 0 for int, null for references. A
        /// caller therefore can't tell a failed call from a real default result.
        /// </summary>
        public static T Call<T>(string method, params object[] param)
        {
            try
            {
                return Instance._aidTools.Call<T>(method, param);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            return default(T);
        }

        /// <summary>
        /// Same forwarding for Java methods with no result. Failures are logged, and the caller is
        /// never told about them.
        /// </summary>
        public static void Call(string method, params object[] param) {
            try
            {
                Instance._aidTools.Call(method, param);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

    

    }



}
