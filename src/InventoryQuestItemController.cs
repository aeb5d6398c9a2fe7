/*
 * Drives one tile of the quest inventory list, storing each state and mirroring it into Animator
 * bools. AvatarID instantiates the sprite and keeps its image, which Purchasable then tints grey
 * or resets to white. Selecting stores the id in GameManager and reloads the list through the
 * static InventoryQuestController instance; the info button opens that avatar's quest details.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class InventoryQuestItemController : MonoBehaviour
{
    private static string kConfirmPurchaseOpenAnimVar = "confirmPurchaseOpen";
    private static string kPurchasableState = "purchasable";
    private static string kSelectedAnimVar = "selected";
    private static string kBannerVisibleAnimVar = "bannerVisible";
    private static string kLockVisibleAnimVar = "unlockable";
    private static string kLockedAnimVar = "locked";

    private static float fadeOutAlpha = 1.0f;
    private static float fadeInAlpha = 1.0f;

    Animator animator;
    Animator avatarAnimator;
    Image avatarImage;

    Coroutine autoDismissConfirmPanelCoroutine;

    /// <summary>
    /// The animator is fetched before Selected is set, because its setter writes to it.
    /// </summary>
    void Awake()
    {
        animator = GetComponent<Animator>();
        Selected = false;
    }

    public void OnItemSelectClicked()
    {
     	SoundManager.Instance.Play(PaperSoundsEnum.interface_selectskin);

        // Random colour is stored as an empty id.
        if(avatarID == "id_RANDCOLOR")
        {
            GameManager.instance.avatarIdText = string.Empty;
        }
        else
        {
            GameManager.instance.avatarIdText = avatarID;
        }
        // Reload rebuilds every tile so the new selection shows.
        InventoryQuestController.instance.Reload();
    }

    public void OnItemShowInfos()
    {
        InventoryQuestController.instance.ShowQuestInfos(avatarID);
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
    public string AvatarID
    {
        get { return avatarID; }
        set {
            GameObject avatarPrefab = AvatarController.instance.GetInventoryPrefab(value);
            // Instantiates the sprite under the child named Avatar and keeps its image and
            // animator; Purchasable only tints when the image was found.
            if(avatarPrefab)
            {
                GameObject spriteGO = Instantiate(avatarPrefab, Vector3.zero, Quaternion.identity, transform.Find("Avatar"));
                RectTransform spriteRectTransform = spriteGO.GetComponent<RectTransform>();
                spriteRectTransform.anchoredPosition = Vector2.zero;


                avatarImage = transform.Find("Avatar").GetComponentInChildren<Image>();
                avatarAnimator = transform.Find("Avatar").GetComponentInChildren<Animator>();
            }

            
            avatarID = value;
        }
    }


    public bool Purchasable
    {
        get { return purchasable; }
        set
        {
            animator.SetBool(kPurchasableState, value);
            purchasable = value;

            // Without an image, only the animator flag changes.
            if (avatarImage)
            {
                if(value)
                {
                    // Unowned avatars get a grey, partly transparent tint; owned ones are reset to
                    // white, which leaves the sprite untinted.
                    avatarImage.color = new Color(0.60784313725f, 0.60784313725f, 0.60784313725f, 0.78431372549f);
                }
                else
                {
                    avatarImage.color = Color.white;
                }
            }
        }

    }

    public bool IsUnlockableByScore
    {
        get { return isUnlockableByScore; }
        set
        {
            animator.SetBool(kLockVisibleAnimVar, value);
            isUnlockableByScore = value;
        }
    }
    public bool IsLocked
    {
        get { return isLocked; }
        set
        {
            animator.SetBool(kLockedAnimVar, value);
            this.isLocked = value;
        }
    }

    bool purchasable, selected;

    string avatarID;

    bool isUnlockableByScore, isLocked;
}
