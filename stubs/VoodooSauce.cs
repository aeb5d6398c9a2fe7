// Stand-in for the publisher's SDK (ads, analytics, GDPR, cross-promo, billing): a plain stand-in so the
// project's code runs without the real SDK. Ads end at once, events are logged; billing answers unpaid:
// Purchase is declined and RestorePurchases restores nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public static class VoodooSauce
{
    public static bool rewardedVideoAvailable = true;
    public static bool rewardedVideoWatchedToEnd = true;
    static bool premium;
    static IPurchaseDelegate purchaseDelegate;

    internal static void Reset()
    {
        rewardedVideoAvailable = rewardedVideoWatchedToEnd = true;
        premium = false;
        purchaseDelegate = null;
    }

    static void Log(string what) { Debug.Log("VoodooSauce: " + what); }

    static string Format(Dictionary<string, object> parameters)
    {
        return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}";
    }

    public static bool IsPremium() { return premium; }
    public static void EnablePremium() { premium = true; }
    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchase) { purchaseDelegate = purchase; }

    public static void Purchase(string productId)
    {
        Log("purchase " + productId + " declined");
        if (purchaseDelegate != null) purchaseDelegate.OnPurchaseFailure(productId, PurchaseFailureReason.PaymentDeclined);
    }

    public static void RestorePurchases() { Log("restore purchases: nothing to restore"); }

    public static bool IsRewardedVideoAvailable() { return rewardedVideoAvailable; }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        Log("rewarded video, watched to the end: " + rewardedVideoWatchedToEnd);
        onComplete(rewardedVideoWatchedToEnd);
    }

    public static void ShowInterstitial(Action onComplete)
    {
        Log("interstitial");
        if (onComplete != null) onComplete();
    }

    public static void ShowGDPRSettings(Action onClose) { Log("GDPR settings"); }
    /// <summary>
    /// The callback always gets true here, at once, whatever the player's region; the real SDK's
    /// answer depends on whether GDPR applies to the player.
    /// </summary>
    public static void RequestGdprApplicability(Action<bool> callback) { callback(true); }
    public static void ShowCrossPromo() { Log("show cross-promo"); }
    public static void HideCrossPromo() { Log("hide cross-promo"); }
    public static void OnGameStarted() { Log("game started"); }

    public static void OnGameFinished(bool levelComplete, float score, Dictionary<string, object> eventProperties)
    {
        Log("game finished, complete: " + levelComplete + ", score: " + score + Format(eventProperties));
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties)
    {
        Log("event " + eventName + Format(eventProperties));
    }
}
