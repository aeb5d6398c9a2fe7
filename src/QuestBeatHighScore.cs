/*
 * Quest whose progress is the persistent HighScoreBeaten counter, checked with the base >= test.
 */
using UnityEngine;

public class QuestBeatHighScore : Quest
{

    public QuestBeatHighScore() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("HighScoreBeaten");
    }

    public override int GetRealCurrentState()
    {
        return QuestManager.instance.GetPersistantCounter("HighScoreBeaten");
    }
}
