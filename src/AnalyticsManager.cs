/*
 * Forwards game start, game end and challenge events to VoodooSauce. On Start it also copies the
 * stored "nbParties" game count into the VoodooSauce counter while that counter still reads zero.
 * Game-end events carry the score, its percentage, the game number, the duration, the mode and the
 * type as named parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class AnalyticsManager : MonoBehaviour
{
    void Start()
    {
        //Migration vs
        if (PlayerPrefs.GetInt("VoodooSauce_GameCount", 0) == 0)
        {
            // This runs only while the counter reads zero, so the copy happens once unless the
            // copied count is itself zero.
            PlayerPrefs.SetInt("VoodooSauce_GameCount", PlayerPrefs.GetInt("nbParties", 0));
        }
    }

    public static void LogGamePlayed(int score, int nbparties, float duree, string type = "classic")
    {
        var parameters = new Dictionary<string, object>();
        parameters["Score"] = score;
        parameters["Score %"] = GameManager.ScoreIntToPercent(score);
        parameters["Game number"] = nbparties;
        parameters["Duree"] = duree;
        parameters["Mode"] = ModeManager.GetMode();
        parameters["Type"] = type;
        VoodooSauce.OnGameFinished(true, score, parameters);
    }

    public static void LogGameStart()
    {
        VoodooSauce.OnGameStarted();
    }

    public static void LogChallengeComplete(string challengeId)
    {
        var dic = new Dictionary<string, object>{
                    {"challengeID", challengeId}};
        VoodooSauce.TrackCustomEvent("Challenge unlocked", dic);
    }

}
