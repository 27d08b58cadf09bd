// Stand-in for Unity's UnityEngine.AndroidJavaObject and AndroidJavaClass, the bridge to the
// Android device, holding the game's two Java plug-ins: the helper com.alrelix.AidTools
// (clipboard, photo album, QR scanner) and the channel SDK's methods on the current activity
// (login, switchAccount, logout, channelType, submitGameData). As a plug-in does through
// UnitySendMessage, each answer goes back on a later frame to the named callback GameObject's
// OnResult, as the JSON its handler parses. Any other class or method throws, as off Android;
// no payment is ever made. The device's clipboard and camera are UnityEngine.StandIn.AndroidDevice;
// a copy is logged, so that a run can show it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal const string AidToolsClass = "com.alrelix.AidTools";
        internal const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        internal const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";

        readonly string _className;

        /// <summary>Only the game's helper plug-in can be made.</summary>
        public AndroidJavaObject(string className, params object[] args) : this(className, className == AidToolsClass) { }

        internal AndroidJavaObject(string className, bool known)
        {
            if (!known) throw NoDevice(className);
            _className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            switch (_className + "." + methodName)
            {
                case AidToolsClass + ".CopyTextToClipboard":
                    AndroidDevice.Clipboard = (string)args[1];
                    Debug.Log("Android stand-in: clipboard holds: " + AndroidDevice.Clipboard);
                    AndroidDevice.AnswerAidTool(AndroidDevice.CODE_COPY_TEXT_TO_CLIPBOARD, "success");
                    return;
                case AidToolsClass + ".SavePhoto":
                    AndroidDevice.AnswerAidTool(AndroidDevice.CODE_SAVE_PHOTO, File.Exists((string)args[1]) ? "0" : "1");
                    return;
                case AidToolsClass + ".LaunchScanner":
                    string code = AndroidDevice.BeforeCamera;
                    AndroidDevice.BeforeCamera = null;
                    if (code != null) AndroidDevice.AnswerAidTool(AndroidDevice.CODE_ON_SCANNERMESSAGE, code);
                    else AndroidDevice.AnswerAidTool(AndroidDevice.CODE_ON_SCANNEREVENT, "no QR code before the camera");
                    return;
                case ActivityClass + ".login":
                    AndroidDevice.AnswerSDK((string)args[0], AndroidDevice.CODE_LOGIN_SUCCESS, AndroidDevice.LoginResult((string)args[0]));
                    return;
                case ActivityClass + ".switchAccount":
                    AndroidDevice.AnswerSDK((string)args[0], AndroidDevice.CODE_SWITCHACCOUNT_SUCCESS, AndroidDevice.LoginResult((string)args[0]));
                    return;
                case ActivityClass + ".logout":
                    AndroidDevice.AnswerSDK((string)args[0], AndroidDevice.CODE_LOGOUT_SUCCESS, "success");
                    return;
                case ActivityClass + ".submitGameData":
                    Debug.Log("Android stand-in: " + args[0] + " game data taken: " + args[1]);
                    return;
            }
            throw NoDevice(_className + "." + methodName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (_className == ActivityClass && methodName == "channelType" && typeof(T) == typeof(int)) return (T)(object)0;
            throw NoDevice(_className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (_className == UnityPlayerClass && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(ActivityClass, true);
            throw NoDevice(_className + "." + fieldName);
        }

        public void Dispose() { }

        internal static Exception NoDevice(string what) => new Exception("AndroidJavaObject: no Android device (" + what + ")");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>Only the player class, for its current activity.</summary>
        public AndroidJavaClass(string className) : base(className, className == UnityPlayerClass) { }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The device behind the bridge: its clipboard, what its camera sees, and the answers.</summary>
    public static class AndroidDevice
    {
        // AidTools.ResultCode
        internal const int CODE_SAVE_PHOTO = 3, CODE_COPY_TEXT_TO_CLIPBOARD = 4, CODE_ON_SCANNERMESSAGE = 6, CODE_ON_SCANNEREVENT = 7;
        // DranoZa.ResultCode
        internal const int CODE_LOGIN_SUCCESS = 4, CODE_LOGOUT_SUCCESS = 8, CODE_SWITCHACCOUNT_SUCCESS = 21;

        /// <summary>The text last copied to the clipboard; null before any copy.</summary>
        public static string Clipboard { get; internal set; }

        /// <summary>The text of the QR code before the camera (the Launcher's `scan TEXT`); the next scan takes it.</summary>
        public static string BeforeCamera { get; internal set; }

        internal static void Reset()
        {
            Clipboard = null;
            BeforeCamera = null;
        }

        internal static void AnswerAidTool(int resultCode, string expansion) =>
            SendLater("AidTool", "OnResult", MiniJSON.jsonEncode(new Dictionary<string, object> { ["resultCode"] = resultCode, ["expansion"] = expansion }));

        internal static void AnswerSDK(string platform, int resultCode, string expansion) =>
            SendLater("AlrelixSDK", "OnResult", MiniJSON.jsonEncode(new Dictionary<string, object> { ["resultCode"] = resultCode, ["platform"] = platform, ["expansion"] = expansion }));

        /// <summary>A signed-in channel user whose id is the platform and a short hash of this machine's id: the same on every run here.</summary>
        internal static string LoginResult(string platform)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier ?? string.Empty));
            string sid = platform + "_" + Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            return MiniJSON.jsonEncode(new Dictionary<string, object> { ["sid"] = sid, ["channel"] = "0", ["platform"] = platform, ["expansion"] = "" });
        }

        /// <summary>As UnitySendMessage: the named active object's method that takes the string, on the next frame.</summary>
        static void SendLater(string objectName, string methodName, string message)
        {
            GameObject receiver = PlayerLoop.Find(objectName);
            MonoBehaviour owner = receiver != null ? receiver.GetComponent<MonoBehaviour>() : null;
            if (owner == null)
            {
                Debug.LogError("Android stand-in: no object " + objectName + " for " + methodName + "(" + message + ")");
                return;
            }
            owner.StartCoroutine(Send(receiver, methodName, message));
        }

        static IEnumerator Send(GameObject receiver, string methodName, string message)
        {
            yield return null;
            receiver.SendMessage(methodName, message);
        }
    }
}
