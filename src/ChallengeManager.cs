using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenges come in turn: "challengeIndex" in PlayerPrefs is the next one, and a completed one
/// moves it on. A challenge is a round whose dataKey counted by IncrementData must reach objective.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    [Serializable]
    public class Challenge
    {
        public string id;
        public string dataKey;
        public int objective;
        public string description;
    }

    public static ChallengeManager instance;

    public List<Challenge> challenges = new List<Challenge>()
    {
        new Challenge() { id = "kill3", dataKey = "kills", objective = 3, description = "Kill 3 players" },
        new Challenge() { id = "kill5", dataKey = "kills", objective = 5, description = "Kill 5 players" },
        new Challenge() { id = "kill10", dataKey = "kills", objective = 10, description = "Kill 10 players" }
    };

    Challenge current;
    int progress;

    void Awake()
    {
        instance = this;
    }

    public Challenge GetNextChallenge()
    {
        return challenges[PlayerPrefs.GetInt("challengeIndex", 0) % challenges.Count];
    }

    public void StartChallenge()
    {
        current = GetNextChallenge();
        progress = 0;
        GameManager.instance.isOnChallenge = true;
        GameManager.instance.StartGame();
    }

    public void IncrementData(string key, int value)
    {
        if (current == null || key != current.dataKey)
        {
            return;
        }
        progress += value;
        if (progress >= current.objective)
        {
            StartCoroutine(EndChallenge(true));
        }
    }

    public bool HasChallenge()
    {
        return current != null;
    }

    /// <summary>
    /// Success ends the round through the human's death, after which GameEnd finds no challenge
    /// and goes back to the menu. Failure comes from GameEnd, once the human has died.
    /// </summary>
    public IEnumerator EndChallenge(bool success)
    {
        Challenge ended = current;
        current = null;
        if (success)
        {
            QuestManager.instance.IncrementPersistantCounter("challenges_unlocked", 1);
            AnalyticsManager.LogChallengeComplete(ended.id);
            PlayerPrefs.SetInt("challengeIndex", PlayerPrefs.GetInt("challengeIndex", 0) + 1);
        }
        yield return new WaitForSeconds(1f);
        if (success)
        {
            GameManager.instance.ReturnToHome();
        }
        else
        {
            GameManager.instance.isOnChallenge = false;
            GameManager.instance.ShowMenu();
        }
    }
}
