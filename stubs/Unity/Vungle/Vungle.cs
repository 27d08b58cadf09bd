// Stands in for the Vungle ads plug-in (global static class Vungle and AdFinishedEventArgs). There is
// no ad service here: no ad is ever available, and playAd ends on a later frame with a log message
// and an ad-finished event that reports the ad as neither watched nor clicked.
using System;
using UnityEngine;

public static class Vungle
{
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string> onLogEvent;

    public static void init(string androidAppId, string iosAppId, string winAppId)
    {
        Debug.Log("Vungle stand-in: init (no ad service here)");
    }

    public static bool isAdvertAvailable()
    {
        return false;
    }

    public static void playAd()
    {
        new GameObject("Vungle").AddComponent<FailNextFrame>();
    }

    /// <summary>Reports the failed ad on its first frame, then removes its object.</summary>
    private sealed class FailNextFrame : MonoBehaviour
    {
        private void Update()
        {
            Destroy(gameObject);
            onLogEvent?.Invoke("Vungle stand-in: no ad available to play");
            onAdFinishedEvent?.Invoke(new AdFinishedEventArgs());
        }
    }
}

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
    public bool WasCallToActionClicked { get; set; }
}
