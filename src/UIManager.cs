/*
 * Drives the main menu and the in-game HUD. ShowMenu rebuilds the menu after a run: avatar, coins,
 * quests, per-mode best-score bars and cross promotion. HideMenu takes the menu down when play
 * starts. Awake publishes the scene's instance through the static instance field, so other game
 * code can call these methods. Scores, coins and modes are read from GameManager, ModeManager,
 * QuestManager and PlayerPrefs each time rather than cached here. Popups open and close through
 * paired methods, and several keep a bool of whether they are open so animator triggers are not
 * repeated.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {

	public GameObject scoreObject;
	public GameObject controlLeft;
	public GameObject controlRight;
	public GameObject controlMenu;
	public GameObject menu;
	public GameObject menuOverCrossPromo;

	public static UIManager instance;
	public GameObject swipeContainer;
	public GameObject leftPadContainer;
	public GameObject rightPadContainer;

	public RectTransform highScoreBar;
	public Text highScoreText;
	static float bestScoreTextMargin = 5;

	public GameObject heart;
	public GameObject extraLifePopup;
	public GameObject extraLifePopupRoot;
	public GameObject extraLifeBackground;
	bool popupExtraLifeOpen = false;

	public GameObject coinMenu;
	
	bool subMenusShown = false;
	public Animator subMenusAnimator;
	public Text NbCoinsTxt;

	public GameObject currentAvatar;
	public GameObject InventoryPopupPrefab;
	public GameObject InventoryMissionPopupPrefab;
	public ChallengeUI ChallengePopupPrefab;
	public GameObject boutiquePopupPrefab;
	public GameObject confirmAchatPopupPrefab;
	public GameObject Canvas;

	GameObject inventoryPopup;
	GameObject boutiquePopup;
	GameObject confirmAchatPopup;
	public GameObject rater;
	public GameObject multiplierPopup;
	public InventoryController currentInventory;

	public GameObject menuBackground;

	public Sprite fondNormal;
	public Sprite fondHard;
	public Sprite fondInsane;

	public GameObject buttonNormal;
	public GameObject buttonHard;
	public GameObject buttonInsane;
	public GameObject adsFree;
	public GameObject mission;
    public GameObject missionNew;
    public GameObject missionChevronG;
    public GameObject missionChevronD;

	bool missionOpened = false;
	public GameObject raterPrefab;

	public GameObject noAds;

	public GameObject challengeButton;

	public SoundButton soundButton;

	public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration vignetteEffect;

	public GameObject GDPRButton;

	void Awake()
	{
		// Set in Awake so that other objects' Start methods already find the reference. A second
		// UIManager in the scene would overwrite it.
		instance = this;
	}
	// Use this for initialization
	void Start () {
		extraLifePopupRoot.SetActive(false);
		// The GDPR button keeps its scene state until this callback reports whether consent rules
		// apply; ShowGDPRMenu then shows or hides it.
		VoodooSauce.RequestGdprApplicability(ShowGDPRMenu);
	}

	void ShowGDPRMenu(bool show)
	{
		GDPRButton.SetActive(show);
	}

	public void showControl(int id)
	{
		// Activates the on-screen pad for control id 1 (right) or 2 (left). Any other id,
		// including 0 for swipe, shows nothing.
		if(id == 1) controlRight.SetActive(true);
		if(id == 2) controlLeft.SetActive(true);
	}
	public void ShowScores()
	{
		scoreObject.SetActive(true);
		// Shows the score display and has GameManager refresh its value.
		GameManager.instance.UpdateScore();
	}
	public void HideMenu()
	{
		VoodooSauce.HideCrossPromo();

		// Collapsing the best-score bar to zero width lets the tween in ShowMenu grow it from
		// empty each time the menu returns.
		highScoreBar.sizeDelta = new Vector2(0, highScoreBar.sizeDelta.y);

		menu.SetActive(false);
		menuOverCrossPromo.SetActive(false);
		HideCoinMenu();

		// The vignette and sound button switch to their in-game state; ShowMenu reverses both.
		vignetteEffect.enabled = true;

		soundButton.SetInGame (true);
	}

	public void DisableGameUI()
	{
		controlLeft.SetActive(false);
		controlRight.SetActive(false);
		scoreObject.SetActive(false);
		// Hides the whole HUD, including GameManager's diamond and kill counters, which this class
		// does not own.
		GameManager.instance.DiamondCounterObject.SetActive(false);
		GameManager.instance.killCounterObject.SetActive(false);
	}

	public void ShowCoinMenu()
	{
		coinMenu.SetActive(true);
	}

	public void HideCoinMenu()
	{
		coinMenu.SetActive(false);
	}

	public void ShowMenu(string savedNickname,int lastScore,int bestScore,string lastKill,string bestKill)
	{
		// The challenge button is only revealed here when the challenge A/B flag is on.
		if (GameManager.instance.ABTests.challenge)
		{
			ShowChallenge();
		}


		instance.soundButton.gameObject.SetActive (true);


		MusicManager.instance.PlayMenu();

		DisplayCurrentAvatar();

		extraLifePopupRoot.SetActive(false);

		ShowCoinMenu();
		menu.SetActive(true);
		menuOverCrossPromo.SetActive(true);
		UpdateCoinsCounter();
		
		DisableGameUI();

		if (GameManager.instance.noAds) noAds.SetActive(false);
		mission.SetActive(false);

        // Quest progress is refreshed and pending rewards are unlocked only when quests are
        // enabled and a QuestManager exists. The slot update below runs whenever the instance
        // exists, whatever qenabled says.
        if(QuestManager.qenabled){
		
		if(QuestManager.instance != null){
		QuestManager.instance.Initialisation();
		QuestManager.instance.UpdateQuestsDatas();	
		
		if (QuestManager.instance.HasQuestsToReward())
							{
							QuestManager.instance.UnlockRewards();
							}
        }
		
		}
		
		rater.SetActive(false);
		if(QuestManager.instance != null){
		QuestManager.instance.UpdateQuestSlots();		
		}
		
		
		if(savedNickname != string.Empty){
			// The input field is found by its scene object name, so it must stay named Nickname.
			GameObject.Find("Nickname").GetComponent<InputField>().text = savedNickname;
		}

		// Example: a best score worth 7.5 percent formats as "7.50", gains a leading zero to read
		// "07.50%", and gives a bar width of 346.7 * 0.075 = 26.0. Capping at 100 keeps the bar at
		// most 346.7 wide.
		float percent = GameManager.ScoreIntToPercent(bestScore);

		percent = Mathf.Min(100, percent);

		string v = percent.ToString("F2");
		if (percent <10)
		{
			v = "0" +v;
		}
		highScoreText.text = v + "%";
		float hscale = percent / 100;

		float width = 346.7f * hscale;

		Vector3 newPos = new Vector3(bestScoreTextMargin + width, highScoreText.transform.localPosition.y, highScoreText.transform.localPosition.z);
		Vector2 finalVal = new Vector2 (width, highScoreBar.sizeDelta.y);
		// Tweens the bar's width from its current value (zero after HideMenu) to the target over
		// one second, keeping its height.
		DOTween.To (() => highScoreBar.sizeDelta, x => highScoreBar.sizeDelta = x, finalVal, 1f);

		//buttons back to default
		
		buttonNormal.GetComponent<Image>().color = new Color(0,0,0,0.4f);
		buttonHard.GetComponent<Image>().color = new Color(0,0,0,0.4f);
		buttonInsane.GetComponent<Image>().color = new Color(0,0,0,0.4f);
		
		buttonNormal.GetComponentInChildren<Text>().color = new Color(255,255,255,0.4f);
		buttonHard.GetComponentInChildren<Text>().color = new Color(255,255,255,0.4f);
		buttonInsane.GetComponentInChildren<Text>().color = new Color(255,255,255,0.4f);
		
		// Every mode button was just dimmed to 0.4 alpha. Only the current mode's button is raised
		// to 0.6 and gets its background sprite, and any mode other than hard or insane falls back
		// to normal.
		if(ModeManager.GetMode() == ModeManager.HARD_MODE){
			menuBackground.GetComponent<Image>().sprite = fondHard;
			buttonHard.GetComponent<Image>().color = new Color(0,0,0,0.6f);
			buttonHard.GetComponentInChildren<Text>().color = new Color(255,255,255,0.6f);
		}else if(ModeManager.GetMode() == ModeManager.INSANE_MODE){
			menuBackground.GetComponent<Image>().sprite = fondInsane;
			buttonInsane.GetComponent<Image>().color = new Color(0,0,0,0.6f);
			buttonInsane.GetComponentInChildren<Text>().color = new Color(255,255,255,0.6f);
		}else{
			menuBackground.GetComponent<Image>().sprite = fondNormal;
			buttonNormal.GetComponent<Image>().color = new Color(0,0,0,0.6f);
			buttonNormal.GetComponentInChildren<Text>().color = new Color(255,255,255,0.6f);
		}

		float bestScorePC = 0;

		// Each mode's bar prefers the percentage saved in PlayerPrefs and otherwise converts the
		// stored best score. The x anchor is that fraction clamped to 1, so 45 percent gives 0.45,
		// with the height fixed at 0.06 of the button.
		if (PlayerPrefs.HasKey("bestScorePC")){
			bestScorePC = PlayerPrefs.GetFloat("bestScorePC");
		}
		else
		{
			bestScorePC = GameManager.ScoreIntToPercent(GameManager.instance.bestScore);
		}

		buttonNormal.transform.Find("Barre").GetComponent<RectTransform>().anchorMax = new Vector2(Mathf.Min(1,bestScorePC/100f), 0.06f);

		// Hard and insane bars start at zero and only show progress, with their lock removed, once
		// ModeManager allows that mode.
		buttonHard.transform.Find("Barre").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0f);
		buttonInsane.transform.Find("Barre").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0f);
		
		if(ModeManager.instance.CanAccessMode(ModeManager.HARD_MODE)){
			buttonHard.transform.Find("Lock").gameObject.SetActive(false);

			float bestScore_hardPC = 0;

			if (PlayerPrefs.HasKey("bestScore_hardPC")){
				bestScore_hardPC = PlayerPrefs.GetFloat("bestScore_hardPC");
			}
			else
			{
				bestScore_hardPC = GameManager.ScoreIntToPercent(GameManager.instance.bestScore_hard);
			}
			buttonHard.transform.Find("Barre").GetComponent<RectTransform>().anchorMax = new Vector2(Mathf.Min(1,bestScore_hardPC/100f), 0.06f);
		}
		
		if(ModeManager.instance.CanAccessMode(ModeManager.INSANE_MODE)){
			buttonInsane.transform.Find("Lock").gameObject.SetActive(false);

			float bestScore_insanePC = 0;

			if (PlayerPrefs.HasKey("bestScore_insanePC")){
				bestScore_insanePC = PlayerPrefs.GetFloat("bestScore_insanePC");
			}
			else
			{
				bestScore_insanePC = GameManager.ScoreIntToPercent(GameManager.instance.bestScore_insane);
			}
			buttonInsane.transform.Find("Barre").GetComponent<RectTransform>().anchorMax = new Vector2(Mathf.Min(1,bestScore_insanePC/100f), 0.06f);
		}

		vignetteEffect.enabled = false;

		soundButton.SetInGame (false);

		// Invoke by name delays the cross promotion a quarter second after the menu appears;
		// HideMenu hides it again.
		Invoke ("ShowCrossPromo", 0.25f);
	}
	public void ShowCrossPromo()
	{
		VoodooSauce.ShowCrossPromo();
	}

	public void DisplayCurrentAvatar()
	{
        GameObject avatarPrefab;

        // Uses the inventory avatar when GameManager holds an id, otherwise a random colour
        // prefab.
        if (GameManager.instance.avatarIdText != string.Empty)
        {
            string avatarIdText = GameManager.instance.avatarIdText;
            avatarPrefab = AvatarController.instance.GetInventoryPrefab(avatarIdText);
        }
        else
        {
            avatarPrefab = AvatarController.instance.GetRandomColorPrefab();
        }

		foreach (Transform t in currentAvatar.transform){
			// Destroy takes effect at the end of the frame, so old avatars still exist while the
			// new one is parented, centred and scaled to 0.4.
			Destroy(t.gameObject);
		}

        GameObject avatar = Instantiate(avatarPrefab, Vector3.zero, Quaternion.identity, currentAvatar.transform);
		RectTransform ar = avatar.GetComponent<RectTransform>();
		ar.anchoredPosition = Vector2.zero;
		ar.localScale = new Vector3(0.4f,0.4f,0.4f);
		
	}

	public void ShowInventoryPopup()
	{
		

		// The avatarQuests A/B flag picks which inventory controller opens; either one builds its
		// popup under the canvas.
		if (GameManager.instance.ABTests.avatarQuests) {
			InventoryMissionPopupPrefab.GetComponent<InventoryQuestController> ().ShowInventoryPopup (Canvas.transform);
		} else {
			InventoryPopupPrefab.GetComponent<InventoryController> ().ShowInventoryPopup (Canvas.transform);
		}
	}

	public void ShowChallengePopup()
	{
		ChallengePopupPrefab.ShowChallengePopup(menuOverCrossPromo.transform);
	}

	public void ShowBoutique()
	{
		// The shop popup is created on first use and reused while it exists. After HideBoutique
		// destroys it, Unity's null check reports the field as null, so the next call instantiates
		// a fresh one.
		if (boutiquePopup == null)
		{
			boutiquePopup = Instantiate(boutiquePopupPrefab, Vector3.zero, Quaternion.identity, Canvas.transform);
			boutiquePopup.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			boutiquePopup.SetActive(true);
		}
		boutiquePopup.GetComponent<Animator>().SetBool("open",true);

        // Counts the opening as ShopOpen quest data when a QuestManager exists.
        if (QuestManager.instance != null) QuestManager.instance.AddData("ShopOpen", 1);
        
       SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);
	}

	public void HideBoutique()
	{
		// Expects ShowBoutique to have created the popup. The 0.2 second delay gives the close
		// animation time to start before the object is removed.
		boutiquePopup.GetComponent<Animator>().SetBool("open",false);
		Destroy(boutiquePopup,0.2f);
		SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
	}

	public void RefreshHearthState()
	{
		// The heart mirrors GameManager.extralife and bounces on every refresh while it is shown.
		if(GameManager.instance.extralife){
			heart.SetActive(true);
			heart.GetComponent<Animator>().SetTrigger("Bounce");
		}else{
			heart.SetActive(false);
		}
	}

	public void HideControlMenu()
	{
		controlMenu.SetActive(false);

		SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
	}

	public void ToggleSubMenus()
	{
		if (subMenusShown){
			subMenusAnimator.SetTrigger("Close");
			
			SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
		}
		else {
			subMenusAnimator.SetTrigger("Open");

			SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);
		}

		// Flipped only after the matching Open or Close trigger and sound, so the flag always
		// records which trigger was sent last.
		subMenusShown = !subMenusShown;
	}

	public void ShowControlMenu(int currentControl)
	{
		controlMenu.SetActive(true);
		// Highlights the entry for the current scheme (0 swipe, 1 right pad, 2 left pad): Selected
		// child on, button white, scale 1.15. The others lose the marker, turn grey at 0.73 and
		// return to scale 1, so any other id leaves all three unselected.
		if(currentControl == 0){
			swipeContainer.transform.Find("Selected").gameObject.SetActive(true);
			swipeContainer.transform.Find("Button").GetComponent<Image>().color = Color.white;
			swipeContainer.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
		}else{
			swipeContainer.transform.Find("Selected").gameObject.SetActive(false);
			swipeContainer.transform.Find("Button").GetComponent<Image>().color = new Color(0.73f,0.73f,0.73f);
			swipeContainer.transform.localScale = new Vector3(1, 1, 1);
		}
		if(currentControl == 1){
			rightPadContainer.transform.Find("Selected").gameObject.SetActive(true);
			rightPadContainer.transform.Find("Button").GetComponent<Image>().color = Color.white;
			rightPadContainer.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
		}else{
			rightPadContainer.transform.Find("Selected").gameObject.SetActive(false);
			rightPadContainer.transform.Find("Button").GetComponent<Image>().color = new Color(0.73f,0.73f,0.73f);
			rightPadContainer.transform.localScale = new Vector3(1, 1, 1);
		}
		if(currentControl == 2){
			leftPadContainer.transform.Find("Selected").gameObject.SetActive(true);
			leftPadContainer.transform.Find("Button").GetComponent<Image>().color = Color.white;
			leftPadContainer.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
		}else{
			leftPadContainer.transform.Find("Selected").gameObject.SetActive(false);
			leftPadContainer.transform.Find("Button").GetComponent<Image>().color = new Color(0.73f,0.73f,0.73f);
			leftPadContainer.transform.localScale = new Vector3(1, 1, 1);
		}
	}

	public void ChangeControl(int controle)
	{
		// GameManager stores the new scheme first, then the menu is redrawn with the same id.
		GameManager.instance.ChangeControl(controle);
		ShowControlMenu(controle);
	}

	public void ShowExtraLifeScreen()
	{
		extraLifeBackground.SetActive(true);

		extraLifePopup.transform.localPosition = Vector3.zero;
		
		// The bounce plays only on the first show. Repeated calls while open just recentre the
		// popup and keep the background on.
		if (!popupExtraLifeOpen) {
			extraLifePopup.GetComponent<Animator>().SetTrigger("PlayBounce");
		}

		popupExtraLifeOpen = true;
	}

	public void HideExtraLifeScreen()
	{
		// Close is triggered only if the popup was open, so hiding twice does not replay the
		// animation.
		if (popupExtraLifeOpen) {
			extraLifePopup.GetComponent<Animator>().SetTrigger("Close");
		}
		popupExtraLifeOpen = false;
		extraLifeBackground.SetActive(false);
	}

	public void UpdateCoinsCounter()
	{
		// Coins are shown with grouped digits, so 12500 becomes "12 500 ".
		NbCoinsTxt.text = Dalmevan.Utils.IntToStringSpecial(GameManager.instance.coins);
	}

	public void OpenGallery()
	{
		// Loads build index 2 additively, so the current scene and this manager stay loaded
		// beneath it.
		SceneManager.LoadScene (2, LoadSceneMode.Additive);
	}

	public void ShowMultiplierPopup()
	{
        SoundManager.Instance.Play(PaperSoundsEnum.interface_5prct);

		multiplierPopup.SetActive (true);
		multiplierPopup.GetComponent<Animator> ().SetTrigger ("Open");
		// A newer popup restarts the timer, so an earlier one can't close it early. A coroutine
		// started by name has to be stopped by the same name.
		StopCoroutine ("AutoHideMultiplierPopup");
		StartCoroutine ("AutoHideMultiplierPopup");
	}

	public void ForceHideMultiplierPopup()
	{
		multiplierPopup.SetActive (false);
	}

	System.Collections.IEnumerator AutoHideMultiplierPopup()
	{
		// Three seconds on screen, then the Close animation gets two seconds before the popup is
		// deactivated, five seconds in total.
		yield return new WaitForSeconds (3);
		multiplierPopup.GetComponent<Animator> ().SetTrigger ("Close");
		yield return new WaitForSeconds (2);
		multiplierPopup.SetActive (false);
	}

	public void OpenCloseMission()
    {
        // missionOpened mirrors the animator's open bool. Each toggle fires run and turns both
        // chevrons, to 0 degrees when closing and 180 when opening.
        if (missionOpened)
        {
            mission.GetComponent<Animator>().SetBool("open", false);
            mission.GetComponent<Animator>().SetTrigger("run");
            missionOpened = false;
            missionChevronG.transform.localRotation = Quaternion.Euler(0,0,0);
            missionChevronD.transform.localRotation = Quaternion.Euler(0,0,0);
        }
        else
        { 
			mission.GetComponent<Animator>().SetBool("open", true);
            mission.GetComponent<Animator>().SetTrigger("run");

            missionOpened = true;

            missionChevronG.transform.localRotation = Quaternion.Euler(0, 0, 180);
            missionChevronD.transform.localRotation = Quaternion.Euler(0, 0, 180);


			// Opening the panel unlocks any pending quest rewards and hides the new-mission badge.
			if (QuestManager.instance.HasQuestsToReward())
			{
				QuestManager.instance.UnlockRewards();
			}
            instance.missionNew.GetComponent<Animator>().SetTrigger("Hide");

        }
	}

	public void ShowChallenge()
	{
		// Reveals the challenge entry; ShowMenu calls this when the challenge A/B flag is on.
		challengeButton.SetActive(true);
	}
}
