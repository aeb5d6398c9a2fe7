/*
 * Shows the quest details for one avatar in a popup. ShowQuestPopup clones this object under a
 * given parent, plays the open sound and sets AvatarID on the clone. The setter fills the
 * description, progression text and bar from the avatar's quest when there is one, instantiates
 * the avatar sprite and sets the name. Dismiss saves progress, refreshes the displayed avatar,
 * plays Close and destroys the popup after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InventoryQuestInfos : MonoBehaviour
{
    public Text nameText;
    public Transform avatarContainer;
    public Text descriptionText;
    public Text progressionText;
    public GameObject progressionBar;

    GameObject questPopup;

    string avatarID;

    public string AvatarID
    {
        get { return avatarID; }
        set
        {
            avatarID = value;

            GameObject quest = QuestManager.instance.GetQuestFromAvatarId(avatarID);
            if (quest)
            {
                Quest questInfos = quest.GetComponent<Quest>();

                descriptionText.text = questInfos.GetDescription();

                progressionText.text = questInfos.GetProgressionTXT();

                float p = questInfos.GetProgressionPercent();

                // Clamped so the bar never passes full width: 0.4 fills 40%, and 1.5 fills all of
                // it.
                p = Mathf.Min(p, 1.0f);

                // The bar's width is its right anchor, as a fraction of the parent.
                progressionBar.GetComponent<RectTransform>().anchorMax = new Vector2(p, 1);
            }

            GameObject avatarPrefab = AvatarController.instance.GetInventoryPrefab(value);
            if (avatarPrefab)
            {
                GameObject spriteGO = Instantiate(avatarPrefab, Vector3.zero, Quaternion.identity, avatarContainer);
                RectTransform spriteRectTransform = spriteGO.GetComponent<RectTransform>();
                spriteRectTransform.anchoredPosition = Vector2.zero;

            }

            nameText.text = AvatarController.instance.GetName(value);

        }
    }

    public void ShowQuestPopup(Transform parent, string avatarID)
    {
        // Allows one popup per component while the last one still exists; a destroyed popup tests
        // false.
        if (questPopup)
            return;

        questPopup = Instantiate(gameObject, Vector3.zero, Quaternion.identity, parent);
        questPopup.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        
        SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);

        // Set on the clone so the texts and sprite go into the shown popup, not the prefab.
        questPopup.GetComponent<InventoryQuestInfos>().AvatarID = avatarID;
	
    }
 

    public void Dismiss()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
        GameManager.instance.SaveProgress();
        GetComponent<Animator>().SetTrigger("Close");

        UIManager.instance.DisplayCurrentAvatar();

        // The 0.7 s delay lets the Close animation play.
        Destroy(this.gameObject, 0.7f);
        questPopup = null;
    }

}
