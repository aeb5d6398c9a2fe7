#if UNITY_EDITOR || UNITY_STANDALONE_WIN || UNITY_IOS || UNITY_ANDROID
using UnityEngine.Purchasing;
#endif
using UnityEngine;

public class IAPManager : MonoBehaviour, IPurchaseDelegate
{
    void Awake()
    {
        VoodooSauce.RegisterPurchaseDelegate(this);

        if (PlayerPrefs.GetInt("noAds", 0) == 1)
        {
            VoodooSauce.EnablePremium();
        }
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("noAds", 0) == 1)
        {
            VoodooSauce.EnablePremium();
        }
    }

    public void BuyProductID(string productId)
    {
        VoodooSauce.Purchase(productId);
    }

    public void RestorePurchases()
    {
        VoodooSauce.RestorePurchases();
    }

    public void OnPurchaseComplete(string productId)
    {
        VoodooSauce.EnablePremium();
        UIManager.instance.noAds.SetActive(false);
    }

    public void OnInitializeFailure(InitializationFailureReason reason)
    {

    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
    }

    public void OnInitializeSuccess()
    {
    }
}
