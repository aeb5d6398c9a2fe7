/*
 * Fills the text and icon from the quest with the given id, then destroys the popup after three
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestValidPopup : MonoBehaviour
{
    public Text description;
    public Image icon;

    public void ShowPopup(int questId)
    {
        Quest q = QuestManager.instance.GetQuest(questId);
        description.text = q.GetDescription();
        icon.sprite = q.GetSprite();
        Destroy(gameObject, 3);
    }
}
