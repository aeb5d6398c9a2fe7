/*
 * Plays the return-to-menu animation and sound when triggered; SwitchToMenu hides the game-over
 * popup and shows the menu, and Deactivate resets the trigger and disables the object.
 */
using UnityEngine;

public class GameOverTransition : MonoBehaviour
{
    public static GameOverTransition instance;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    public void PlayAnimation()
    {
        GetComponent<Animator>().SetTrigger("Play");
        SoundManager.Instance.Play(PaperSoundsEnum.interface_returnmenu);
    }

    void SwitchToMenu()
    {
        GameOver.instance.Hide();
        GameManager.instance.ShowMenu();
    }

    void Deactivate()
    {
        GetComponent<Animator>().ResetTrigger("Play");
        this.gameObject.SetActive(false);
    }
}
