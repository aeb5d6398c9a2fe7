/*
 * Drives one tile of the avatar strip. Property setters store each state and mirror it into
 * Animator bools, and also update the sprite, price, banners and unlock label. Selecting stores
 * the chosen id in GameManager and asks InventoryController to rebuild the strip. The add button
 * opens a confirmation panel that a coroutine closes after 3 s unless it is restarted or
 * cancelled. OK spends coins and, on success, records the purchase, saves and updates quest
 * counters before the rebuild. AvatarID must be set before Purchasable or IsLocked, because their
 * fade update uses the image and animator found when the sprite is instantiated.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public class InventoryItemController : MonoBehaviour
{
    /// <summary>
    /// Animator parameter names; they must match the parameters of the tile's animator controller.
    /// </summary>
    private static string kConfirmPurchaseOpenAnimVar = "confirmPurchaseOpen";
    private static string kPurchasableState = "purchasable";
    private static string kSelectedAnimVar = "selected";
    private static string kBannerVisibleAnimVar = "bannerVisible";
    private static string kLockVisibleAnimVar = "unlockable";
    private static string kLockedAnimVar = "locked";

    /// <summary>
    /// Both values are 1.0, so the avatar cross-fades to full opacity whichever branch is taken.
    /// </summary>
    private static float fadeOutAlpha = 1.0f;
    private static float fadeInAlpha = 1.0f;

    Animator animator;
    Animator avatarAnimator;
    Image avatarImage;

    public Text priceText;

    public GameObject xmasBanner;
    public GameObject valentineBanner;

    Coroutine autoDismissConfirmPanelCoroutine;

    /// <summary>
    /// The animator is fetched first because every state setter writes to it; the tile then starts
    /// closed and unselected.
    /// </summary>
    void Awake()
    {
        animator = GetComponent<Animator>();
        ConfirmationPanelVisible = false;
        Selected = false;
    }

    public void OnItemSelectClicked()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_selectskin);
        Debug.Log("CLICK !");
        
        // Random colour is stored as an empty id, which is the form the inventory treats as
        // random-colour mode.
        if(avatarID == "id_RANDCOLOR")
        {
            GameManager.instance.avatarIdText = string.Empty;
        }
        else
        {
            GameManager.instance.avatarIdText = avatarID;
        }
        // The rebuild destroys this tile and creates a new one that shows the selection.
        InventoryController.instance.Reload();
    }

    public void OnAddButtonClicked()
    {
        ConfirmationPanelVisible = true;
        // Stopping before starting restarts the 3 s countdown on each tap.
        stopAutodismissConfirmPanelTimer();
        startAutodismissConfirmPanelTimer();
    }

    private void stopAutodismissConfirmPanelTimer()
    {
        if(autoDismissConfirmPanelCoroutine != null)
        {
            // Stopped by method name to match the name-based start; the stored handle only marks
            // that a timer is running.
            StopCoroutine("AutoDismissConfirmPanel");
            autoDismissConfirmPanelCoroutine = null;
        }
    }
    
    private void startAutodismissConfirmPanelTimer()
    {
        autoDismissConfirmPanelCoroutine = StartCoroutine("AutoDismissConfirmPanel");
    }

    private IEnumerator AutoDismissConfirmPanel()
    {
        yield return new WaitForSeconds(3.0f);
        // Going through the setter stops the coroutine by name and clears its handle.
        ConfirmationPanelVisible = false;
    }

    public void OnOkButtonClicked()
    {
        // Update inventory stuff
        int price = AvatarController.instance.GetPrice(avatarID);

        // Nothing is added unless SpendCoins returns true.
        bool purchased = GameManager.instance.SpendCoins(price);

        if(purchased)
        {
            // The avatar joins the purchased list, which the next Reload merges into the strip.
            GameManager.instance.inventaire.Add(avatarID);
            GameManager.instance.SaveProgress();
            QuestManager.instance.IncrementPersistantCounter("AvatarBuy", 1);
            QuestManager.instance.CheckCurrentQuestResolved();
            QuestManager.instance.UpdateQuestsDatas();
        }

        // Runs whether or not the purchase went through. It rebuilds every tile, so this tile's
        // open panel goes away.
        InventoryController.instance.Reload();
    }

    public void OnCancelButtonClicked()
    {
        ConfirmationPanelVisible = false;
    }

    public bool Purchasable
    {
        get { return purchasable; }
        set
        {
            animator.SetBool(kPurchasableState, value);
            // The banner follows the purchasable flag; a later BannerVisible assignment overrides
            // it.
            BannerVisible = value;
            purchasable = value;

            updateAvatarAnimationAndFade();
        }

    }

    public bool Selected
    {
        get { return selected; }
        set
        {
            animator.SetBool(kSelectedAnimVar, value);
            this.selected = value;
        }
    }

    public bool ConfirmationPanelVisible
    {
        get { return confirmationPanelVisible; }
        set
        {
            // Closing the panel also cancels any pending auto-dismiss.
            if(!value)
            {
                stopAutodismissConfirmPanelTimer();
            }

            animator.SetBool(kConfirmPurchaseOpenAnimVar, value);
            this.confirmationPanelVisible = value;
        }
    }

    public string AvatarID
    {
        get { return avatarID; }
        set {
            // Each assignment instantiates the inventory prefab under the child named Avatar; the
            // image and animator found there are what the fade update uses.
            GameObject avatarPrefab = AvatarController.instance.GetInventoryPrefab(value);
            if(avatarPrefab)
            {
                GameObject spriteGO = Instantiate(avatarPrefab, Vector3.zero, Quaternion.identity, transform.Find("Avatar"));
                RectTransform spriteRectTransform = spriteGO.GetComponent<RectTransform>();
                spriteRectTransform.anchoredPosition = Vector2.zero;


                avatarImage = transform.Find("Avatar").GetComponentInChildren<Image>();
                avatarAnimator = transform.Find("Avatar").GetComponentInChildren<Animator>();
            }

            // The price is loaded and shown even when no prefab is found.
            loadAndDisplayPrice(value);
            avatarID = value;
        }
    }

    private void loadAndDisplayPrice(string avatarID)
    {
        Price = AvatarController.instance.GetPrice(avatarID);
    }

    public bool BannerVisible
    {
        get {
            return bannerVisible;
        }
        set {
            animator.SetBool(kBannerVisibleAnimVar, value);
            this.bannerVisible = value;

            // Event banners are chosen only when the banner is shown, one per current event;
            // hiding leaves their active state as it was.
            if (value)
            {
                xmasBanner.SetActive(AvatarController.instance.IsCurrentEvent(SpecialEvent.Christmas));
                valentineBanner.SetActive(AvatarController.instance.IsCurrentEvent(SpecialEvent.StValentin));
            }
        }
    }

    public int Price
    {
        get { return price; }
        set {
            // The text comes from Dalmevan.Utils.IntToStringSpecial, while the raw value is kept
            // in price.
            priceText.text = Dalmevan.Utils.IntToStringSpecial(value);
            price = value; }
    }

    public bool IsUnlockableByScore
    {
        get { return isUnlockableByScore; }
        set {
            animator.SetBool(kLockVisibleAnimVar, value);
            isUnlockableByScore = value;
        }
    }
    public bool IsLocked
    {
        get { return isLocked; }
        set {
            animator.SetBool(kLockedAnimVar, value);
            this.isLocked = value;

            updateAvatarAnimationAndFade();
        }
    }

    private void updateAvatarAnimationAndFade()
    {
        // Equivalent to Purchasable || IsLocked; the avatar's animator is disabled whenever that
        // holds.
        var fadeOut = (Purchasable || (!Purchasable && IsLocked));

        avatarImage.CrossFadeAlpha(fadeOut ? fadeOutAlpha : fadeInAlpha, 0.2f, true);
        avatarAnimator.enabled = !fadeOut;
    }

    public int UnlockScore
    {
        get { return unlockScore; }
        set {
            unlockScore = value;
            
            // The {X} placeholder in the _TO_UNLOCK translation is replaced by the score; without
            // a translation, only the percentage label changes.
            Lean.Localization.LeanTranslation translation = Lean.Localization.LeanLocalization.GetTranslation("_TO_UNLOCK");

            if (translation != null)
            {
                transform.Find("Lock panel/Text/50% (1)").GetComponent<Text>().text = translation.Text.Replace("{X}", value.ToString());
            }

            // A score of 50 is shown as 50%.
            transform.Find("Lock panel/Text/50%").GetComponent<Text>().text = value.ToString() + "%";
        }
    }

    bool purchasable, selected, confirmationPanelVisible;

    string avatarID;

    bool bannerVisible;
    int price;

    bool isUnlockableByScore, isLocked;
    int unlockScore;
}
