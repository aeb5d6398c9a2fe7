/*
 * Keeps the chosen difficulty mode in PlayerPrefs and unlocks harder modes from GameManager's best
 * scores. A mode button goes through OnModeButton, which checks access, plays a sound, saves the
 * mode, then restarts the map and shows the menu.
 */
using UnityEngine;

/// <summary>
/// The mode is kept in PlayerPrefs under "mode". Hard opens at 100% in normal, insane at 100% in hard.
/// </summary>
public class ModeManager : MonoBehaviour
{
    public const int NORMAL_MODE = 0;
    public const int HARD_MODE = 1;
    public const int INSANE_MODE = 2;

    public static ModeManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Static and read straight from PlayerPrefs, so it needs no instance; with nothing stored it
    /// gives NORMAL_MODE.
    /// </summary>
    public static int GetMode()
    {
        return PlayerPrefs.GetInt("mode", NORMAL_MODE);
    }

    public void ChangeMode(int mode, bool restart)
    {
        PlayerPrefs.SetInt("mode", mode);
        if (restart)
        {
            GameManager.instance.RestartMap();
            GameManager.instance.ShowMenu();
        }
    }

    public bool CanAccessMode(int mode)
    {
        if (mode == HARD_MODE)
        {
            return GameManager.ScoreIntToPercent(GameManager.instance.bestScore) >= 100;
        }
        if (mode == INSANE_MODE)
        {
            return GameManager.ScoreIntToPercent(GameManager.instance.bestScore_hard) >= 100;
        }
        // Normal mode and any other value are always allowed.
        return true;
    }

    public void OnModeButton(int mode)
    {
        if (CanAccessMode(mode))
        {
            SoundManager.Instance.Play(PaperSoundsEnum.interface_selectskin);
            ChangeMode(mode, true);
        }
    }
}
