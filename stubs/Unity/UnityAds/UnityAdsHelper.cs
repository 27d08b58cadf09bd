// Stands in for the Unity Ads helper component (global UnityAdsHelper). There is no ad service here:
// no ad is ever ready, and ShowAd calls its onFailed on a later frame.
using System;
using System.Collections;
using UnityEngine;

public class UnityAdsHelper : MonoBehaviour
{
    private static UnityAdsHelper _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static bool IsReady(string zoneId)
    {
        return false;
    }

    public static void ShowAd(string zoneId, Action onFinished, Action onSkipped, Action onFailed)
    {
        if (!_instance)
        {
            _instance = new GameObject("UnityAds").AddComponent<UnityAdsHelper>();
        }
        _instance.StartCoroutine(FailLater(zoneId, onFailed));
    }

    private static IEnumerator FailLater(string zoneId, Action onFailed)
    {
        yield return null;
        Debug.Log("UnityAds stand-in: no ad to show for " + zoneId);
        onFailed?.Invoke();
    }
}
