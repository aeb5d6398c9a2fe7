/*
 * Base component for every quest. Subclasses supply the data keys and raw state, and this class
 * turns them into validation, display values and PlayerPrefs flags. The flags are keyed by sId
 * plus _validated, which holds the date string of validation, and sId plus _rewarded. Activate
 * clears both flags and resets the listed data. Validate then records the date, UnlockReward marks
 * the reward, and ShouldBeReplaced reports a rewarded quest validated on an earlier date.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Quest : MonoBehaviour {

    [HideInInspector]
    public string sId = string.Empty;
    public int objective;
    public int reward;
    public string avatarReward;

    [HideInInspector]
    public List<string> keysToUse = new List<string>();

    public Quest() { }

    void Awake()
    {
        // Type name plus objective, for example QuestKillXPlayer10, so instances with the same
        // type and objective share their flags.
        sId = this.GetType().ToString() + GetObjective();
        SetKeysToUse();
    }

    public virtual void SetKeysToUse()
	{

	}
    //Base is valid
    public virtual bool IsValid()
    {
        return GetCurrentState() >= GetObjective();
    }

    //Used for vallidated check
    public virtual int GetCurrentState()
    {
        // Once validated, the state is pinned to the objective, so later resets of the underlying
        // data don't undo completion.
        if (isAlreadyValidated())
        {
            return GetObjective();
        }

        return GetRealCurrentState();
    }

    public virtual int GetRealCurrentState()
    {
        return 1;
    }

    public virtual int GetObjective()
    {
        return objective;
    }

    public virtual int GetObjectiveForDisplay()
    {
        return objective;
    }

    public virtual int GetCurrentStateForDisplay()
    {
        // Clamped for display: a state of 7 against an objective of 5 shows 5/5.
        return Mathf.Min(GetCurrentState(), GetObjectiveForDisplay());
    }

    public virtual string GetProgressionTXT()
    {
        return GetCurrentStateForDisplay().ToString() + "/" + GetObjectiveForDisplay().ToString();
    }

    public virtual float GetProgressionPercent()
    {
        return (float)GetCurrentStateForDisplay()/(float) GetObjectiveForDisplay();
    }

    public virtual string GetDescription()
    {
        // Substitutes the objective into the {OBJECTIVE} placeholder of the attached Text.
        return GetComponent<Text>().text.Replace("{OBJECTIVE}", GetObjective().ToString());
    }

    public Sprite GetSprite()
    {
        return GetComponent<SpriteRenderer>().sprite;
    }

	//Use to reset quest values when it needs to be replaced
	public void Activate()
	{
		if (PlayerPrefs.HasKey (sId + "_validated")) {
			PlayerPrefs.DeleteKey (sId + "_validated");
		}
		if (PlayerPrefs.HasKey (sId + "_rewarded")) {
			PlayerPrefs.DeleteKey (sId + "_rewarded");
		}

	    foreach(var k in keysToUse)
	    {
	        // These resets go to QuestManager without its ShouldLogData filter, so they apply even
	        // before this quest's keys are registered in keyUsed.
	        QuestManager.instance.ReinitPersistantCounter(k);
            QuestManager.instance.DeleteData(k);
        }
		OnQuestActivate ();
	}
	public virtual void OnQuestActivate()
	{
        
    }

    public bool ShouldBeReplaced()
    {
        if (PlayerPrefs.HasKey(sId + "_validated"))
        {
            // The stored short date must differ from today's, so a quest stays in place for the
            // rest of the day it was validated.
            if (PlayerPrefs.GetString(sId + "_validated") != System.DateTime.Now.ToShortDateString())
            {
                if (PlayerPrefs.HasKey(sId + "_rewarded"))
				    return true;
            }
        }
        return false;
    }

    public void Validate()
    {
        if (!isAlreadyValidated())
        {
            string now = System.DateTime.Now.ToShortDateString();
            PlayerPrefs.SetString(sId + "_validated", now);
            OnQuestValidate();
        }
    }

    public bool isAlreadyValidated()
    {
        if (PlayerPrefs.HasKey(sId + "_validated"))
        {
            return true;
        }
                
        return false;
    }

    public virtual void OnQuestValidate()
    {

    }

	public string UnlockReward()
	{
		if (!PlayerPrefs.HasKey (sId + "_rewarded")) {
			PlayerPrefs.SetInt (sId + "_rewarded", 1);
			return avatarReward;
		}

		return null;
	}

	public bool HasBeenRewarded()
	{
		return PlayerPrefs.HasKey (sId + "_rewarded");
	}

}
