/*
 * Runs the end-of-round popup. Show takes the round's score and kill count, reads the diamond
 * count, picks one of two multiplier sets depending on whether diamonds are enabled, computes the
 * coin rewards, credits them through GameManager, and animates the popup, the coin counter and a
 * score bar. The static instance is only set in Start, so callers such as GameOverTransition can
 * reach it after that has run. CloseOnTouch acts once per Show, because shouldListenToTouch is set
 * at the end of Show and cleared by CloseOnTouch and Hide.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevan;

public class GameOver : MonoBehaviour
{
    /// <summary>
    /// Coins earned per unit of score percentage, per kill and per diamond. Show copies one of the
    /// two serialized sets into the working multiplier fields, chosen by
    /// GameManager.instance.enableDiamonds.
    /// </summary>
    [Serializable]
    public class Multipliers
    {
        public int score = 8;
        public int kill = 20;
        public int diamond = 5;
    }

    public static GameOver instance;
    public GameObject gameOver;
    public RectTransform popup;
    public RectTransform buttonsLayout;
    public Text score;
    public Text kill;
    public Text diamond;
    public Text scoreMultiplier;
    public Text killMultiplier;
    public Text diamondMultiplier;
    public Text scoreCoins;
    public Text killCoins;
    public Text diamondCoins;
    public Text totalCoins;
    /// <summary>
    /// Kept from Show so CloseOnTouch can pass the same values to GameEndInterstitial later.
    /// </summary>
    private int iscore;
    private int ikill;
    private int idiamond;
    public Multipliers multipliersWithDiamonds = new Multipliers();
    public Multipliers multipliersWithoutDiamonds = new Multipliers();
    public Text multiplierText1;
    public Text multiplierText2;
    public GameObject gameOverTransition;
    public GameObject multiplierGO;
    public GameObject multiplierTextsGO;
    public GameObject multiplierAnimGO;
    public GameObject btnNoAds;
    public GameObject btnRater;
    public GameObject diamondsGameObject;
    /// <summary>
    /// True between the end of Show and the first CloseOnTouch or Hide, so repeated taps trigger
    /// the interstitial only once.
    /// </summary>
    private bool shouldListenToTouch;
    private bool shouldHaveMultiplier;

    public RectTransform scoreBar;
    public Text scoreText;
    public Image highScoreInGameBar;

    public GameObject levelUpPopUp;
    public LevelUpPopUp levelUpPopUpScript;
    public GameObject avatarPopUp;
    public AvatarPopUp avatarPopUpScript;
    int oldLevel;
    int oldXp;
    int oldXpNeeded;
    int levelGained;
    int newLevel;
    int newXp;
    int newXpNeeded;
    /// <summary>
    /// Working multipliers; their defaults match Multipliers, but Show overwrites them every time
    /// before any use.
    /// </summary>
    int scoreMultiplierInt = 8;
    int killMultiplierInt = 20;
    int diamondMultiplierInt = 5;
    string avatarId = string.Empty;
    List<string> avatarIds = new List<string>();

    // Start is called before the first frame update
    void Start()
    {
        // GameOver.instance stays null until this object's Start has run, so Show must not be
        // reached through it earlier.
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    // POPUP ---------------------------------------
    public void CloseOnTouch()
    {
        if (shouldListenToTouch)
        {
            GameManager.instance.StopCoroutineGameOver();
            // The flag is cleared after the calls, so a second tap while the popup is still up
            // does nothing.
            GameManager.instance.GameEndInterstitial(iscore, ikill);
            shouldListenToTouch = false;
        }
    }

    public void Show(int pScore, int pKill)
    {
        btnRater.SetActive(false);

        if (GameManager.instance.noAds)
        {
            btnNoAds.SetActive(false);
        }
        else
        {
            btnNoAds.SetActive(true);
        }
        multiplierGO.SetActive(false);

        // Positions are reset before tweening so every Show replays the same slide: the popup
        // drops from y 340 to 0 in 0.2 s and settles at 25 in 0.1 s, then the buttons rise from
        // -150 to 0 with an OutBack overshoot.
        popup.anchoredPosition = new Vector2(popup.anchoredPosition.x, 340);
        buttonsLayout.anchoredPosition = new Vector2(buttonsLayout.anchoredPosition.x, -150);

        DOTween.Sequence()
            .Append(popup.DOAnchorPos(new Vector2(popup.anchoredPosition.x, 0), 0.2f))
            .Append(popup.DOAnchorPos(new Vector2(popup.anchoredPosition.x, 25), 0.1f))
            .Append(buttonsLayout.DOAnchorPos(new Vector2(buttonsLayout.anchoredPosition.x, 0), 0.35f).SetEase(Ease.OutBack));

        // Selects the multiplier set and shows or hides the diamond row to match; the diamond
        // count is still read and added to the total in both cases.
        if (GameManager.instance.enableDiamonds)
        {
            scoreMultiplierInt = multipliersWithDiamonds.score;
            killMultiplierInt = multipliersWithDiamonds.kill;
            diamondMultiplierInt = multipliersWithDiamonds.diamond;
            diamondsGameObject.SetActive(true);
        }
        else
        {
            scoreMultiplierInt = multipliersWithoutDiamonds.score;
            killMultiplierInt = multipliersWithoutDiamonds.kill;
            diamondMultiplierInt = multipliersWithoutDiamonds.diamond;
            diamondsGameObject.SetActive(false);
        }
        multiplierGO.SetActive(false);
        UIManager.instance.DisableGameUI();
        iscore = pScore;
        ikill = pKill;
        idiamond = GameManager.instance.diamonds;
        gameOver.SetActive(true);
        gameOver.GetComponent<Animator>().SetBool("Show", true);
        // Converted percentage drives the displayed score, the score coins and the bar width.
        float nonRounded = GameManager.ScoreIntToPercent(pScore);
        this.score.text = nonRounded.ToString();
        kill.text = pKill.ToString();
        diamond.text = idiamond.ToString();
        scoreMultiplier.text = scoreMultiplierInt.ToString();
        killMultiplier.text = killMultiplierInt.ToString();
        diamondMultiplier.text = diamondMultiplierInt.ToString();
        // Example with 42.5 %, 3 kills and 4 diamonds at 8/20/5: score coins RoundToInt(340) =
        // 340, kill coins 60, diamond coins 20, total 420.
        int scoreM = Mathf.RoundToInt((scoreMultiplierInt * nonRounded));
        int killM = killMultiplierInt * pKill;
        int diamondM = diamondMultiplierInt * idiamond;
        int totalCoins = scoreM + killM + diamondM;
        scoreCoins.text = Utils.IntToStringSpecial(scoreM);
        killCoins.text = Utils.IntToStringSpecial(killM);
        diamondCoins.text = Utils.IntToStringSpecial(diamondM);
        this.totalCoins.text = Utils.IntToStringSpecial(totalCoins);
        GameManager.instance.AddCoins(totalCoins);
        // Coins are credited first, and the counter animates from the current balance minus the
        // reward up to the current balance.
        StartCoroutine(CountTo(GameManager.instance.coins - totalCoins, GameManager.instance.coins));

        string nonRoundedString = nonRounded.ToString("F2");
        scoreText.text = nonRoundedString + "%";

        // Width and anchorMax.x are zeroed so the bar grows from empty each time; a negative
        // percentage is clamped to an empty bar.
        scoreBar.sizeDelta = new Vector2(0, scoreBar.sizeDelta.y);
        float newWidthRatio = nonRounded / 100;
        newWidthRatio = Mathf.Max(0.0f, newWidthRatio);
        Vector2 newAnchorMax = new Vector2(newWidthRatio, 1.0f);
        scoreBar.anchorMax = new Vector2(0, 1);

        // Fill time scales with the ratio, four seconds for a full bar and clamped to 0.5–4 s:
        // 42.5 % gives 1.7 s, 5 % gives 0.2 which becomes 0.5 s.
        float durationWater = Mathf.Clamp(4*newWidthRatio, 0.5f, 4);
        // The fill sound starts with the tween and is stopped in a callback after it finishes.
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                SoundManager.Instance.Play(PaperSoundsEnum.interface_barfill, null);
            })
            .Append(DOTween.To(() => scoreBar.anchorMax, anchorMax => scoreBar.anchorMax = anchorMax, newAnchorMax, durationWater)).
            AppendCallback(() =>
            {
                SoundManager.Instance.Stop(PaperSoundsEnum.interface_barfill);
            });

        // The result bar copies the colour and sprite of the in-game high-score bar.
        scoreBar.gameObject.GetComponent<Image>().color = highScoreInGameBar.color;
        scoreBar.gameObject.GetComponent<Image>().sprite = highScoreInGameBar.sprite;

        shouldListenToTouch = true;

        // QUEST
        if (QuestManager.instance)
        {
            // Reports the reward only when a QuestManager exists.
            QuestManager.instance.AddData("EarnedCoins", totalCoins);
        }
    }

    public void Hide()
    {
        shouldListenToTouch = false;
        gameOver.GetComponent<Animator>().SetBool("Show", false);
        gameOver.SetActive(false);
    }

    /// <summary>
    /// Animates the coin label over one second by stepping a timer with Time.deltaTime; the int
    /// cast truncates, so the final call to UpdateCoinsCounter sets the exact value and the quest
    /// data gets the full difference.
    /// </summary>
    IEnumerator CountTo(int start, int target)
    {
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
        QuestManager.instance.AddData("GameEndCoins", target - start);
    }

    public void PlayReturnToMenuAnimation()
    {
        // The transition object is activated before its animation is triggered, since it is hidden
        // when idle.
        gameOverTransition.SetActive(true);
        GameOverTransition.instance.PlayAnimation();
    }
}
