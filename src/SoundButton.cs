using UnityEngine;

/// <summary>
/// The sound toggle: one icon per state, and one place in the menu and another in the round.
/// </summary>
public class SoundButton : MonoBehaviour
{
    public GameObject onIcon;
    public GameObject offIcon;
    public Vector2 menuPosition;
    public Vector2 gamePosition;

    void Start()
    {
        Refresh();
    }

    public void OnClick()
    {
        SoundManager.Instance.SoundsEnabled = !SoundManager.Instance.SoundsEnabled;
        Refresh();
    }

    void Refresh()
    {
        onIcon.SetActive(SoundManager.Instance.SoundsEnabled);
        offIcon.SetActive(!SoundManager.Instance.SoundsEnabled);
    }

    public void SetInGame(bool inGame)
    {
        GetComponent<RectTransform>().anchoredPosition = inGame ? gamePosition : menuPosition;
    }
}
