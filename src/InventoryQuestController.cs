/*
 * Lists the avatars shown in the quest inventory and manages its popup. Reload empties
 * InventoryContainer and walks every avatar, deciding ownership from purchases, score unlocks and
 * the allpacks preference. It skips hidden avatars and gives each remaining one a new tile with
 * its purchasable, selected and lock states. Tiles call back through the static instance to
 * reselect, which rebuilds the list, and to open quest details through ShowQuestInfos.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A list of avatars earned through quests, ownership or random colour. Each Reload lays out its
/// tiles afresh.
/// </summary>
public class InventoryQuestController : MonoBehaviour
{
    public static InventoryQuestController instance;
    GameObject inventoryPopup;
    public Transform InventoryContainer;
    public GameObject InventoryElementPrefab;
    public GameObject InventoryQuestInfosPrefab;
    public bool DebugShowAllAvatar;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Reload();
    }

    public void Reload()
    {
             // Counts tiles placed, so skipped avatars take no index.
             int idx = 0;
        // The previous tiles go, so each shown avatar gets a new tile with its own id and sprite.
        Clear();
        // Destroy is deferred; detaching empties the container now, so childCount starts at 0 for
        // this pass.
        InventoryContainer.DetachChildren();
        foreach (AvatarStruct avatar in AvatarController.instance.avatarList)
        {
            GameObject go = null;
            string avatarID = avatar.idText;

            bool owned = AvatarController.instance.PlayerHasAvatar(avatarID);
            var unlockable = AvatarController.instance.GetIsUnlockableByScore(avatarID);
            var unlocked = AvatarController.instance.IsUnlockedAvatar(avatarID);
            // A score-unlockable avatar not yet unlocked is shown as unowned even if held.
            if (unlockable && !unlocked)
            {
                owned = false;

            }

            // An allpacks preference of 1 overrides that and marks every avatar owned.
            if (PlayerPrefs.GetInt("allpacks", 0) == 1)
                owned = true;
            
            GameObject quest = QuestManager.instance.GetQuestFromAvatarId(avatarID);
            // Hides an avatar that has no quest, is not random colour and is not owned, unless
            // DebugShowAllAvatar is on.
            if (!quest && avatarID != "id_RANDCOLOR" && !owned && !DebugShowAllAvatar)
                continue;

			// Challenge-linked avatars appear only when the challenge AB test flag is on.
			if (avatar.challengeLinked && !GameManager.instance.ABTests.challenge) {
				continue;
			}

              
                // Retrieve or instanciate item
                if(InventoryContainer.childCount > idx)
                {
                    go = InventoryContainer.GetChild(idx).gameObject;
                }
                else
                {
                    go = Instantiate(InventoryElementPrefab, Vector3.zero, Quaternion.identity,       InventoryContainer);
                    InventoryQuestItemController itemController = go.GetComponent<InventoryQuestItemController>();
                    // The id is set when the tile is created; this instantiates the sprite that
                    // Purchasable below tints.
                    itemController.AvatarID = avatarID;
                }
                InventoryQuestItemController controller = go.GetComponent<InventoryQuestItemController>();
                // Unowned tiles are greyed by Purchasable.
                controller.Purchasable = !owned;

                // Selection is only updated for owned avatars. Tiles for unowned avatars stay
                // unselected.
                if (owned)
                {
                    // An empty or null stored id means random colour, so the random-colour tile is
                    // the selected one.
                    bool randomColorActive = GameManager.instance.avatarIdText == null || GameManager.instance.avatarIdText.Length == 0;
                    bool isSelected = avatarID == GameManager.instance.avatarIdText;

                    if (avatarID == "id_RANDCOLOR" && randomColorActive)
                    {
                        isSelected = true;
                    }

                    controller.Selected = isSelected;
                }

                // In debug mode, a quest-less avatar is drawn as a locked score-unlock tile
                // instead of a purchasable one.
                if (!quest && avatarID != "id_RANDCOLOR" && DebugShowAllAvatar)
                {
                    controller.Purchasable = false;
                    controller.IsLocked = true;
                    controller.IsUnlockableByScore = true;
                }

                idx++;
	    }
    }

    void Clear()
    {
        for(int i = 0; i < InventoryContainer.childCount; ++i)
        {
            Destroy(InventoryContainer.GetChild(i).gameObject);
        }
    }

    public void ShowInventoryPopup(Transform parent)
    {
        if (inventoryPopup)
            return;

        // The popup is a clone of this list's own object; its Awake takes over the static instance
        // and its Start reloads it.
        inventoryPopup = Instantiate(gameObject, Vector3.zero, Quaternion.identity, parent);
        inventoryPopup.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

     	SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);

    }
 
    public void Dismiss()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
        GameManager.instance.SaveProgress();
        GetComponent<Animator>().SetTrigger("Close");

        UIManager.instance.DisplayCurrentAvatar();

        Destroy(this.gameObject, 0.7f);
        // The destroy waits 0.7 s so the Close animation can play.
        inventoryPopup = null;
    }

    public void ShowQuestInfos(string avatarID)
    {
        // Asks the details prefab's component to clone itself under this list's parent and fill in
        // the given avatar.
        InventoryQuestInfosPrefab.GetComponent<InventoryQuestInfos>().ShowQuestPopup(transform.parent, avatarID);

    }
}
