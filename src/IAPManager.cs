using Facebook.Unity;
#if UNITY_EDITOR || UNITY_STANDALONE_WIN || UNITY_IOS || UNITY_ANDROID
using UnityEngine.Purchasing;
#endif
using UnityEngine;

public class IAPManager : MonoBehaviour, IPurchaseDelegate
{
    void Awake()
    {
        CyveBex.RegisterPurchaseDelegate(this);

        if (PlayerPrefs.GetInt("noAds", 0) == 1)
        {
            CyveBex.EnablePremium();
        }
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("noAds", 0) == 1)
        {
            CyveBex.EnablePremium();
        }
    }

    public void BuyProductID(string productId)
    {
        CyveBex.Purchase(productId);
    }

    public void RestorePurchases()
    {
        CyveBex.RestorePurchases();
    }

    public void OnPurchaseComplete(string productId)
    {
        CyveBex.EnablePremium();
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
