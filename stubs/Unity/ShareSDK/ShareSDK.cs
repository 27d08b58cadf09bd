// Stands in for ShareSDK's Unity component (cn.sharesdk.unity3d.ShareSDK), the sign-in and sharing
// service. There is no such service here: every request answers Success on a later frame through the
// handler the game registered, with a record for that platform whose user id is derived from the
// platform and this machine. A share keeps the content and logs it, so that a run can show it.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public class ShareSDK : MonoBehaviour
    {
        /// <summary>The platform the stand-in "picks" from a share list given as null or empty.</summary>
        private const PlatformType DefaultSharePlatform = PlatformType.WeChat;

        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;

        private int _lastReqID;

        /// <summary>The content of the last share, as the game built it; null before any share.</summary>
        public ShareContent LastShared { get; private set; }

        public int Authorize(PlatformType type)
        {
            int reqID = ++_lastReqID;
            StartCoroutine(AnswerLater(() => authHandler, reqID, type, GetAuthInfo(type)));
            return reqID;
        }

        public int GetUserInfo(PlatformType type)
        {
            int reqID = ++_lastReqID;
            var user = new Hashtable();
            user["id"] = UserId(type);
            user["nickname"] = type + " player";
            StartCoroutine(AnswerLater(() => showUserHandler, reqID, type, user));
            return reqID;
        }

        public Hashtable GetAuthInfo(PlatformType type)
        {
            string id = UserId(type);
            var auth = new Hashtable();
            auth["userID"] = id;
            auth["uid"] = id;
            auth["token"] = "token-" + id;
            return auth;
        }

        public int ShowPlatformList(PlatformType[] types, ShareContent content, int x, int y)
        {
            int reqID = ++_lastReqID;
            PlatformType platform = types != null && types.Length > 0 ? types[0] : DefaultSharePlatform;
            LastShared = content;
            Hashtable shared = content != null ? content.ValuesFor(platform) : new Hashtable();
            Debug.Log("ShareSDK stand-in: shared to " + platform + ": " + MiniJSON.jsonEncode(shared));
            StartCoroutine(AnswerLater(() => shareHandler, reqID, platform, shared));
            return reqID;
        }

        /// <summary>The handler is read when the answer is due, so one registered meanwhile gets it.</summary>
        private static IEnumerator AnswerLater(Func<EventHandler> handler, int reqID, PlatformType type, Hashtable result)
        {
            yield return null;
            EventHandler h = handler();
            if (h != null)
            {
                h(reqID, ResponseState.Success, type, result);
            }
        }

        /// <summary>Platform name and a short hash of this machine's id: the same on every run here.</summary>
        private static string UserId(PlatformType type)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier ?? string.Empty));
            return type + "_" + Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        }
    }
}
