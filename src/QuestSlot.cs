using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows quest index of QuestManager, or hides itself when there is none.
/// </summary>
public class QuestSlot : MonoBehaviour
{
    public Text description;
    public Text progression;
    public RectTransform progressionBar;

    [HideInInspector]
    public int index;

    public void PopulateDatas()
    {
        Quest q = QuestManager.instance.GetQuest(index);
        gameObject.SetActive(q != null);
        if (q == null)
        {
            return;
        }
        description.text = q.GetDescription();
        progression.text = q.GetProgressionTXT();
        progressionBar.anchorMax = new Vector2(Mathf.Min(q.GetProgressionPercent(), 1.0f), 1);
    }
}
