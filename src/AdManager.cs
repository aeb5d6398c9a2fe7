/*
 * Wraps the VoodooSauce ad calls for the rest of the game through a static instance set in Awake.
 * A completed rewarded video gives the main player an extra life: the popup is hidden, the
 * extra-life animation plays for its fixed duration, and then the player respawns. A video that
 * does not complete cancels the popup instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;
    void Awake ()
    {
        instance = this;
    }


    public bool HasRewardedVideoReady()
    {
        // In the editor a video always counts as ready, whatever the SDK would report.
        if(Application.isEditor)return true;
        return VoodooSauce.IsRewardedVideoAvailable();
    }

    public void ShowRewardedVideo()
    {
         SoundManager.Instance.Play(PaperSoundsEnum.interface_buy_stuff);
        VoodooSauce.ShowRewardedVideo(Respawn);
    }

    public void ShowInterstitial(System.Action callback)
    {
        VoodooSauce.ShowInterstitial(callback);
    }

    void Respawn(bool complete) {
        if (complete)
            StartCoroutine(PlayExtraLife());
        else
            GameManager.instance.CancelRewardedVideoPopup();
    }

    IEnumerator PlayExtraLife()
    {
        CellManager.instance.mainPlayer.GetComponent<Player>().extraLifeUsed = true;
        UIManager.instance.HideExtraLifeScreen();

        CellManager.instance.mainPlayer.GetComponent<Player>().ShowExtraLife();
        yield return new WaitForSeconds(Player.extraLifeAnimDuration);
        
        CellManager.instance.mainPlayer.GetComponent<Player>().Respawn();
    }

}
