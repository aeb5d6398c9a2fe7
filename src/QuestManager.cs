/*
 * Keeps the active quests, draws new ones into free places, and stores the data they are checked
 * against, exposed through the static instance. Active quests are remembered as prefab indexes in
 * PlayerPrefs under Saved_currentQuest_N and rebuilt on the first draw. Data comes in three kinds:
 * in-memory values, temporary sums later folded into counters, and PlayerPrefs counters. Each
 * store or increment is filtered by ShouldLogData, and most are followed by
 * CheckCurrentQuestResolved, which validates quests and shows a popup. Drawing waits until quests
 * are enabled, and keyUsed is rebuilt only at the end of UpdateQuestsDatas.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake with no check, so a later QuestManager replaces it.
    /// </summary>
    public static QuestManager instance = null;

    private List<Quest> currentQuests = new List<Quest>();
    private List<QuestSlot> questSlots = new List<QuestSlot>();

    public List<GameObject> UISlots;
    public List<GameObject> questPrefabs;

    public GameObject slotPrefab;

    public GameObject missionContainer;
    public GameObject popupPrefab;
    public GameObject popupRecapPrefab;

    /// <summary>
    /// Overwritten in Start with the number of prefabs.
    /// </summary>
    public int MAX_QUEST_COUNT = 3;

    private bool initialised;
	private GameObject currentQuestPopup;

    [HideInInspector]
    public static bool qenabled;

    /// <summary>
    /// Number of quests added by the latest DrawQuest, shown on the missionNew badge.
    /// </summary>
    private int newMissions;

	// DATA STORE

	private Dictionary<string,object> dataStore = new Dictionary<string, object>();
	/// <summary>
	/// Keyed without the Quest_ prefix, unlike the other two stores.
	/// </summary>
	private Dictionary<string,int> tempIncrementableDataStore = new Dictionary<string, int>();
    /// <summary>
    /// Union of keysToUse across current quests; duplicates are kept.
    /// </summary>
    private List<string> keyUsed = new List<string>();

    private void Awake()
	{
		instance = this;
	}
    // Use this for initialization
    void Start () {
        if (!qenabled)
            return;
        MAX_QUEST_COUNT = questPrefabs.Count;
        Initialisation();
	}

    void EnableQuestAtGame()
    {
    }

	public GameObject GetQuestFromAvatarId(string id)
	{
		foreach (var q in currentQuests) {
			if (q.avatarReward.Equals(id)) {
				return q.gameObject;
			}
		}

		return null;
	}

	public void ValidateQuestFromAvatarList(List<string> list)
	{
		foreach (var q in currentQuests) {
			if (list.Contains (q.avatarReward)) {
				q.Validate ();
			}
		}

		// AvatarBuy is set to the full inventory count, not incremented, and it only sticks if a
		// current quest uses that key.
		SetPersistantCounter ("AvatarBuy", GameManager.instance.inventaire.Count);
	}

    public void Initialisation()
    {
		// Runs only once; ToggleEnable may call it again, but this flag stops a second pass.
		if (initialised)
			return;
		initialised = true;

        for (int i = 0; i < UISlots.Count; i++)
        {
            questSlots.Add(UISlots[i].GetComponent<QuestSlot>());
            // Each slot learns its position, which matches an index into currentQuests.
            questSlots[i].index = i;
        }
        UpdateQuestsDatas();

		//On valide les quetes deja completées par l'avatar
        ValidateQuestFromAvatarList(GameManager.instance.inventaire);
    }

    public void ToggleEnable(bool enable)
    {
        qenabled = enable;
        if (!qenabled)
            return;
        Initialisation();
    }

    private void UpdateKeyUsed()
    {
        keyUsed.Clear();
        foreach (var q in currentQuests)
        {
            foreach (var s in q.keysToUse)
            {
                keyUsed.Add(s);
            }
        }
    }

    private bool ShouldLogData(string key)
    {
        // During a challenge only challenges_unlocked is logged; otherwise only keys of current
        // quests are.
        if (GameManager.instance.isOnChallenge && key != "challenges_unlocked")
        {
            return false;
        }
        return keyUsed.Contains(key);
    }

    public void UpdateQuestsDatas()
    {
        if (!qenabled)
            return;
		
		// Quests are drawn first, then the slots refresh, and keyUsed is rebuilt last so that
		// ShouldLogData sees the new quests' keys.
		DrawQuest ();
		UpdateQuestSlots ();

        if(newMissions>0)
        {
            UIManager.instance.missionNew.SetActive(true);
            UIManager.instance.missionNew.GetComponent<Animator>().ResetTrigger("Hide");
            UIManager.instance.missionNew.GetComponent<Animator>().SetTrigger("Show");
            UIManager.instance.missionNew.GetComponentInChildren<Text>().text = newMissions.ToString();
        }
        else
        {
            UIManager.instance.missionNew.SetActive(false);

        }

        UpdateKeyUsed();
    }

    //Dessine Les quetes si il y a de la place
    private void DrawQuest()
    {
        List<int> savedQuestIndexes = new List<int>();

        for (int i = 0; i < questPrefabs.Count; i++)
        {
            // -1 marks an empty place.
            savedQuestIndexes.Add(PlayerPrefs.GetInt("Saved_currentQuest_" + i, -1));
        }

        //On récupère les quetes en cours si il y en a
        if (currentQuests.Count == 0)
        {
            // Saved quests are rebuilt without Activate, so their flags and counters survive.
            for (int i= 0; i<savedQuestIndexes.Count; i++)
            {
                if (savedQuestIndexes[i] != -1)
                {
                    GameObject newQuest = GameObject.Instantiate(questPrefabs[savedQuestIndexes[i]]);
                    newQuest.transform.SetParent(transform);

                    Quest script = newQuest.GetComponent<Quest>();
                    currentQuests.Add(script);
                }
            }
        }

        //On verifie si il ne faut pas en remplacer
        List<int> deletedIdIndexes = new List<int>();
        Quest[] ar = currentQuests.ToArray();
        for (int i = 0; i<ar.Length; i++)
        {
            Quest q = ar[i];

            // Replacement needs the quest to have been validated on an earlier day and rewarded.
            if (q.ShouldBeReplaced() )
            {
                    if (!q.isAlreadyValidated())
                    {
                        continue;
                    }

                    currentQuests.Remove(q);
                    // The removed prefab's index is held back so the same quest is not drawn again
                    // in this pass.
                    deletedIdIndexes.Add(savedQuestIndexes[i]);
                    savedQuestIndexes[i] = -1;
                    
                    Destroy(q.gameObject);
                    continue;
            }
        }

        // Example with 4 prefabs and saved [2,0,-1,-1]: if the quest from prefab 2 is replaced,
        // this leaves [0] with 2 held back, so the draw below picks from 1 and 3.
        savedQuestIndexes.RemoveAll(i => i == -1);

        //on recupere les ids des quetes qui ne sont ni en cours ni a remplacer
        List<int> allDisponibleIds = new List<int>();
        for (int i = 0; i < questPrefabs.Count; i++)
        {
            if (savedQuestIndexes.Contains(i) || deletedIdIndexes.Contains(i))
                continue;
            allDisponibleIds.Add(i);
        }

        //Si il y a de la place on rajoute
        newMissions = 0;
        int failsafe = 0;
        // Fills up to one quest per prefab; failsafe caps the loop at 100 draws.
        while (currentQuests.Count < questPrefabs.Count && allDisponibleIds.Count > 0 && failsafe < 100)
        {
            int index = allDisponibleIds[Random.Range(0,allDisponibleIds.Count)];
            GameObject newQuest = GameObject.Instantiate(questPrefabs[index]);
            newQuest.transform.SetParent(transform);

            Quest script = newQuest.GetComponent<Quest>();
            // New quests are activated, which wipes any flags and data left under their sId and
            // keys.
            script.Activate();
            currentQuests.Add(script);
            savedQuestIndexes.Add(index);
            allDisponibleIds.Remove(index);

            failsafe++;
            newMissions++;
        }

        while (savedQuestIndexes.Count < questPrefabs.Count)
        {
            // Pads with -1 so every saved place up to the prefab count is written, which
            // overwrites entries from the earlier layout.
            savedQuestIndexes.Add(-1);
        }

        for (int i = 0; i < savedQuestIndexes.Count; i++)
        {
            PlayerPrefs.SetInt("Saved_currentQuest_" + i, savedQuestIndexes[i]);
        }

        PlayerPrefs.Save();
        
    }



    public void UpdateQuestSlots()
    {
        //On met à jour la progression
        foreach (var q in questSlots) {
            q.PopulateDatas ();
        }
    }



    public Quest GetQuest(int id)
    {
        // Out-of-range ids give null, which QuestRecapPopup treats as an empty slot.
        if (id < 0 || id >= currentQuests.Count)
            return null;
        return currentQuests[id];
    }

    public void CheckCurrentQuestResolved()
    {
        int i = 0;
        foreach (var q in currentQuests)
        {
            if (GameManager.instance.isOnChallenge && !q.keysToUse.Contains("challenges_unlocked"))
            {
                // A skipped quest still takes its index, so the popup shows the right one.
                i++;
                continue;
            }

            // Each quest is announced once: after Validate, isAlreadyValidated keeps it from
            // triggering again.
            if (q.IsValid() && !q.isAlreadyValidated())
            {
                DisplayQuestValide(i);
                q.Validate();
            }
            i++;
        }
        
        UpdateQuestSlots();
    }

	public void DisplayQuestRecap()
	{
        // The recap appears only while at least one quest is still open.
        bool shouldShow = false;
        foreach (var q in currentQuests)
        {
            if (!q.isAlreadyValidated())
            {
                shouldShow = true;
                break;
            }
        }

        if (!shouldShow)
            return;

        // Only one popup exists at a time; a new recap or validation popup destroys the previous
        // one.
        if (currentQuestPopup != null)
		    Destroy(currentQuestPopup);
		
		currentQuestPopup = GameObject.Instantiate(popupRecapPrefab);
		
		currentQuestPopup.transform.SetParent(UIManager.instance.Canvas.transform);
		currentQuestPopup.transform.localScale = new Vector3(1, 1, 1);
		currentQuestPopup.GetComponent<QuestRecapPopup>().ShowPopup();

		
		
	}

	public void ForceHideQuestRecap()
	{
		if (currentQuestPopup != null)
			Destroy(currentQuestPopup);
	}
	
	public void DisplayQuestValide(int questId)
	{
	    if (currentQuestPopup != null)
		Destroy(currentQuestPopup);
		
		currentQuestPopup = GameObject.Instantiate(popupPrefab);
		
		currentQuestPopup.transform.SetParent(UIManager.instance.Canvas.transform);
		currentQuestPopup.transform.localScale = new Vector3(1, 1, 1);
		currentQuestPopup.GetComponent<QuestValidPopup>().ShowPopup(questId);

	}

	#region DATA_STORE

	public void AddData(string key, object value)
	{
		if (!ShouldLogData(key))
			return;

		// Overwrites any previous value stored under the key.
		dataStore["Quest_"+key] = value;
		CheckCurrentQuestResolved ();
	}

	public void IncrementData(string key, int value)
	{
		if (!ShouldLogData(key))
			return;

		if (!dataStore.ContainsKey ("Quest_" + key)) {
			// Starts from value when the key is absent, so IncrementData(k, 2) called twice stores
			// 4.
			dataStore ["Quest_" + key] = value;
		} else {
			dataStore ["Quest_" + key] = (int)dataStore ["Quest_" + key] + value;
		}

		CheckCurrentQuestResolved ();
	}
		
	public object GetData(string key)
	{
		// Missing keys give a boxed 0, which the quests cast to int.
		if (!dataStore.ContainsKey ("Quest_" + key))
			return 0;
		return dataStore ["Quest_" + key];
	}

    public void DeleteData(string key)
    {
        if(dataStore.ContainsKey("Quest_" + key))
        {
            dataStore.Remove("Quest_" + key);
        }
    }

	#endregion

	#region INCREMENTABLE_DATATYPE
	/* Incrementable Data type is here to store temporary data that will be access later
	 * or incremented several time before being sent for quest computation
	 */

	public void IncrementTemporaryData(string key, int value)
	{
		if (!ShouldLogData(key))
			return;

		if (tempIncrementableDataStore.ContainsKey(key)) {
			// No quest check happens here; the sum waits until SaveTemporaryData.
			tempIncrementableDataStore [key] += value;
		} else {
			tempIncrementableDataStore.Add (key, value);
		}
	}

	//Append the temporary data to the data store, and remove it from temp
	public void SaveTemporaryData(string key)
	{
		if (!ShouldLogData(key))
			return;

		if (tempIncrementableDataStore.ContainsKey(key)) {
			// Folds the sum into the persistent counter: temporary increments of 3 and 4 add 7 to
			// Quest_key.
			IncrementPersistantCounter (key, tempIncrementableDataStore [key]);

			tempIncrementableDataStore.Remove (key);

			CheckCurrentQuestResolved ();
		}
	}

	#endregion

	#region PERSISTANT_MANAGEMENT

	public void IncrementPersistantCounter(string key, int value)
	{
		if (!ShouldLogData(key))
			return;

		int currentValue = 0;
		// An absent counter counts as 0.
		if (PlayerPrefs.HasKey("Quest_"+key)) {
			currentValue = PlayerPrefs.GetInt ("Quest_"+key);
		} 
		
		PlayerPrefs.SetInt ("Quest_"+key, currentValue + value);
        CheckCurrentQuestResolved ();
	}

	public void SetPersistantCounter(string key, int value)
	{
		if (!ShouldLogData(key))
			return;

		PlayerPrefs.SetInt ("Quest_"+key, value);

		CheckCurrentQuestResolved ();
	}

	public int GetPersistantCounter(string key)
	{
		int currentValue = 0;
		if (PlayerPrefs.HasKey ("Quest_"+key)) {
			currentValue = PlayerPrefs.GetInt ("Quest_"+key);
		}

		return currentValue;
	}

	public void ReinitPersistantCounter(string key)
	{
		// Bypasses ShouldLogData so that Activate can reset keys before keyUsed includes them.
		PlayerPrefs.SetInt("Quest_" + key, 0);
	}

	#endregion

	//Quest recap

	public bool HasQuestsToReward()
	{
		foreach (var q in currentQuests) {
			// True as soon as one validated quest still lacks its reward.
			if (q.isAlreadyValidated () && !q.HasBeenRewarded ()) {
				return true;
			}
		}
		return false;
	}

	public void UnlockRewards()
	{
		int count = 0;
		List<string> avatars = new List<string> ();
		for (int i=0; i<currentQuests.Count; i++) {
			Quest q = currentQuests [i];
			if (q.isAlreadyValidated () && !q.HasBeenRewarded ()) {
				// UnlockReward marks the reward in PlayerPrefs, so a later call adds nothing for
				// this quest.
				avatars.Add (currentQuests [i].UnlockReward ());
				count++;
			}
		}

		GameManager.instance.AddQuestRewards (avatars);
	}

    //Debug
    public void TEST_RedrawQuests()
    {
        // Forgets the saved indexes and destroys the current quests, so UpdateQuestsDatas draws
        // and activates a fresh set.
        for (int i = 0; i < questPrefabs.Count; i++)
        {
            PlayerPrefs.SetInt("Saved_currentQuest_" + i, -1);
        }
            
        PlayerPrefs.Save();

        for (int i = 0; i < currentQuests.Count; i++)
        {
            Destroy(currentQuests[i].gameObject);
        }
         currentQuests.Clear();

       UpdateQuestsDatas();
    }
}
