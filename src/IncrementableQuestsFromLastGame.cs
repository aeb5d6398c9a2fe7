/*
 * Concrete quest types, each naming in SetKeysToUse the data keys it listens to and reading its
 * progress from QuestManager in GetRealCurrentState. Some read persistent counters kept in
 * PlayerPrefs, which last across games until Activate resets them. Others read values held only in
 * QuestManager's memory, where a missing key comes back as a boxed 0, so the (int) casts still
 * work. The base Quest turns that state into validation and display. Many types here show a
 * pass/fail 0/1 or 1/1 by fixing the display objective to 1 and mapping IsValid to 0 or 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress is the persistent challenges_unlocked counter. That is the one key QuestManager still
/// logs and checks while a challenge is running.
/// </summary>
public class QuestChallenge : Quest
{

    public QuestChallenge() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("challenges_unlocked");
    }

    public override int GetRealCurrentState()
    {
        return QuestManager.instance.GetPersistantCounter("challenges_unlocked");
    }
}

public class QuestDieAtPc : Quest
{

    public QuestDieAtPc() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("GameEndScore");
    }

    public override int GetRealCurrentState()
    {
        // The percentage from ScoreIntToPercent is floored, so a result of 49.9 counts as 49.
        int score = (int)QuestManager.instance.GetData("GameEndScore");
        int percScore = Mathf.FloorToInt(GameManager.ScoreIntToPercent(score));
        return percScore;
    }

    public override bool IsValid()
    {
        // The floored percentage must equal the objective exactly: with objective 50, a state of
        // 50 passes but 49 and 51 fail. A validated quest reports its objective and so stays
        // valid.
        return GetCurrentState() == GetObjective();
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }

    public override void OnQuestActivate()
    {
        QuestManager.instance.DeleteData("GameEndScore");
    }
}

public class QuestDieOnWallXTimes : Quest
{
    

    public QuestDieOnWallXTimes() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("wall_death");
    }

    public override int GetRealCurrentState()
    {
        // Progress is the persistent wall_death counter, so the count carries across games and
        // sessions.
        return QuestManager.instance.GetPersistantCounter("wall_death");
    }

	public override void OnQuestActivate()
	{
		QuestManager.instance.SetPersistantCounter ("wall_death", 0);
	}
}

public class QuestDieWithAvatar : Quest
{
    /// <summary>
    /// Avatar names that count for this quest. A match of AvatarUsed against any entry gives state
    /// 1.
    /// </summary>
    public List<string> avatars = new List<string>();

    public QuestDieWithAvatar() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("AvatarUsed");
    }

    public override int GetRealCurrentState()
    {
        int res = 0;

        var o = QuestManager.instance.GetData("AvatarUsed");
        // The type test rejects the boxed 0 that GetData returns for a missing key, so no stored
        // avatar means state 0.
        if(o is string && avatars.Contains(o as string))
        {
            res = 1;
        }
        return res;
    }

    /// <summary>
    /// Fixed at 1, which also makes Awake build sId with 1 whatever the objective field holds.
    /// </summary>
    public override int GetObjective()
    {
        return 1;
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestDieWithAvatarXTime : Quest
{
    public List<string> avatars = new List<string>();
    /// <summary>
    /// nbParties value of the last game already counted; -1 means none yet. It is kept only in this
    /// instance.
    /// </summary>
    int countedGame = -1;

    public QuestDieWithAvatarXTime() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("AvatarUsed");
        keysToUse.Add("copKilled");
    }

    public override int GetRealCurrentState()
    {

        var o = QuestManager.instance.GetData("AvatarUsed");
        // Each game ended with a listed avatar counts once, however often the state is read.
        if (o is string && avatars.Contains(o as string) && countedGame != GameManager.instance.nbParties)
        {
            // Set before incrementing because IncrementPersistantCounter calls
            // CheckCurrentQuestResolved, which can read this state again. The re-entrant call then
            // sees the same nbParties and does not count the game a second time.
            countedGame = GameManager.instance.nbParties;
            QuestManager.instance.IncrementPersistantCounter("copKilled", 1);
        }
        // The running total lives in the persistent copKilled counter, which is what the objective
        // is compared against.
        return QuestManager.instance.GetPersistantCounter("copKilled");
    }
}

public class QuestDoXpcOnce : Quest
{

    public QuestDoXpcOnce() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("scoreForPegasus");
    }

    public override int GetRealCurrentState()
    {
        // Only the single stored scoreForPegasus value counts here, unlike QuestDoXPc, which reads
        // a persistent score counter.
        int score = (int)QuestManager.instance.GetData("scoreForPegasus");

        int percScore = Mathf.FloorToInt(GameManager.ScoreIntToPercent(score));
        return percScore;
    }

    public virtual bool IsValid()
    {
        // Any floored percentage at or above the objective passes.
        return GetCurrentState() >= GetObjective();
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestDoXPc : Quest
{

    public QuestDoXPc() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("score");
    }

    public override int GetRealCurrentState()
    {
        // Reads the persistent score counter, so the percentage builds on values kept across games
        // until Activate zeroes it.
        int score = QuestManager.instance.GetPersistantCounter("score");

        int percScore = Mathf.FloorToInt(GameManager.ScoreIntToPercent(score));
        return percScore;

        
    }

    /// <summary>
    /// Unfloored percentage, so the progress text and bar can show the fractions that the int state
    /// drops.
    /// </summary>
    private float GetCurrentStateFloat()
    {
        return GameManager.ScoreIntToPercent(QuestManager.instance.GetPersistantCounter("score"));
    }

    public override string GetProgressionTXT()
    {
        // Example: if ScoreIntToPercent gives 12.5 and the objective is 50, this shows 12.5/50.
        return GetCurrentStateFloat() + "/" + GetObjectiveForDisplay();
    }

    public override float GetProgressionPercent()
    {
        // Nothing clamps this ratio, unlike the base version: 60 against an objective of 50 gives
        // 1.2.
        return GetCurrentStateFloat() / GetObjectiveForDisplay();
    }
}

public class QuestEarnXCoinsAtOnce : Quest
{

    public QuestEarnXCoinsAtOnce() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("GameEndCoins");
    }

    public override int GetRealCurrentState()
    {
        // The stored GameEndCoins value is taken as is and checked with the base >= test.
        return (int) QuestManager.instance.GetData("GameEndCoins");
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestKillCop : Quest
{

    public QuestKillCop() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("copKill");
    }

    public override int GetRealCurrentState()
    {
        // Progress is the persistent copKill counter, compared with the base >= test.
        return QuestManager.instance.GetPersistantCounter("copKill");
    }
}

public class QuestKillNickname : Quest
{
    //In fact, the same as the one used for validation
    public string objectivestr;

    public QuestKillNickname() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("lastNicknameUsed");
    }

    /// <summary>
    /// Goes through IsValid, so the state is 1 once the nickname matches or the quest was
    /// validated, and 0 otherwise.
    /// </summary>
    public override int GetRealCurrentState()
    {
        return GetCurrentStateForDisplay();
    }

    public string GetCurrentStateString()
    {
        // A missing or non-string entry, including GetData's boxed 0 default, gives an empty
        // string.
        var o = QuestManager.instance.GetData("lastNicknameUsed");
        if(o is string)
        {
            return o as string;
        }
        return string.Empty;
    }

    public string GetObjectiveString()
    {
        return objectivestr;
    }

    public override bool IsValid()
    {
        // Compares the strings directly rather than calling GetCurrentState, because
        // GetRealCurrentState in this class leads back into IsValid and would recurse.
        return isAlreadyValidated() || GetCurrentStateString() == GetObjectiveString();
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestKillXPlayer : Quest
{
    public QuestKillXPlayer() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("kills");
    }
    
    public override int GetRealCurrentState()
    {
        // Progress is the persistent kills counter.
        return QuestManager.instance.GetPersistantCounter("kills");
    }
}

public class QuestKingslayer : Quest
{
    public QuestKingslayer() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("KingSlayer");
    }

    public override int GetRealCurrentState()
    {
        // Any stored KingSlayer value of 1 or more meets the fixed objective of 1.
        return (int)QuestManager.instance.GetData("KingSlayer");
    }

    public override int GetObjective()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestMakeXTurn : Quest
{
    public QuestMakeXTurn() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("NbTurnTail");
    }

    public override int GetRealCurrentState()
    {
        // The stored NbTurnTail value is compared with the objective by the base >= test.
        return (int)QuestManager.instance.GetData("NbTurnTail");
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestNbParties : Quest
{
    public QuestNbParties() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("nbParties");
    }

    public override int GetRealCurrentState()
    {
        // Progress is the persistent nbParties counter.
        return QuestManager.instance.GetPersistantCounter("nbParties");
    }
}



public class QuestOpenShop : Quest
{

    public QuestOpenShop() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("ShopOpen");
    }

    public override int GetRealCurrentState()
    {
        // Collapses any nonzero ShopOpen value to 1, and the default 0 for a missing key to 0.
        if ((int)QuestManager.instance.GetData("ShopOpen") != 0)
        {
            return 1;
        }
        return 0;
    }

    public override bool IsValid()
    {
        // Because the state is only 0 or 1, an objective of 1 is met as soon as a nonzero ShopOpen
        // value is stored.
        return GetCurrentState() == GetObjective();
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }

    public override void OnQuestActivate()
    {
        QuestManager.instance.DeleteData("ShopOpen");
    }
}


public class QuestPacifist : Quest
{

    public QuestPacifist() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("killsForPacifist");
        keysToUse.Add("scoreForPacifist");
    }

    public override int GetRealCurrentState()
    {
        // Floored percentage of the stored scoreForPacifist value.
        int score = (int)QuestManager.instance.GetData("scoreForPacifist");
        int percScore = Mathf.FloorToInt(GameManager.ScoreIntToPercent(score));
        return percScore;
    }

    public override bool IsValid()
    {
        // Both parts must hold. With objective 30, a score of 31.6% and no kills passes (31 >=
        // 30), while a single stored kill fails it. A missing kill count reads as 0.
        return GetCurrentState() >= GetObjective() && !((int)QuestManager.instance.GetData("killsForPacifist") > 0);
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}


public class QuestPlayBetweenXhAndYh : Quest
{
    /// <summary>
    /// Hours are compared with DateTime.Now.Hour, which runs from 0 to 23 on the local clock.
    /// </summary>
    public int minHour;
    public int maxHour;

    public QuestPlayBetweenXhAndYh() : base() { }

    public override void SetKeysToUse()
    {
        // Listening to GameEndScore lets stores of that key pass ShouldLogData and trigger
        // CheckCurrentQuestResolved, which is when the current hour gets tested.
        keysToUse.Add("GameEndScore");
    }

    public override void OnQuestActivate()
	{
		// Removes the stored hour so that GetHourObjective draws a new one.
		if (PlayerPrefs.HasKey ("QuestHour")) {
			PlayerPrefs.DeleteKey ("QuestHour");
		}
	}

	private int GetHourObjective()
	{
		int hour;
		//Get Random Hour if it has not been chosen yet.
		if (PlayerPrefs.HasKey ("QuestHour")) {
			hour = PlayerPrefs.GetInt("QuestHour");
		} else {
			do {
				// Random.Range with ints excludes the upper bound, so the hour is 8 to 21 and
				// never the current hour. The choice is kept in PlayerPrefs under QuestHour.
				hour = Random.Range (8, 22);
			} while (hour == System.DateTime.Now.Hour);
            PlayerPrefs.SetInt("QuestHour", hour);
        }

		return hour;
	}

	public override string GetDescription()
	{
		// {X} takes maxHour and {Y} takes minHour.
		return GetComponent<Text>().text.Replace("{X}", maxHour.ToString()).Replace("{Y}", minHour.ToString());
	}

    public override int GetRealCurrentState()
    {
        return System.DateTime.Now.Hour;
    }

    public override bool IsValid()
	{
		// True outside the inclusive range: with minHour 8 and maxHour 20, playing at 21h or 7h
		// passes, while 8h through 20h do not.
		if (GetRealCurrentState() > maxHour || GetRealCurrentState() < minHour) {
				return true;
            }

		return false;
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestPlayXConsecutiveDays : Quest
{

    public QuestPlayXConsecutiveDays() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("DayPlayed");
    }

    public override int GetRealCurrentState()
    {
        // Progress is the persistent DayPlayed counter.
        return QuestManager.instance.GetPersistantCounter("DayPlayed");
    }
}

public class QuestStealXZone : Quest
{

    public QuestStealXZone() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("stealedZones");
    }

    public override int GetRealCurrentState()
    {
        // Same scheme as QuestDoXPc, applied to the persistent stealedZones counter.
        int score = QuestManager.instance.GetPersistantCounter("stealedZones");

        int percScore = Mathf.FloorToInt(GameManager.ScoreIntToPercent(score));
        return percScore;
    }

    private float GetCurrentStateFloat()
    {
        return GameManager.ScoreIntToPercent(QuestManager.instance.GetPersistantCounter("stealedZones"));
    }

    public override string GetProgressionTXT()
    {
        return GetCurrentStateFloat() + "/" + GetObjectiveForDisplay();
    }

    public override float GetProgressionPercent()
    {
        return GetCurrentStateFloat() / GetObjectiveForDisplay();
    }
}

public class QuestSurviveOutside : Quest
{
    public QuestSurviveOutside() : base() { }

    public override void SetKeysToUse()
    {
        // StartTimeHorsZone is registered so it passes ShouldLogData; the state reads only
        // SecondsHorsZone.
        keysToUse.Add("StartTimeHorsZone");
        keysToUse.Add("SecondsHorsZone");
    }

    public override int GetRealCurrentState()
    {
        return (int)QuestManager.instance.GetData("SecondsHorsZone");
    }


    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }

}

public class QuestTakeXCorners : Quest
{
    public QuestTakeXCorners() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("corner_taken");
    }

    public override int GetRealCurrentState()
    {
        // The stored corner_taken value is checked with the base >= test.
        return (int)QuestManager.instance.GetData("corner_taken");
    }
    
    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }
}

public class QuestUnlockSuperBonus : Quest
{

    public QuestUnlockSuperBonus() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("SuperBonusUnlocked");
    }

    public override int GetRealCurrentState()
    {
        // Progress is the persistent SuperBonusUnlocked counter.
        return QuestManager.instance.GetPersistantCounter("SuperBonusUnlocked");
    }
}

public class QuestWin1Coin : Quest
{
    

    public QuestWin1Coin() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("EarnedCoins");
    }

    public override int GetRealCurrentState()
    {
        return (int)QuestManager.instance.GetData("EarnedCoins");
    }

    public override bool IsValid()
    {
        // EarnedCoins must equal the objective exactly, so overshooting fails unless the quest is
        // already validated.
        return GetCurrentState() == GetObjective();
    }

    public override int GetObjectiveForDisplay()
    {
        return 1;
    }

    public override int GetCurrentStateForDisplay()
    {
        return IsValid() ? 1 : 0;
    }

    public override void OnQuestActivate()
    {
        QuestManager.instance.DeleteData("EarnedCoins");
    }
}
