/*
 * Builds the scrolling avatar strip inside MyPanel and manages its popup. Start derives the slot
 * pitch from the placeholder, registers with UIManager, runs Reload and scrolls to the selected
 * slot. Reload merges default and purchased ids and moves score-unlockable avatars not yet listed
 * to the end, behind a next-unlock marker. It then gives each owned or score-unlockable avatar a
 * tile in the next slot, appends locked tiles and resizes the panel. Tiles reach this controller
 * through the static instance and call Reload after a selection or purchase. Dismiss saves
 * progress, plays Close and destroys the object after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class InventoryController : MonoBehaviour
{
    public RectTransform MyPanel;
    public GameObject ItemPrefab;
    public GameObject NextUnlockPrefab;
    public GameObject LockedItemPrefab;

    /// <summary>
    /// Distance from the panel edge to slot 0's position; Start sets it to half of itemPadding.
    /// </summary>
    float item0Offset;
    public string CurrentItemName;
    public int CurrentItemIndex;
    float roundedItem;

    public float SnapForce = 10f;
    public float RelativeMargin = 0.1f;
    public Color PanelOffColor, PanelOnColor;
    public RectTransform PlaceHolderRectTransform;

    public Sprite[] playerPrefabs;

    public GameObject InventoryPopupPrefab;
    GameObject inventoryPopup;

    /// <summary>
    /// Horizontal step between tile slots: the placeholder width plus RelativeMargin of that width.
    /// </summary>
    float itemPadding;

    bool isDragging;

    /// <summary>
    /// Holds indices into the combined id list, not slot numbers, for entries that got an avatar
    /// tile in the last Reload.
    /// </summary>
    List<int> avatarArray = new List<int>();

    /// <summary>
    /// Slot of the selected tile found by the last Reload; Start scrolls to it.
    /// </summary>
    int selectedAvatarIndex;

    /// <summary>
    /// Set in Awake; tiles use it to call Reload after a selection or purchase.
    /// </summary>
    public static InventoryController instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Calculate offset
        item0Offset = MyPanel.parent.GetComponent<RectTransform>().rect.width / 2f;
        // The placeholder width is read here, before Reload destroys the placeholder. Example:
        // width 200 and margin 0.1 give a pitch of 220.
        itemPadding = (1f + RelativeMargin) * PlaceHolderRectTransform.rect.width;
        // Replaces the parent-width value computed just above, so slot 0 sits half a pitch in: a
        // pitch of 220 gives 110.
        item0Offset = 0.5f * itemPadding;

        // The panel starts empty; each Reload lays out every tile afresh.
        MyPanel.DetachChildren();
     
        UIManager.instance.currentInventory = this;
        Reload();


        // Runs after Reload because Reload is what sets selectedAvatarIndex.
        ScrollToIndex(selectedAvatarIndex);

    }

    public void Reload()
    {
        // Next free slot; each laid-out tile takes one, and hidden tiles take none.
        int currentItem = 0;
        int locked = 0;
        avatarArray.Clear();

        // The previous layout's tiles go, so each entry gets a new tile in its slot.
        Clear();
        // Destroy only takes effect at the end of the frame, so detaching empties MyPanel now and
        // keeps the old tiles apart from the new ones.
        MyPanel.DetachChildren();

        // Create a combined inventory (free + purchased)

        List<string> combinedInventory = new List<string>();
        // Default ids take the first slots, followed by purchased ones.
        combinedInventory.AddRange(GameManager.instance.defaultInventaire);
        combinedInventory.AddRange(GameManager.instance.inventaire);

        // Manage unlock by score avatars

        List<string> deferredAvatars = new List<string>();

        // Score-unlockable avatars not yet listed are held back for the end. With the allpacks
        // preference at 1, every other missing avatar joins the list.
        foreach (AvatarStruct avatar in AvatarController.instance.avatarList)
        {
            if ((avatar.unlockableByScore) && !combinedInventory.Contains(avatar.idText))
            {
                // Avatar isn't in play : put it at the end of the queue
                deferredAvatars.Add(avatar.idText);
            }
            else if (PlayerPrefs.GetInt("allpacks", 0) == 1 && !combinedInventory.Contains(avatar.idText))
            {
                combinedInventory.Add(avatar.idText);
            }

	    }

        // Counts avatars in neither list: with 20 avatars, 12 listed and 3 deferred, locked is 5.
        locked = AvatarController.instance.avatarList.Count - combinedInventory.Count - deferredAvatars.Count;

        if (locked > 0)
        {
            // A single marker entry, turned into a next-unlock tile placed after the listed
            // avatars and before the deferred ones.
            combinedInventory.Add("LOCKED_AVATAR");
        }

        combinedInventory.AddRange(deferredAvatars);

        // Instanciate panel items
        for (int i = 0; i < combinedInventory.Count; i++)
        {
            var item = combinedInventory[i];
            if (item == "LOCKED_AVATAR")
            {
                GameObject lockedItem = Instantiate(NextUnlockPrefab, Vector3.zero, Quaternion.identity, MyPanel.transform);

                Vector2 lockedItemPosition = PositionForItem(currentItem);
                lockedItem.GetComponent<RectTransform>().anchoredPosition = lockedItemPosition;

                currentItem++;

            }
            else
            {
                // Records i, the position in combinedInventory, not the slot number.
                avatarArray.Add(i);

                // Instanciate item
                GameObject go = Instantiate(ItemPrefab, Vector3.zero, Quaternion.identity, MyPanel.transform);
                RectTransform rt = go.GetComponent<RectTransform>();
                InventoryItemController itemController = go.GetComponentInChildren<InventoryItemController>();
                // Set before the state properties below: its setter instantiates the sprite and
                // finds the image and animator that Purchasable and IsLocked then fade.
                itemController.AvatarID = item;

                Vector2 newPosition = PositionForItem(currentItem);
                rt.anchoredPosition = newPosition;

                // The tile's Purchasable flag is the inverse of owned and shows the price.
                bool owned = AvatarController.instance.PlayerHasAvatar(item);

                if (PlayerPrefs.GetInt("allpacks", 0) == 1)
                    owned = true;

                // An empty or null stored id means random-colour mode, and in that mode the
                // random-colour tile counts as selected.
                bool randomColorActive = GameManager.instance.avatarIdText == null || GameManager.instance.avatarIdText.Length == 0;
                bool isSelected = item == GameManager.instance.avatarIdText;

                if (item == "id_RANDCOLOR" && randomColorActive)
                {
                    isSelected = true;    
                }

                bool isEvent = AvatarController.instance.GetIsEventSpecial(item);

                bool unlockableByScore = AvatarController.instance.GetIsUnlockableByScore(item);

                bool isUnlocked = AvatarController.instance.IsUnlockedAvatar(item);

                bool isAvailable = AvatarController.instance.IsAvailable(item);

                // Only owned or score-unlockable entries take a slot; the rest are hidden and may
                // add to locked.
                if (owned || unlockableByScore)
                {
                    currentItem++;

                    var controller = go.GetComponent<InventoryItemController>();
                    // Purchasable also sets BannerVisible, so the banner assignment must come
                    // after it to take effect.
                    controller.Purchasable = !owned;
                    controller.Selected = isSelected;
                    controller.BannerVisible = isEvent && !owned;
                    controller.IsUnlockableByScore = unlockableByScore;
                    // A score-unlockable avatar shows its lock until AvatarController reports it
                    // unlocked.
                    controller.IsLocked = unlockableByScore && !isUnlocked;
					controller.UnlockScore = AvatarController.instance.GetUnlockScore(item);

                    if (isSelected)
                    {
                        // currentItem was already advanced, so the tile's slot is one less: the
                        // third laid-out tile gives 2.
                        selectedAvatarIndex = currentItem -1;
                    }
                }
                else
                {
                    if (isAvailable || unlockableByScore)
                    {
                        locked++;
                    }
                    // Stays a child of MyPanel but takes no slot, so later tiles close the gap.
                    go.SetActive(false);
                }
            }
        }

        // Add hidden items 
        if (locked > 0)
        {
            // Locked tiles fill the last slots. The panel is then sized to 2*item0Offset + (slots
            // - 1)*pitch, so 5 slots at pitch 220 with offset 110 give 1100.
            for (int i = 0; i < locked; i++)
            {
                GameObject lockedItem = Instantiate(LockedItemPrefab, Vector3.zero, Quaternion.identity, MyPanel.transform);

                Vector2 lockedItemPosition = PositionForItem(currentItem);
                lockedItem.GetComponent<RectTransform>().anchoredPosition = lockedItemPosition;

                currentItem++;
            }
        }

        // Resize panel
        MyPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 2 * item0Offset + (currentItem - 1) * itemPadding);

        // Remove placeholder
        if(PlaceHolderRectTransform != null)
        {
            // Destroyed after the first layout. On later Reloads the destroyed reference compares
            // equal to null under Unity's overloaded equality, so this step is skipped.
            Destroy(PlaceHolderRectTransform.gameObject);
        }
    }

    /// <summary>
    /// Destroy is deferred, so childCount does not shrink while the loop runs and every child is
    /// reached.
    /// </summary>
    void Clear()
    {
        for(int i = 0; i < MyPanel.childCount; ++i)
        {
            Destroy(MyPanel.GetChild(i).gameObject);
        }
    }

    void ScrollToIndex(int index)
    {
        roundedItem = index;
        // Moves the panel left by the slot's position, keeping the current y: index 2, pitch 220
        // and offset 110 give x = -550.
        Vector2 pos = new Vector2(-index * itemPadding - item0Offset, MyPanel.anchoredPosition.y);
        MyPanel.anchoredPosition = pos;
    }

    Vector2 PositionForItem(int itemRank)
    {
        // Slot positions step by itemPadding from item0Offset: with 110 and 220, slot 3 is at 770.
        float posX = item0Offset + itemRank * itemPadding;
        Vector2 pos = new Vector2(posX, 0);

        return pos;
    }

    public void OnScrollChanged(Vector2 position)
    {
    }

    public void startDrag()
    {
        isDragging = true;
    }
    public void endDrag()
    {
        isDragging = false;
    }

    void FixedUpdate()
    {

    }

    void UpdateCurrentItemIndex(int newIdx)
    {
    }

    /// <summary>
    /// targetIdx is truncated to a whole slot. When not immediate, the panel moves a fraction
    /// deltaTime*SnapForce of the remaining x distance per call, e.g. 0.02*10 = 20%; Mathf.Lerp
    /// clamps that fraction to 1.
    /// </summary>
    void LerpToPosition (float targetIdx, bool immediately) {
        Vector2 newPos = PositionForItem((int)targetIdx);

        if (immediately)
        {
            MyPanel.anchoredPosition = newPos;
        }
        else
        {
            float newX = Mathf.Lerp(MyPanel.anchoredPosition.x, newPos.x, Time.deltaTime * SnapForce);
            newPos = new Vector2(newX, MyPanel.anchoredPosition.y);
            MyPanel.anchoredPosition = newPos;
        }
    }

    public void ShowInventoryPopup(Transform parent)
    {
        // A destroyed Unity object tests false here, so a new popup can open once the previous one
        // is gone.
        if (inventoryPopup)
            return;

        inventoryPopup = Instantiate(InventoryPopupPrefab, Vector3.zero, Quaternion.identity, parent);
        inventoryPopup.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        
	SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);

    }

    public void OpenGallery()
    {
        UIManager.instance.OpenGallery();
    }

    /// <summary>
    /// Progress is saved first, and the 0.7 s destroy delay leaves time for the Close animation
    /// triggered below.
    /// </summary>
    public void Dismiss()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
        GameManager.instance.SaveProgress();

        UpdateCurrentItemIndex(CurrentItemIndex);

        GetComponent<Animator>().SetTrigger("Close");

        UIManager.instance.DisplayCurrentAvatar();

        Destroy(this.gameObject, 0.7f);
        inventoryPopup = null;
    }
}
