/*
 * Runs the round loop of a territory-capture game as a scene singleton. At start it sets up the
 * grid, the language, the remote ad pacing values and saved progress, then keeps the bot
 * population topped up and redraws a five-row leaderboard on timers. A round starts in SpawnPlayer
 * and ends through GameEnd, or through GameComplete when the player covers every free cell. After
 * a delay it passes through an interstitial ad into GameEndProcess, which records best scores,
 * quest data and analytics before saving. Progress lives in PlayerPrefs plus a JSON inventory
 * file, written by SaveProgress and read once by LoadProgress during Start.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Comparison = System.Comparison<Player>;
using Lean.Localization;
using UnityEngine.Purchasing;
using System.IO;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can read it from their Start; a second GameManager in the
    /// scene would replace the reference.
    /// </summary>
    public static GameManager instance;
    
    /// <summary>
    /// Shown in the nickname field at start and copied from that field at each SpawnPlayer; it also
    /// reaches quest data and the rater check.
    /// </summary>
    public string savedNickname = string.Empty;

    /// <summary>
    /// Best score for normal mode; GetBestScoreToUse picks between this and the two below by
    /// current mode, and GameEndProcess writes only the one for the active mode.
    /// </summary>
    public int bestScore;
    public int bestScore_hard;
    public int bestScore_insane;
    /// <summary>
    /// Highest kill count across rounds, raised in GameEndProcess and shown on the menu next to
    /// lastKill.
    /// </summary>
    private int bestKill = 0;

    /// <summary>
    /// Result of the last finished round, set in GameEndProcess and passed to the menu by ShowMenu.
    /// </summary>
    private int lastScore;
    private int lastKill;
    

    public int coins=0;


    public bool extralife = false;

    private bool hasSeenTuto = false;


    /// <summary>
    /// Every live Player, main player included, as registered through AddPlayer and dropped by
    /// RemovePlayer; UpdatePlayerScore and UpdateScore re-sort it in place, so its order only means
    /// something right after a sort.
    /// </summary>
    private List<Player> players = new List<Player>();
    private int currentEmote = 0;

    /// <summary>
    /// Time.time at SpawnPlayer and at GameEndProcess; their difference is the round length sent to
    /// analytics.
    /// </summary>
    private float chronoStart = 0;
    private float chronoEnd = 0;

    /// <summary>
    /// Upper bound on the players list, main player counted: SpawnBots stops once the list has this
    /// many entries, and Start sizes the grid with it.
    /// </summary>
    public int nbBot = 20;

    public GameObject trailPrefab;
    public GameObject botPrefab;

    private int currentControl;



    public GameObject Score;
    public bool newGame = true;

    /// <summary>
    /// Leaderboard rows indexed by rank 0 to 4; UpdateScore and UpdatePlayerScore index it
    /// directly, so it needs at least five entries.
    /// </summary>
    public List<GameObject> playersScoreSlot = new List<GameObject>();
    /// <summary>
    /// The main player's own row, which UpdatePlayerScore tweens onto the row matching their rank
    /// or back to its starting height.
    /// </summary>
    public GameObject scoreSlotPlayer;
    public GameObject highScore;
    public GameObject scoreOverHighScore;

    public GameObject highScoreContainer;
    public GameObject scoresContainer;


    /// <summary>
    /// Runs before any Start, so instance is ready when other objects look it up in their Start
    /// methods.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Count of finished rounds, persisted; it feeds analytics and the rater threshold of more than
    /// 30.
    /// </summary>
    public int nbParties = 0;

    public float nextLifeTime;

    /// <summary>
    /// Earliest Time.time for the next interstitial, set to now plus InterstitialMinTime by
    /// resetNextInterstitialTime; a value of 30 at time 12 gives 42.
    /// </summary>
    public float nextInterstitialTime;
    /// <summary>
    /// Defaults for the ad pacing values; Start registers each with remote settings, whose
    /// callbacks overwrite them.
    /// </summary>
    [HideInInspector]
    public float InterstitialMinTime = 30;
    [HideInInspector]
    public int InterstitialMinNbGame = 3;
    [HideInInspector]
    public float RewardedVideoMinGameTime;
    /// <summary>
    /// Selects what declining the rewarded video does in CancelRewardedVideoPopup: 2 ends the
    /// round, any other value respawns the player.
    /// </summary>
    public int rewardedVideoMode = 2;

    public int abTestGroupe; 

    /// <summary>
    /// Starting world position of scoreSlotPlayer, captured in Start and used as the tween target
    /// when the player ranks below fifth.
    /// </summary>
    private Vector3 playerScorePosition;

    public Text killCounterText;
    public GameObject killCounterObject;
    public Text DiamondCounterText;
    public GameObject DiamondCounterObject;
    /// <summary>
    /// Handle to the pending TempWaitDisplayScore run, kept so StopCoroutineGameOver can cancel the
    /// delayed interstitial.
    /// </summary>
    private IEnumerator gameOverCoroutine;

    /// <summary>
    /// Flags for experiment variants; Start forces challenge and avatarQuests on, and adsFrequency
    /// picks which remote keys Start registers.
    /// </summary>
    [System.Serializable]
    public class ABTestParameters
    {
        public bool avatarQuests = false;

        public bool challenge = false;

        public bool adsFrequency = false;

       
    }
    [SerializeField] public ABTestParameters ABTests = new ABTestParameters();

    public bool noAds = false;
    #region Avatar Store
    public string avatarIdText = string.Empty;

    /// <summary>
    /// Owned avatar ids, written to and read from the JSON file by SaveProgress and LoadProgress.
    /// </summary>
    public List<string> inventaire = new List<string>();

    public List<string> defaultInventaire = new List<string>() { "id_RANDCOLOR" };

    /// <summary>
    /// How many bots may wear an avatar at once; SpawnBots assigns one only while
    /// nbBotsWithSkinCounter is below it.
    /// </summary>
    public int nbBotsWithSkinTarget = 1;

    /// <summary>
    /// SpawnBots increments this for each bot given an avatar and RemovePlayer decrements it, against
    /// nbBotsWithSkinTarget.
    /// </summary>
    public int nbBotsWithSkinCounter = 0;

    /// <summary>
    /// Avatars granted for free by the unlock block in Start, in the order they are handed out.
    /// </summary>
    private List<string> avatarToUnlock = new List<string>() {
        "id_CAR",
        "id_DUCK",
        "id_CUPCAKE",
        "id_PASTEQUE",
        "id_MAKI"
    };
    #endregion

    public int nbPartiesBeforeInterstitial = 0;


    public bool superBonus;

    // Diamonds !
    public int diamonds = 0;
    /// <summary>
    /// Gates the diamond counter in SpawnPlayer; DisableDiamonds clears it together with the stored
    /// diamonds flag.
    /// </summary>
    public bool enableDiamonds = false;
    public Sprite scoreSlotOriginalSprite;
    public Sprite highScoreOriginalSprite;
    public GameObject popupGameFinished;
    /// <summary>
    /// Victory popup made by GameComplete and destroyed by ForceEndGame.
    /// </summary>
    private GameObject popupVictoryInstance;

    public GameObject avatarPopUp;
    public AvatarPopUp avatarPopUpScript;

    public ChallengeBar challengeBar;

    /// <summary>
    /// When true, UpdateScore turns every crown off.
    /// </summary>
    public bool hideCrown = false;

    /// <summary>
    /// Flags for modes that change play: isOnChallenge routes GameEnd to the challenge flow, and
    /// stopRespawn makes SpawnBots do nothing.
    /// </summary>
    [HideInInspector] public bool isOnChallenge;
    [HideInInspector] public bool stopRespawn;
    [HideInInspector] public bool noZone = false;

    [HideInInspector] public bool noTrail = false;
    [HideInInspector] public float speedMultiplier = 1f;
    [HideInInspector] public bool invertedControl;

    /// <summary>
    /// Time.time at StartGame, taken just before SpawnPlayer sets chronoStart.
    /// </summary>
    public float gameStartTime;
    /// <summary>
    /// Order matters here: the grid must exist before bots spawn, and saved progress must load
    /// before the tutorial check and the avatar unlocks read hasSeenTuto and inventaire. The
    /// tutorial path returns early, so in that case the menu, the timed spawn and score routines
    /// and the mode change are never reached in this scene.
    /// </summary>
    void Start()
    {
        //For AB test
        ABTests.challenge = true;
        ABTests.avatarQuests = true;

        // Quests are switched on for every session, before the ad settings are registered.
        QuestManager.instance.ToggleEnable(true);



        //reset Diamonds
        
        PlayerPrefs.SetInt("diamonds", 0);
        
        // Picks between two sets of remote keys, the _ABTest set for the ads-frequency variant;
        // each Register gets the current field value and a callback that writes back into that
        // field.
        if(ABTests.adsFrequency)
        {
            RemoteSettingsManager.instance.Register("InterstitialMinNbGame_ABTest", InterstitialMinNbGame, OnInterstitialMinNbGameUpdated);
            RemoteSettingsManager.instance.Register("InterstitialMinTime_ABTest", InterstitialMinTime, OnInterstitialMinTimeUpdated);
            RemoteSettingsManager.instance.Register("RewardedVideoMinGameTime_ABTest", RewardedVideoMinGameTime, OnRewardedVideoMinGameTimeUpdated);
        }
        else
        {
            RemoteSettingsManager.instance.Register("InterstitialMinNbGame", InterstitialMinNbGame, OnInterstitialMinNbGameUpdated);
            RemoteSettingsManager.instance.Register("InterstitialMinTime", InterstitialMinTime, OnInterstitialMinTimeUpdated);
            RemoteSettingsManager.instance.Register("RewardedVideoMinGameTime", RewardedVideoMinGameTime, OnRewardedVideoMinGameTimeUpdated);
        }



        rewardedVideoMode = 2;

        var todayDate = DateTime.UtcNow;

        // Application.systemLanguage names such as ChineseSimplified and ChineseTraditional both
        // collapse to Chinese here, so one Chinese table serves both.
        string device_lang = Application.systemLanguage.ToString();
        if (device_lang.Contains("Chinese"))
        {
            device_lang = "Chinese";
        }
        // Eight languages besides English are matched; any other system language, including
        // Unknown, falls back to English.
        if (device_lang == "French")
        {
            LeanLocalization.CurrentLanguage = "French";
        }
        else if (device_lang == "Spanish")
        {
            LeanLocalization.CurrentLanguage = "Spanish";
        }
        else if (device_lang == "Italian")
        {
            LeanLocalization.CurrentLanguage = "Italian";
        }
        else if (device_lang == "Portuguese")
        {
            LeanLocalization.CurrentLanguage = "Portuguese";
        }
        else if (device_lang == "Russian")
        {
            LeanLocalization.CurrentLanguage = "Russian";
        }
        else if (device_lang == "German")
        {
            LeanLocalization.CurrentLanguage = "German";
        }
        else if (device_lang == "Chinese")
        {
            LeanLocalization.CurrentLanguage = "Chinese";
        }
        else if (device_lang == "Japanese")
        {
            LeanLocalization.CurrentLanguage = "Japanese";
        }
        else {
            LeanLocalization.CurrentLanguage = "English";
        }

        // Builds the grid for nbBot players before SpawnBots fills it.
        CellManager.instance.CreateGrid(nbBot);

        SpawnBots(nbBot);

        Application.targetFrameRate = 60;
        SimplePool.Preload(trailPrefab, 100);

        if (savedNickname != string.Empty)
        {
            GameObject.Find("NicknameText").GetComponent<Text>().text = savedNickname;
        }

        LoadProgress();
        
        if (PlayerPrefs.GetInt("diamonds", 1) == 0)
        {
            DisableDiamonds();
        }

        // A tutorial finished in its own scene sets the static flag, which is copied into
        // hasSeenTuto and saved so the next launch skips the tutorial. Otherwise a first-time
        // player has diamonds turned off, is sent to the tutorial scene, and Start stops here.
        if (TutoManager.hasBeenSeen == true)
        {
            hasSeenTuto = true;
            SaveProgress();
        }
        else if (hasSeenTuto == false) {
            DisableDiamonds();
            ShowTuto();
            return;
        }

        // Tops the inventory up to five avatars, not counting the three Pegasus ids. Owning
        // id_RANDCOLOR and id_CAR gives 2: id_CAR is struck from the unlock list, and the first
        // three left (id_DUCK, id_CUPCAKE, id_PASTEQUE) are added.
        if(!ABTests.avatarQuests)
        {
            int nbPegasus = 0;
            if (inventaire.Contains("id_PEGASUS_25")) { nbPegasus++; }
            if (inventaire.Contains("id_PEGASUS_50")) { nbPegasus++; }
            if (inventaire.Contains("id_PEGASUS_100")) { nbPegasus++; }

            int nbSortOfPegasus = inventaire.Count - nbPegasus;

            if (nbSortOfPegasus < 5)
            {
                List<string> toRemove = new List<string>();
                foreach (string s in avatarToUnlock)
                {
                    if (inventaire.Contains(s))
                        toRemove.Add(s);
                }
                foreach (string s in toRemove)
                {
                    avatarToUnlock.Remove(s);
                }
                // The avatarToUnlock.Count > i test keeps the index in range when fewer avatars
                // remain than needed; each addition is saved at once.
                for (int i = 0; i < 5 - nbSortOfPegasus; i++)
                {
                    if (avatarToUnlock.Count > i)
                    {
                        inventaire.Add(avatarToUnlock[i]);
                        SaveProgress();
                    }
                }
            }
        }

        ShowMenu();

        StartCoroutine(SpawnBotsRoutine());
        StartCoroutine(UpdateScoreRoutine());

        // Captured after ShowMenu as the slot's resting height for UpdatePlayerScore.
        playerScorePosition = scoreSlotPlayer.transform.position;
        resetNextInterstitialTime();
        ModeManager.instance.ChangeMode(ModeManager.GetMode(), false);


        // Reads the device advertising id through the Android Java bridge and logs it; these are
        // Android-only classes.
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass AdvertisingIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
        AndroidJavaObject AdInfo = AdvertisingIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
        string Soomlaid = AdInfo.Call<string>("getId").ToString();
        Debug.Log("Soomla : " + Soomlaid);

        // Recomputed from the current time, so the first interstitial waits InterstitialMinTime
        // from the end of Start.
        resetNextInterstitialTime();
    }

    /// <summary>
    /// Grants quest reward avatars: each id not already owned is added, counted once toward the
    /// AvatarBuy counter with quest progress rechecked, and listed for the popup. Owned ids and
    /// repeats in the list are skipped, and nothing here saves the inventory.
    /// </summary>
    public void AddQuestRewards (List<string> ids) {

        List<string> popUpStrings = new List<string>();
        foreach (string s in ids)
        {
            if (!inventaire.Contains(s))
            {
                inventaire.Add(s);
                QuestManager.instance.IncrementPersistantCounter("AvatarBuy", 1);
                QuestManager.instance.CheckCurrentQuestResolved();
                QuestManager.instance.UpdateQuestsDatas();
                popUpStrings.Add(s);
            }
        }
        if (popUpStrings.Count > 0)
        {
            avatarPopUp.SetActive(true);
            avatarPopUpScript.LaunchPopWithId(popUpStrings);
        }
    }

    /// <summary>
    /// Remote settings callback: replaces the matching pacing field and logs the new value, as do
    /// the two below.
    /// </summary>
    private void OnInterstitialMinNbGameUpdated(int val)
    {
        InterstitialMinNbGame = val;
        Debug.Log("Remote FS nbG = " + val);
    }

    private void OnInterstitialMinTimeUpdated(float val)
    {
        InterstitialMinTime = val;
        Debug.Log("Remote FS minTime = " + val);
    }

    private void OnRewardedVideoMinGameTimeUpdated(float val)
    {
        RewardedVideoMinGameTime = val;
        Debug.Log("Remote RV minGTime = " + val);
    }

    /// <summary>
    /// Clears the diamond flag and stores 0 under diamonds so the choice persists.
    /// </summary>
    private void DisableDiamonds() {
        enableDiamonds = false;


        PlayerPrefs.SetInt("diamonds", 0);
        PlayerPrefs.Save();

    }

    /// <summary>
    /// Ranks by owned cell count, not score: the list is sorted by ownedCells descending and walked
    /// until the main player, so rankScoreSlotPlayer ends as the 1-based rank. maxScore is the
    /// highest score among players at or above that rank. Without a main player nothing happens.
    /// </summary>
    public void UpdatePlayerScore()
    {
        if (CellManager.instance.mainPlayer != null)
        {
            Player p = CellManager.instance.mainPlayer.GetComponent<Player>();

            int rankScoreSlotPlayer = 0;
            int maxScore = 0;
            players.Sort((a, b) => (b.ownedCells.Count.CompareTo(a.ownedCells.Count)));
            foreach (Player po in players)
            {
                rankScoreSlotPlayer++;
                maxScore = Mathf.Max(maxScore, po.score);
                if (po.playerId == p.playerId)
                {
                    break;
                }
            }
            // Plain players are tinted with their color; avatar wearers get a white bar and the
            // avatar's nickname color instead.
            if (p.avatar == string.Empty)
            {
                scoreSlotPlayer.GetComponent<ScoreSlot>().SetColor(p.color);
            }
            else
            {
                scoreSlotPlayer.GetComponent<ScoreSlot>().SetColor(Color.white);
                scoreSlotPlayer.GetComponent<ScoreSlot>().SetNicknameColor(AvatarController.instance.GetColor(p.avatar));
            }
            scoreSlotPlayer.GetComponent<ScoreSlot>().SetPosition(rankScoreSlotPlayer - 1);
            scoreSlotPlayer.GetComponent<ScoreSlot>().SetPoints(p.score, p.name);
            // Width is owned cells over maxScore; a maxScore of 0 leaves the bar at width 0.
            float propCells = p.ownedCells.Count;
            float prop = 0;
            if (maxScore > 0)
            {
                prop = propCells / maxScore;
            }
            scoreSlotPlayer.GetComponent<ScoreSlot>().SetWidth(prop);
            // Turns on the first min(5, players.Count) rows, undoing the previous call's hide
            // before one row is hidden again below.
            for (int i = 0; i < 5; i++)
            {
                if (players.Count > i)
                {
                    playersScoreSlot[i].SetActive(true);
                }
            }
            // Inside the top five, the player's slot glides over 1 second onto that row, and the
            // row itself is hidden so the two do not overlap; from sixth down it glides back to
            // its starting height. Rank 3 targets playersScoreSlot[2].
            if (rankScoreSlotPlayer - 1 < 5)
            {
                if (rankScoreSlotPlayer - 1 >= 0)
                {
                    scoreSlotPlayer.transform.DOMoveY(playersScoreSlot[rankScoreSlotPlayer - 1].transform.position.y, 1);
                    playersScoreSlot[rankScoreSlotPlayer - 1].SetActive(false);
                }
            }
            else
            {
                scoreSlotPlayer.transform.DOMoveY(playerScorePosition.y, 1);
            }
            float playerScore = p.score;


            // The high score bar compares the live score to the stored best for the current mode;
            // once owned cells reach that best, the best shown becomes the live score, so the bar
            // reads as a new record.
            int _bestScore = GetBestScoreToUse();
            int _currentScore = p.ownedCells.Count;
            float _scoreToHighScore = GetBestScoreToUse();

            scoreOverHighScore.SetActive(true);
            highScore.SetActive(true);

            if (_currentScore >= GetBestScoreToUse())
            {
                _bestScore = p.score;
            }
            if (p.avatar == string.Empty)
            {
                scoreOverHighScore.GetComponent<ScoreSlot>().SetColor(p.color);
            }
            else
            {
                scoreOverHighScore.GetComponent<ScoreSlot>().SetColor(Color.white);
                scoreOverHighScore.GetComponent<ScoreSlot>().SetNicknameColor(AvatarController.instance.GetColor(p.avatar));
            }

            highScore.GetComponent<ScoreSlot>().SetHighScorePoints(_bestScore);
            scoreOverHighScore.GetComponent<ScoreSlot>().SetHighScorePoints(p.score);
            // Bar width is the live score over the stored best for the mode.
            scoreOverHighScore.GetComponent<ScoreSlot>().setHighscoreWidth(playerScore / _scoreToHighScore);
            // At 100 percent of free cells the round is won; GameComplete ignores repeat calls
            // within the round.
            if (ScoreIntToPercent(p.score) >= 100)
            {
                GameComplete(p.score, p.kill);
            }
        }
    }

    /// <summary>
    /// Score as a percent of free cells (grid minus inner walls), floored to two decimals. 33 on a
    /// 10 by 10 grid with 1 inner wall is 33/99 = 0.3333…; times 10000 that floors to 3333, giving
    /// 33.33.
    /// </summary>
    public static float ScoreIntToPercent(int score)
    {
        float percent;
        percent = ((float)score) / (CellManager.instance.hCells * CellManager.instance.vCells - CellManager.instance.nbInnerWalls);
        percent = Mathf.Floor(percent * 10000) / 100;
        return percent;
    }

    public int GetControl()
    {
        return currentControl;
    }

    public List<Player> GetPlayers()
    {
        return players;
    }
    public void AddPlayer(Player p)
    {
        players.Add(p);
    }

    /// <summary>
    /// A bot with an avatar gives back its place in nbBotsWithSkinCounter, so SpawnBots may skin a
    /// new bot; the color is handed back to ColorManager.
    /// </summary>
    public void RemovePlayer(Player p, Color c)
    {
        if (p.avatar != string.Empty && !(p.isPlayer))
        {
            nbBotsWithSkinCounter--;
        }
        players.Remove(p);
        ColorManager.instance.ReleaseColor(c);

    }

    /// <summary>
    /// Linear search; returns null when no player has that id.
    /// </summary>
    public Player GetPlayerById(int id)
    {
        foreach (Player p in players)
        {
            if (p.playerId == id)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Round entry from the menu: logs the start, stamps gameStartTime and creates the main player,
    /// then shows the quest recap if quests are on.
    /// </summary>
    public void StartGame()
    {
        AnalyticsManager.LogGameStart();
        SoundManager.Instance.Play(PaperSoundsEnum.interface_startgame);
        gameStartTime = Time.time;
        SpawnPlayer();
        if (QuestManager.qenabled && QuestManager.instance != null)
        {
            QuestManager.instance.DisplayQuestRecap();
        }
    }
    /// <summary>
    /// Declining the extra life: in mode 2 the screen is hidden and a living main player goes
    /// through ProceedToDeath; any other mode spawns a fresh player.
    /// </summary>
    public void CancelRewardedVideoPopup()
    {
        if (rewardedVideoMode == 2)
        {
            UIManager.instance.HideExtraLifeScreen();
            // player death
            if (CellManager.instance.mainPlayer != null)
            {
                CellManager.instance.mainPlayer.GetComponent<Player>().ProceedToDeath(false, true);
            }

        }
        else {
            SpawnPlayer();
        }
        SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
    }

    /// <summary>
    /// Resets per-round state (superBonus, gameWillEnd, diamonds) before anything reads it, then
    /// swaps the menu for the in-game HUD and creates the main player from the bot prefab with
    /// isPlayer set.
    /// </summary>
    public void SpawnPlayer()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.player_start);
        
        

        MusicManager.instance.PlayStartGame();

       

        superBonus = false;

        gameWillEnd = false;
        diamonds = 0;

        instance.UpdateScore();
        UIManager.instance.HideExtraLifeScreen();

        UIManager.instance.RefreshHearthState();

        UIManager.instance.ShowScores();
        UIManager.instance.showControl(currentControl);
        // An empty nickname field becomes Guest_ plus a number from 100 to 9999, since the int
        // Range excludes its maximum.
        string nickname = GameObject.Find("NicknameText").GetComponent<Text>().text;
        if (nickname == string.Empty)
        {
            nickname = "Guest_" + UnityEngine.Random.Range(100, 10000);
        }
        savedNickname = nickname;

        UIManager.instance.HideMenu();

        killCounterObject.SetActive(true);
        killCounterText.text = "0";

        if (enableDiamonds)
        {
            DiamondCounterObject.SetActive(true);
            DiamondCounterText.text = "0";
        }
        else
        {
            DiamondCounterObject.SetActive(false);
        }
        // Created off-screen at z -2, where bots use -1, and registered as CellManager.mainPlayer
        // before other code looks for it.
        GameObject pj = Instantiate(botPrefab, new Vector3(1000, 1000, -2), Quaternion.identity);
        CellManager.instance.mainPlayer = pj;
        pj.GetComponent<Player>().isPlayer = true;
        pj.GetComponent<Player>().pseudo.GetComponent<MeshRenderer>().sortingOrder = 4300;
        pj.name = savedNickname;
        pj.GetComponent<Player>().name = savedNickname;


        if (avatarIdText != string.Empty)
        {
            pj.GetComponent<Player>().avatar = avatarIdText;
        }

        foreach (GameObject g in playersScoreSlot)
        {
            g.SetActive(true);
        }

        // Bots already wearing the player's chosen avatar are killed, so no two players share a
        // skin; the loop walks a snapshot, so it survives any removal Die makes from players.
        foreach (Player p in players.ToArray())
        {
            if (p.avatar != string.Empty && p.avatar == avatarIdText && !p.isPlayer)
            {
                p.Die(true, true);
            }

        }

       
        chronoStart = Time.time;
    }

    public ChallengeBar GetChallengeBar() {
        return challengeBar;
    }

    /// <summary>
    /// Hands the respawn to the player's own ExtraLifeThenRespawn coroutine, started on this
    /// manager.
    /// </summary>
    public void RespawnPlayer()
    {
        GameObject mainPlayer = CellManager.instance.mainPlayer;
        if (mainPlayer != null)
        {
            StartCoroutine(mainPlayer.GetComponent<Player>().ExtraLifeThenRespawn());
        }
    }

    /// <summary>
    /// Ends the round early by putting the main player through ProceedToDeath; nothing happens
    /// without one.
    /// </summary>
    public void ReturnToHome()
    {
        GameObject mainPlayer = CellManager.instance.mainPlayer;
        if (mainPlayer != null)
        {
            mainPlayer.GetComponent<Player>().ProceedToDeath(true, true);
        }
    }

    /// <summary>
    /// Ranks by score for the five rows, after UpdatePlayerScore has placed the player's own slot
    /// by cell count. The Score test is Unity's object check, so a missing or destroyed Score
    /// object skips everything.
    /// </summary>
    public void UpdateScore()
    {
        if (Score)
        {
            UpdatePlayerScore();

            players.Sort((a, b) => (b.score.CompareTo(a.score)));

            int rank = 0;
            int maxScore = 0;

            foreach (Player p in players)
            {
                // The top player wears the crown only outside insane mode, with at least two
                // players and crowns not hidden; every other crown is turned off.
                if (rank == 0 && ModeManager.GetMode() != ModeManager.INSANE_MODE && players.Count > 1 && !hideCrown)
                {
                    p.crown.SetActive(true);
                }
                else
                {
                    p.crown.SetActive(false);
                }
                if (rank == 0)
                {
                    maxScore = p.score;
                }
                if (rank < 5)
                {
                    GameObject g = playersScoreSlot[rank];
                    // The main player's row stays hidden: UpdatePlayerScore shows the player's own
                    // slot over it.
                    g.SetActive(p.gameObject != CellManager.instance.mainPlayer);
                    if (p.avatar == string.Empty)
                    {
                        g.GetComponent<ScoreSlot>().SetColor(p.color);
                        g.GetComponent<ScoreSlot>().image.sprite = AvatarController.instance.GetBarreScore("id_RANDCOLOR");
                        g.GetComponent<ScoreSlot>().image.sprite = scoreSlotOriginalSprite;
                    }
                    else
                    {
                        g.GetComponent<ScoreSlot>().SetColor(Color.white);
                        g.GetComponent<ScoreSlot>().SetNicknameColor(AvatarController.instance.GetColor(p.avatar));
                        g.GetComponent<ScoreSlot>().image.sprite = AvatarController.instance.GetBarreScore(p.avatar);
                    }
                    g.GetComponent<ScoreSlot>().SetPosition(rank);
                    g.GetComponent<ScoreSlot>().SetPoints(p.score, p.name);
                    // Row width is owned cells over the leader's score, and 0 when the leader has
                    // no score.
                    float propCells = p.ownedCells.Count;
                    float prop = 0;
                    if (maxScore > 0)
                    {
                        prop = propCells / maxScore;
                    }
                    g.GetComponent<ScoreSlot>().SetWidth(prop);
                }
                rank++;
            }
            // Rows beyond the number of players are hidden; with three players, rows 3 and 4 go
            // dark.
            for (int i = rank; i < 5; i++)
            {
                GameObject g = playersScoreSlot[i];
                g.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Runs UpdateScore now and every 3 seconds after, by starting a fresh copy of itself before
    /// each run ends.
    /// </summary>
    private IEnumerator UpdateScoreRoutine()
    {
        UpdateScore();
        yield return new WaitForSeconds(3f);
        StartCoroutine(UpdateScoreRoutine());
    }

    /// <summary>
    /// Adds one bot every 5 seconds in the same chained way; SpawnBots applies the cap and mode
    /// checks.
    /// </summary>
    private IEnumerator SpawnBotsRoutine()
    {
        SpawnBots(1);
        yield return new WaitForSeconds(5f);
        StartCoroutine(SpawnBotsRoutine());
    }
    /// <summary>
    /// Returns early when respawn is off, once players reach nbBot, or in insane mode, so nb is
    /// only an upper bound. Bots spawn off-screen at z -1 under the BotContainer object.
    /// </summary>
    public void SpawnBots(int nb)
    {
        if (stopRespawn)
            return;
        for (int i = 0; i < nb; i++)
        {
            if (players.Count >= nbBot || ModeManager.GetMode() == ModeManager.INSANE_MODE)
                return;
            GameObject bot = Instantiate(botPrefab, new Vector3(1000, 1000, -1), Quaternion.identity);
            bot.GetComponent<Player>().isPlayer = false;


            // While fewer skinned bots than the target exist, a random avatar is tried; one
            // matching the main player's avatar or the plain color id leaves the bot without an
            // avatar.
            if (nbBotsWithSkinCounter < nbBotsWithSkinTarget)
            {
                string randomAvatar = AvatarController.instance.names[UnityEngine.Random.Range(0, AvatarController.instance.names.Count)];
                if (CellManager.instance.mainPlayer != null)
                {
                    Player mainPlayer = CellManager.instance.mainPlayer.GetComponent<Player>();
                    if (randomAvatar == mainPlayer.avatar)
                    {
                        randomAvatar = string.Empty;
                    }
                }
                if (randomAvatar == "id_RANDCOLOR")
                {
                    randomAvatar = string.Empty;
                }
                bot.GetComponent<Player>().avatar = randomAvatar;
                // Only a bot that wears an avatar counts, as RemovePlayer only gives those back.
                if (randomAvatar != string.Empty)
                {
                    nbBotsWithSkinCounter++;
                }
            }


            bot.GetComponent<Player>().pseudo.GetComponent<MeshRenderer>().sortingOrder = 4300;
            bot.transform.SetParent(GameObject.Find("BotContainer").transform);
        }

    }
    public void SetPlayerScoreVisibility(bool visible)
    {
        killCounterObject.SetActive(visible);
       highScoreContainer.SetActive(visible);
    }

    public void SetScoresVisibility(bool visible)
    {
        scoresContainer.SetActive(visible);
    }

    /// <summary>
    /// Waits the given seconds, then tries one bot through SpawnBots and its limits.
    /// </summary>
    public IEnumerator DelayedRespawn(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        SpawnBots(1);
    }

    /// <summary>
    /// Kills every bot and spawns nbBot - 1, leaving one place in the cap for the main player.
    /// </summary>
    public void RestartMap()
    {
        foreach (Player p in players.ToArray())
        {
            if (!p.isPlayer)
                p.Die(false, true);
        }

        SpawnBots(nbBot - 1);
    }

    /// <summary>
    /// nb is the running total shown on screen; the quest and challenge counters still grow by one
    /// per call.
    /// </summary>
    public void UpdateKill(int nb)
    {
        QuestManager.instance.IncrementPersistantCounter("kills", 1);
        ChallengeManager.instance.IncrementData("kills", 1);
        killCounterText.text = nb.ToString();
    }

    public void UpdateDiamonds(int nb)
    {
        diamonds = nb;
        DiamondCounterText.text = nb.ToString();
    }

    /// <summary>
    /// Normal best unless the mode is hard or insane.
    /// </summary>
    public int GetBestScoreToUse()
    {
        int _bestScore = bestScore;

        if (ModeManager.GetMode() == ModeManager.HARD_MODE)
        {
            _bestScore = bestScore_hard;
        }
        if (ModeManager.GetMode() == ModeManager.INSANE_MODE)
        {
            _bestScore = bestScore_insane;
        }
        return _bestScore;
    }

    /// <summary>
    /// Sends the nickname, the last round and the bests for the current mode to the menu.
    /// </summary>
    public void ShowMenu()
    {
        UIManager.instance.ShowMenu(savedNickname, lastScore, GetBestScoreToUse(), lastKill.ToString(), bestKill.ToString());
    }
    public void ShowControlMenu()
    {
        UIManager.instance.ShowControlMenu(currentControl);
        SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);
    }

    /// <summary>
    /// Stores the chosen emote index, saves and redraws the menu.
    /// </summary>
    public void ChangeSkin(int skinId)
    {
        currentEmote = skinId;
        SaveProgress();
        ShowMenu();
    }
    public void ChangeControl(int control)
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_selectskin);
        currentControl = control;
        SaveProgress();
    }
    /// <summary>
    /// Same as ChangeControl but with no sound and no save, for setting the control from code.
    /// </summary>
    public void SilentChangeControl(int control)
    {
        currentControl = control;
    }

    /// <summary>
    /// Challenge rounds end through ChallengeManager, or go straight back to the menu when no
    /// challenge is active. Normal rounds update the daily streak, zoom the camera out to size 15
    /// over half a second, show the game over panel and schedule the interstitial 5 seconds later.
    /// </summary>
    public void GameEnd(int score, int kill)
    {
        if (isOnChallenge)
        {
            
            if (ChallengeManager.instance.HasChallenge())
            {
                StartCoroutine(ChallengeManager.instance.EndChallenge(false));
            }
            else
            {
                isOnChallenge = false;
                ShowMenu();
            }
            
        }
        else
        {
            if (QuestManager.qenabled && QuestManager.instance != null)
            {
                QuestManager.instance.ForceHideQuestRecap();
                // Streak of consecutive days played: the same day leaves it alone, the day right
                // after the stored one adds 1, and any larger gap resets it to 0 then adds 1, so
                // the first game after a break reads 1. The first game ever also starts it at 1.
                string timeString = DateTime.Now.ToShortDateString();
                string previousPlayedDay = string.Empty;
                if (PlayerPrefs.HasKey("LastDayPlayed"))
                {
                    previousPlayedDay = PlayerPrefs.GetString("LastDayPlayed", string.Empty);
                    if (timeString != previousPlayedDay)
                    {
                        // Both strings come from ToShortDateString in the current culture, and
                        // TryParse reads with that same culture. A stored string that no longer
                        // parses, say from another locale, counts as a gap.
                        DateTime lastPlayedDate;
                        DateTime.TryParse(previousPlayedDay, out lastPlayedDate);
                        if (timeString != (lastPlayedDate.AddDays(1)).ToShortDateString())
                        {
                            QuestManager.instance.SetPersistantCounter("DayPlayed", 0);
                        }
                        QuestManager.instance.IncrementPersistantCounter("DayPlayed", 1);
                    }
                }
                else {
                    QuestManager.instance.SetPersistantCounter("DayPlayed", 0);
                    QuestManager.instance.IncrementPersistantCounter("DayPlayed", 1);
                }

                PlayerPrefs.SetString("LastDayPlayed", timeString);
            }

            Camera.main.DOOrthoSize(15f, 0.5f);
            GameOver.instance.Show(score, kill);
            gameOverCoroutine = TempWaitDisplayScore(score, kill);
            StartCoroutine(gameOverCoroutine);
        }
        
    }

    /// <summary>
    /// Cancels the pending 5 second wait; gameOverCoroutine is only set by GameEnd on a normal
    /// round.
    /// </summary>
    public void StopCoroutineGameOver() {
        
        StopCoroutine(gameOverCoroutine);
    }

    IEnumerator TempWaitDisplayScore(int score, int kill) {
        yield return new WaitForSeconds(5f);
        GameEndInterstitial(score, kill);
    }

    /// <summary>
    /// Stops the two score-screen sounds, then parks score and kill in fields because the
    /// interstitial callback takes no arguments; GameEndProcess reads them back.
    /// </summary>
    public void GameEndInterstitial(int score, int kill) {
        SoundManager.Instance.Stop(PaperSoundsEnum.interface_barfill);
        SoundManager.Instance.Stop(PaperSoundsEnum.interface_coinsindapocket);
        
        _gep_Score = score;
        _gep_Kill = kill;
        AdManager.instance.ShowInterstitial(GameEndProcess);
    }

    private void resetNextInterstitialTime()
    {
        nextInterstitialTime = Time.time + InterstitialMinTime;
    }

    /// <summary>
    /// Arguments for GameEndProcess, set in GameEndInterstitial.
    /// </summary>
    int _gep_Score, _gep_Kill;
    /// <summary>
    /// Runs as the interstitial callback. The best for the current mode becomes the higher of score
    /// and old best, capped at the total cell count: best 120 and score 150 on a 100 by 100 grid
    /// gives 150, while 12000 would be capped at 10000. It then logs the round, feeds quest data,
    /// saves and may queue the rater.
    /// </summary>
    public void GameEndProcess()
    {
        int score = _gep_Score;
        int kill = _gep_Kill;
        
        lastScore = score;
        lastKill = kill;

        // Checked before the best is overwritten below, so the comparison is against the old best.
        if (score > GetBestScoreToUse())
        {
            QuestManager.instance.IncrementPersistantCounter("HighScoreBeaten", 1);
        }
        int newBestScore = Mathf.Min(Mathf.Max(score, GetBestScoreToUse()), CellManager.instance.hCells * CellManager.instance.vCells);
        if (ModeManager.GetMode() == ModeManager.NORMAL_MODE)
        {
            bestScore = newBestScore;
        }
        if (ModeManager.GetMode() == ModeManager.HARD_MODE)
        {
            bestScore_hard = newBestScore;
        }
        if (ModeManager.GetMode() == ModeManager.INSANE_MODE)
        {
            bestScore_insane = newBestScore;
        }
        bestKill = Mathf.Max(kill, bestKill);

        chronoEnd = Time.time;
        float dtPartie = chronoEnd - chronoStart;
        nbParties++;
        AnalyticsManager.LogGamePlayed(score, nbParties, dtPartie, "classic");
        QuestManager.instance.IncrementPersistantCounter("nbParties", 1);
        QuestManager.instance.AddData("lastNicknameUsed", savedNickname);
        QuestManager.instance.AddData("AvatarUsed", avatarIdText);

        QuestManager.instance.AddData("GameEndScore", score);
        QuestManager.instance.AddData("scoreForPegasus", score);
        QuestManager.instance.AddData("scoreForPacifist", score);
        QuestManager.instance.AddData("killsForPacifist", kill);

        SaveProgress();
        if (ShouldShowRater()) StartCoroutine(OpenRaterDelayed());

        GameOver.instance.PlayReturnToMenuAnimation();
    }

    /// <summary>
    /// Writes all persistent fields to PlayerPrefs, with each mode's best also stored as a percent
    /// through ScoreIntToPercent, then writes the inventory as JSON to playerInventory.dat under
    /// persistentDataPath. A file write error is logged and otherwise ignored, so PlayerPrefs can
    /// be saved while the file is not.
    /// </summary>
    public void SaveProgress()
    {
        SaveInventory savedInventory = new SaveInventory();
        savedInventory.inventaire = inventaire;

        PlayerPrefs.SetInt("bestScore", bestScore);
        PlayerPrefs.SetInt("bestScore_hard", bestScore_hard);
        PlayerPrefs.SetInt("bestScore_insane", bestScore_insane);
        PlayerPrefs.SetString("nickname", savedNickname);
        PlayerPrefs.SetInt("currentControl", currentControl);
        PlayerPrefs.SetInt("hasSeenTuto", hasSeenTuto ? 1 : 0);
        PlayerPrefs.SetInt("nbParties", nbParties);
        PlayerPrefs.SetInt("extralife", extralife ? 1 : 0);
        PlayerPrefs.SetInt("coins", coins);
        PlayerPrefs.SetString("avatarIdText", avatarIdText);
        PlayerPrefs.SetInt("noAds", noAds ? 1 : 0);
        PlayerPrefs.SetFloat("bestScorePC", ScoreIntToPercent(bestScore));
        PlayerPrefs.SetFloat("bestScore_hardPC", ScoreIntToPercent(bestScore_hard));
        PlayerPrefs.SetFloat("bestScore_insanePC", ScoreIntToPercent(bestScore_insane));
        PlayerPrefs.Save();

        string path = Application.persistentDataPath + "/playerInventory.dat";
        Debug.Log("MIVORIA START SERIALIZATION");
        try {
            File.WriteAllText(path, JsonUtility.ToJson(savedInventory));
        }
        catch (Exception e) {
            Debug.Log("MIVORIA SERIALIZE ERROR : " + e.Message);
        }
        Debug.Log("MIVORIA SERIALIZED");
    }

    /// <summary>
    /// Each PlayerPrefs field is overwritten only when its key exists, so a first launch keeps the
    /// field defaults. The inventory is replaced only by a file that parses to a non-null list;
    /// read or parse errors are logged and leave it as it was. noAds comes from the premium status
    /// on each load, not from the saved flag.
    /// </summary>
    public void LoadProgress()
    {
        Debug.Log("MIVORIA LOAD PROGRESS");
        if (File.Exists(Application.persistentDataPath + "/playerInventory.dat"))
        {
            try
            {
                SaveInventory loadedInventory = JsonUtility.FromJson<SaveInventory>(File.ReadAllText(Application.persistentDataPath + "/playerInventory.dat"));
                if (loadedInventory != null && loadedInventory.inventaire != null)
                {
                    inventaire = loadedInventory.inventaire;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("MIVORIA DESERIALIZE INVENTORY ERROR : " + e.Message);
            }
        }
        
        if (PlayerPrefs.HasKey("bestScore"))
        {
            bestScore = PlayerPrefs.GetInt("bestScore");
        }
        if (PlayerPrefs.HasKey("bestScore_hard"))
        {
            bestScore_hard = PlayerPrefs.GetInt("bestScore_hard");
        }
        if (PlayerPrefs.HasKey("bestScore_insane"))
        {
            bestScore_insane = PlayerPrefs.GetInt("bestScore_insane");
        }
        if (PlayerPrefs.HasKey("nickname"))
        {
            savedNickname = PlayerPrefs.GetString("nickname");
        }
        if (PlayerPrefs.HasKey("currentControl"))
        {
            currentControl = PlayerPrefs.GetInt("currentControl");
        }
        if (PlayerPrefs.HasKey("hasSeenTuto"))
        {
            hasSeenTuto = PlayerPrefs.GetInt("hasSeenTuto") == 1 ? true : false;
        }
        if (PlayerPrefs.HasKey("nbParties"))
        {
            nbParties = PlayerPrefs.GetInt("nbParties");
        }
        if (PlayerPrefs.HasKey("extralife"))
        {
            extralife = PlayerPrefs.GetInt("extralife") == 1 ? true : false;
        }
        if (PlayerPrefs.HasKey("coins"))
        {
            coins = PlayerPrefs.GetInt("coins");
        }
        if (PlayerPrefs.HasKey("avatarIdText"))
        {
            avatarIdText = PlayerPrefs.GetString("avatarIdText");
        }

        noAds = VoodooSauce.IsPremium();
    }

    /// <summary>
    /// Loads the scene at build index 1.
    /// </summary>
    public void ShowTuto()
    {
        SceneManager.LoadScene(1);
    }

    public void ShowLeaderboard()
    {
        SceneManager.LoadScene("Scenes/Leaderboard");
    }


    private Coroutine coinAnimationCoroutine;
    /// <summary>
    /// Coins are added and saved at once, and only the counter text animates. A running animation
    /// is stopped first, and the new one counts up from coins minus nb, so the display jumps to
    /// that value.
    /// </summary>
    public void AddCoinsWithAnimation(int nb)
    {
        coins += nb;
        SaveProgress();
        if (coinAnimationCoroutine != null)
        {
            StopCoroutine(coinAnimationCoroutine);
        }
        coinAnimationCoroutine = StartCoroutine(CoinAnimationCoroutine(nb));
    }

    /// <summary>
    /// Like AddQuestRewards but without quest counters: unowned ids are added and shown in one
    /// popup, and nothing is saved here.
    /// </summary>
    public void AddAvatar(List<string> avatardIds) {
        List<string> popUpStrings = new List<string>();
        foreach(string s in avatardIds)
        {
            if (!inventaire.Contains(s))
            {
                inventaire.Add(s);
                popUpStrings.Add(s);
            }
        }
        if (popUpStrings.Count > 0)
        {
            avatarPopUp.SetActive(true);
            avatarPopUpScript.LaunchPopWithId(popUpStrings);
        }
    }

    /// <summary>
    /// Counts the text from the old total to the new one over 1 second; adding 50 to reach 100
    /// shows 75 at half a second. The int cast truncates, so the last frame may fall short, and
    /// UpdateCoinsCounter then sets the exact value.
    /// </summary>
    private IEnumerator CoinAnimationCoroutine(int nb)
    {
        int start = coins - nb;
        int target = coins;
        int duration = 1;
        int tscore = 0;
        for (float timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            tscore = (int)Mathf.Lerp(start, target, progress);
            UIManager.instance.NbCoinsTxt.text = tscore.ToString();
            yield return null;
        }
        UIManager.instance.UpdateCoinsCounter();
    }

    public void AddCoins(int nb)
    {
        coins += nb;
        SaveProgress();
        UIManager.instance.UpdateCoinsCounter();
    }

    /// <summary>
    /// Deducts and saves only when the balance covers nb; otherwise nothing is spent and the shop
    /// opens. Spending exactly the balance succeeds and leaves 0.
    /// </summary>
    public bool SpendCoins(int nb) {
        if (coins >= nb)
        {
            coins -= nb;
            SaveProgress();
            UIManager.instance.UpdateCoinsCounter();
            return true;
        }
        else
        {
            UIManager.instance.ShowBoutique();
            return false;
        }

    }

    /// <summary>
    /// &amp;&amp; binds before ||, so this is true after more than 30 rounds while this version is
    /// unrated (31 rounds, but not 30), or at any count with the test nickname.
    /// </summary>
    public bool ShouldShowRater()
    {

        bool currentVersionHasBeenRated = Dalmevan.Rater.HasAlreadyRatedThisVersion();
        if (!currentVersionHasBeenRated && nbParties > 30 || savedNickname == "Showrater")
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Hides the rater, opens the store page and flags both this version and any version as rated.
    /// </summary>
    public void OpenRating()
    {
        UIManager.instance.rater.SetActive(false);
        Application.OpenURL("market://details?id=com.example.game");
        PlayerPrefs.SetInt("HasRated" + Application.version, 1);
        PlayerPrefs.SetInt("HasRated", 1);
    }

    /// <summary>
    /// Shows the rater half a second after the round ends.
    /// </summary>
    IEnumerator OpenRaterDelayed()
    {
        yield return new WaitForSeconds(0.5f);
        Dalmevan.Rater.instance.Show();
    }

    /// <summary>
    /// Weights: 1 below 0.2 (20%), 2 up to 0.51 (31%), 3 up to 0.84 (33%), 5 up to 0.94 (10%), 10
    /// up to 0.99 (5%), and 20 for the rest. The float Random.Range includes 1, which the last
    /// branch takes. A draw of 0.6 gives 3.
    /// </summary>
    public int DrawMultiplier()
    {
        float tirage = UnityEngine.Random.Range(0f, 1f);



        int multiplier = 0;
        if (tirage < 0.2f)
        {
            multiplier = 1;
        }
        else if (tirage < 0.51f)
        {
            multiplier = 2;
        }
        else if (tirage < 0.84f)
        {
            multiplier = 3;
        }
        else if (tirage < 0.94f)
        {
            multiplier = 5;
        }
        else if (tirage < 0.99f)
        {
            multiplier = 10;
        }
        else if (tirage <= 1f)
        {
            multiplier = 20;
        }
        return multiplier;


    }

    /// <summary>
    /// gameWillEnd makes this run once per round, since UpdatePlayerScore calls it on each refresh
    /// at 100 percent; SpawnPlayer clears the flag. The popup is parented to the camera at local z
    /// 1 so it stays in view, and ForceEndGame ends the round 3 seconds later.
    /// </summary>
    public void GameComplete(int score, int kill)
    {
        if (gameWillEnd) {
            return;
        }
        gameWillEnd = true;

        popupVictoryInstance = Instantiate(popupGameFinished, new Vector3(0f, 0f, 0f), Quaternion.identity);
        popupVictoryInstance.transform.SetParent(Camera.main.transform);
        popupVictoryInstance.transform.position = Vector3.zero;
        popupVictoryInstance.transform.localPosition = new Vector3(0f, 0f, 1f);

        StartCoroutine(ForceEndGame(3, score, kill));


    }

    public IEnumerator ForceEndGame(int delay, int score, int kill)
    {
        yield return new WaitForSeconds(delay);
        Destroy(popupVictoryInstance);
        
        // The popup goes in any case. The death is forced only if the round is still flagged to
        // end and the player is alive. Diamond spawning is suppressed for this forced death.
        if (gameWillEnd == true && CellManager.instance.mainPlayer != null)
        {
            if (CellManager.instance.mainPlayer.GetComponent<Player>().died == false)
            {
                CellManager.instance.mainPlayer.GetComponent<Player>().shouldSpawnDiamond = false;
                CellManager.instance.mainPlayer.GetComponent<Player>().ProceedToDeath(true, true);
            }
        }
    }

    /// <summary>
    /// Compares the nickname field with fixed strings, and each match runs a test action: redraw
    /// quests, show all three mode buttons, turn quests on, force reward mode 2, show the
    /// challenge, or store a fixed analytics id in PlayerPrefs.
    /// </summary>
    public void CheckCheatCodes()
    {
        string nickname = GameObject.Find("NicknameText").GetComponent<Text>().text;
        if (nickname == "RerollMissionsPatPasDeCafe")
        {
            if (QuestManager.instance) QuestManager.instance.TEST_RedrawQuests();
        }
        if (nickname == "Hardmodedominiqueestleplusbeau")
        {
            UIManager.instance.buttonNormal.SetActive(true);
            UIManager.instance.buttonHard.SetActive(true);
            UIManager.instance.buttonInsane.SetActive(true);
        }

        if (nickname == "Groundcontroltomajortom") {
            QuestManager.instance.ToggleEnable(true);
            ABTests.avatarQuests = true;
        }
        if (nickname == "RewardMode2")
        {
            rewardedVideoMode = 2;
        }
        if (nickname == "Activechallenge")
        {
            UIManager.instance.ShowChallenge();
            ABTests.challenge = true;
        }
        if (nickname == "Changemixpanelid5")
        {
            PlayerPrefs.SetInt("mixpanelGeneratedID", 5);
        }
        if (nickname == "Changemixpanelid25")
        {
            PlayerPrefs.SetInt("mixpanelGeneratedID", 25);
        }
        if (nickname == "Changemixpanelid20")
        {
            PlayerPrefs.SetInt("mixpanelGeneratedID", 20);
        }
    }
    
    /// <summary>
    /// Opens the consent settings screen with no callback.
    /// </summary>
    public void OpenGDPR()
    {
        Debug.Log("GDPR");
        VoodooSauce.ShowGDPRSettings(null);
    }

    /// <summary>
    /// Set by GameComplete and cleared by SpawnPlayer.
    /// </summary>
    bool gameWillEnd;
}
