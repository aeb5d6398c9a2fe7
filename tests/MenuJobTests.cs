/*
 * Tests for the menus and services around a round. Each one runs inside World.Run as in JobTests
 * and is checked through the managers' singletons, PlayerPrefs and World.Log. The VoodooSauce stub
 * shapes several outcomes: billing declines every purchase, so premium comes only from calling
 * OnPurchaseComplete directly; the interstitial and the rewarded video answer at once; and the
 * stub's log lines are what the SDK test looks for. World.BeforeStart prepares state that must
 * exist before the scene starts, such as a saved quest slot or the camera aspect.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs around the round: inventories, quests, coins, shop, rating, sound, cheats, challenges,
/// the SDK, other scenes, haptics and the helpers.
/// </summary>
public class MenuJobTests
{
    /// <summary>
    /// Popups are instantiated under the canvas and carry Unity's (Clone) suffix. Transform.Find
    /// gives null when the popup is not there.
    /// </summary>
    static Transform Popup(string name)
    {
        return UIManager.instance.Canvas.transform.Find(name + "(Clone)");
    }

    [Fact]
    public void QuestInventory_ShowsAvatarsWithQuests_SelectsAndShowsQuestInfos()
    {
        World.Run(() =>
        {
            // With CAR and SNOWMAN owned, the tiles show the avatars that have quests in a fixed
            // order, owned or not, with SNOWMAN after them.
            GameManager.instance.inventaire.Add("id_CAR");
            GameManager.instance.inventaire.Add("id_SNOWMAN");
            UIManager.instance.ShowInventoryPopup();
            World.Frame();
            InventoryQuestController inventory = InventoryQuestController.instance;
            System.Func<InventoryQuestItemController[]> list = () => inventory.InventoryContainer.Cast<Transform>().Select(t => t.GetComponent<InventoryQuestItemController>()).ToArray();
            InventoryQuestItemController[] tiles = list();
            string[] shown = { "id_RANDCOLOR", "id_CAR", "id_DUCK", "id_CUPCAKE", "id_PASTEQUE", "id_MAKI", "id_PEGASUS_25", "id_PEGASUS_50", "id_PEGASUS_100" };
            Assert.Equal(shown.Concat(new[] { "id_SNOWMAN" }), tiles.Select(t => t.AvatarID));
            Assert.True(tiles[0].Selected);
            // CAR is owned, so it cannot be bought; DUCK can be bought unless it is already in
            // inventaire.
            Assert.False(tiles[1].Purchasable);
            Assert.True(tiles[2].Purchasable || GameManager.instance.inventaire.Contains("id_DUCK"));

            // The robot unlocks by score and comes before the snowman, so the tiles after it shift.
            GameManager.instance.bestScore = 640;
            // Selecting a tile rebuilds the list, and the rebuilt list takes the new best score of
            // 640 into account.
            tiles[1].OnItemSelectClicked();
            tiles = list();
            Assert.Equal("id_CAR", GameManager.instance.avatarIdText);
            Assert.Equal(shown.Concat(new[] { "id_ROBOT", "id_SNOWMAN" }), tiles.Select(t => t.AvatarID));
            // shown holds nine ids at indices 0 to 8, so the robot lands at index 9 and SNOWMAN
            // moves to 10.
            Assert.Equal("id_ROBOT_Inventory(Clone)", tiles[9].transform.Find("Avatar").GetChild(0).name);
            Assert.True(tiles[1].Selected);
            Assert.False(tiles[0].Selected);

            // The infos popup takes its name and description from DUCK's quest.
            tiles[2].OnItemShowInfos();
            InventoryQuestInfos infos = Popup("InventoryQuestInfos").GetComponent<InventoryQuestInfos>();
            Assert.Equal("Duck", infos.nameText.text);
            Assert.Equal(QuestManager.instance.GetQuestFromAvatarId("id_DUCK").GetComponent<Quest>().GetDescription(), infos.descriptionText.text);

            inventory.Dismiss();
            // Dismiss closes the inventory after a delay. After 0.8 s it is destroyed, and the
            // menu avatar shows the CAR prefab.
            World.Wait(0.8f);
            Assert.False(inventory);
            Assert.Equal("id_CAR_Inventory(Clone)", UIManager.instance.currentAvatar.transform.GetChild(0).name);
        });
    }

    /// <summary>
    /// One quest's whole life: drawn into one of 25 saved slots, validated by a persistent counter,
    /// rewarded when the menu shows, kept while it was validated today, and replaced once its
    /// validation date is old.
    /// </summary>
    [Fact]
    public void Quests_AreDrawnAndSaved_ValidatedFromGameData_RewardedAtTheMenu_ReplacedTheDayAfter()
    {
        World.Run(() =>
        {
            QuestManager quests = QuestManager.instance;
            // Each of the 25 slots holds a saved quest index; -1 stands for a missing key.
            Assert.All(Enumerable.Range(0, 25), i => Assert.NotEqual(-1, PlayerPrefs.GetInt("Saved_currentQuest_" + i, -1)));
            Quest first = quests.GetQuest(0);
            QuestSlot slot = quests.UISlots[0].GetComponent<QuestSlot>();
            Assert.Equal(first.GetDescription(), slot.description.text);
            Assert.Equal(first.GetProgressionTXT(), slot.progression.text);

            // The kill quest is searched for among all 25, wherever the draw placed it.
            Quest kills = Enumerable.Range(0, 25).Select(i => quests.GetQuest(i)).First(q => q is QuestKillXPlayer);
            // The quest for hours outside 8h-20h validates on its own at night.
            quests.CheckCurrentQuestResolved();
            // Nine kills leave the quest one short of its 10, and the tenth kill validates it.
            quests.IncrementPersistantCounter("kills", 9);
            Assert.False(kills.isAlreadyValidated());
            quests.IncrementPersistantCounter("kills", 1);
            Assert.True(kills.isAlreadyValidated());
            // The validation popup appears one frame later and is destroyed after three seconds.
            World.Frame();
            Transform popup = Popup("QuestValidPopup");
            Assert.Equal("Kill 10 players", popup.GetComponent<QuestValidPopup>().description.text);
            World.Wait(3.1f);
            Assert.False(popup);

            quests.DisplayQuestRecap();
            Assert.NotNull(Popup("QuestRecapPopup"));

            // ShowMenu pays out validated quests: the reward avatar is added to inventaire and the
            // avatar popup opens.
            GameManager.instance.ShowMenu();
            Assert.True(kills.HasBeenRewarded());
            Assert.Contains(kills.avatarReward, GameManager.instance.inventaire);
            Assert.True(GameManager.instance.avatarPopUp.activeSelf);

            UIManager.instance.OpenCloseMission();
            Assert.True(UIManager.instance.mission.GetComponent<Animator>().GetBool("open"));
            UIManager.instance.OpenCloseMission();
            Assert.False(UIManager.instance.mission.GetComponent<Animator>().GetBool("open"));

            // A quest validated today is kept by UpdateQuestsDatas.
            quests.UpdateQuestsDatas();
            Assert.Contains(kills, Enumerable.Range(0, 25).Select(i => quests.GetQuest(i)));
            // An old validation date makes the next update destroy the quest, which takes effect
            // one frame later.
            PlayerPrefs.SetString(kills.sId + "_validated", "01/01/2000");
            quests.UpdateQuestsDatas();
            World.Frame();
            Assert.False(kills);
            // The following update draws a new, unvalidated kill quest, and the kills counter
            // starts again at 0.
            quests.UpdateQuestsDatas();
            Quest redrawn = Enumerable.Range(0, 25).Select(i => quests.GetQuest(i)).First(q => q is QuestKillXPlayer);
            Assert.False(redrawn.isAlreadyValidated());
            Assert.Equal(0, quests.GetPersistantCounter("kills"));
        });
    }

    /// <summary>
    /// GameEnd(800, 3) earns 160 coins. The total 40 + 160 = 200 is saved at once, while the menu
    /// counter climbs toward it over about a second.
    /// </summary>
    [Fact]
    public void Coins_AreEarnedAtTheEndOfARoundAndCountedUp()
    {
        World.Run(() =>
        {
            GameManager.instance.coins = 40;
            GameManager.instance.GameEnd(800, 3);
            Assert.Equal("160 ", GameOver.instance.totalCoins.text);
            Assert.Equal(200, GameManager.instance.coins);
            Assert.Equal(200, PlayerPrefs.GetInt("coins"));
            World.Wait(0.5f);
            // int.Parse accepts the text's trailing space by default, and values below 1000 have
            // no inner spaces to trip it.
            int shown = int.Parse(UIManager.instance.NbCoinsTxt.text);
            // Half a second in, the counter is strictly between the old 40 and the new 200.
            Assert.InRange(shown, 41, 199);
            World.Wait(0.6f);
            Assert.Equal("200 ", UIManager.instance.NbCoinsTxt.text);
            Assert.Equal(160, (int)QuestManager.instance.GetData("GameEndCoins"));
        });
    }

    /// <summary>
    /// The shop popup's animator opens and closes, and the popup is destroyed 0.3 s after closing.
    /// </summary>
    [Fact]
    public void Shop_OpensAndCloses_BillingAnswersUnpaid_ARecordedPurchaseTurnsPremiumOn()
    {
        World.Run(() =>
        {
            UIManager.instance.ShowBoutique();
            Transform shop = Popup("BoutiquePopup");
            Assert.True(shop.GetComponent<Animator>().GetBool("open"));
            UIManager.instance.HideBoutique();
            Assert.False(shop.GetComponent<Animator>().GetBool("open"));
            World.Wait(0.3f);
            Assert.False(shop);

            IAPManager iap = World.Find<IAPManager>();
            // The stub declines the purchase, calls OnPurchaseFailure on a registered delegate and
            // restores nothing. Premium therefore stays off and the no-ads button stays visible.
            iap.BuyProductID("noads");
            iap.RestorePurchases();
            Assert.Contains("VoodooSauce: purchase noads declined", World.Log);
            Assert.False(VoodooSauce.IsPremium());
            Assert.True(UIManager.instance.noAds.activeSelf);

            // Because the stub declines every purchase, calling OnPurchaseComplete directly is the
            // only way to reach premium here.
            iap.OnPurchaseComplete("noads");
            Assert.True(VoodooSauce.IsPremium());
            Assert.False(UIManager.instance.noAds.activeSelf);
            // Loading and saving before the restart check that premium survives it and also sets
            // GameManager.noAds.
            GameManager.instance.LoadProgress();
            GameManager.instance.SaveProgress();
            World.Restart();
            Assert.True(VoodooSauce.IsPremium());
            Assert.True(GameManager.instance.noAds);
            // With no ads bought, the game-over screen hides its no-ads button.
            GameManager.instance.GameEnd(0, 0);
            Assert.False(GameOver.instance.btnNoAds.activeSelf);
        });
    }

    /// <summary>
    /// With 30 games counted before GameEnd, the rater opens 5.6 s later, and five stars lead to
    /// the store page. In the second run two stars lead to the review popup instead. Both paths
    /// stop the rater from showing again.
    /// </summary>
    [Fact]
    public void Rating_OpensAfterMoreThanThirtyGames_HighGradesGoToTheStore_LowOnesToTheReview()
    {
        World.Run(() =>
        {
            GameManager.instance.nbParties = 30;
            GameManager.instance.GameEnd(100, 0);
            World.Wait(5.6f);
            Assert.Equal(5, Dalmevan.UIRater.instance.starContainer.transform.childCount);
            Assert.True(Dalmevan.UIRater.instance.greyScale.activeSelf);

            // Closed and shown again: the new stars replace the old ones and are the ones lit.
            Dalmevan.UIRater.instance.Close();
            Dalmevan.Rater.instance.Show();
            World.Frame();
            Transform stars = Dalmevan.UIRater.instance.starContainer.transform;
            Assert.Equal(5, stars.childCount);
            Dalmevan.Rater.instance.SelectStar(5);
            Assert.All(stars.Cast<Transform>(), t => Assert.Equal("starOn", t.GetComponent<Image>().sprite.name));
            Assert.True(Dalmevan.UIRater.instance.rateButton.activeSelf);
            // Once the rating page has opened, this version counts as rated and ShouldShowRater
            // turns false.
            Dalmevan.Rater.instance.OpenRatingPage();
            Assert.Contains("market://details?id=com.example.game", World.Log);
            Assert.True(Dalmevan.Rater.HasAlreadyRatedThisVersion());
            Assert.False(GameManager.instance.ShouldShowRater());
        });

        World.Run(() =>
        {
            // GameEndProcess with 31 games brings the rater up after 0.6 s.
            GameManager.instance.nbParties = 31;
            GameManager.instance.GameEndProcess();
            World.Wait(0.6f);
            Dalmevan.Rater rater = Dalmevan.Rater.instance;
            // Two stars hide the rate button and open the review popup. The logged review then
            // shows the thanks popup.
            rater.SelectStar(2);
            Assert.False(Dalmevan.UIRater.instance.rateButton.activeSelf);
            Assert.True(rater.reviewPopup.activeSelf);
            rater.LogReview("too hard");
            Assert.True(rater.thankPopup.activeSelf);
            Assert.False(GameManager.instance.ShouldShowRater());
        });
    }

    [Fact]
    public void Sound_TheToggleIsSaved_SoundsAndMusicPlayWhenOn()
    {
        World.Run(() =>
        {
            // Sounds start disabled and Play starts nothing until the button is toggled. The
            // setting survives the restart at the end of this test.
            SoundManager sounds = SoundManager.Instance;
            Assert.False(sounds.SoundsEnabled);
            sounds.Play(PaperSoundsEnum.interface_openmenu);
            Assert.False(sounds.GetComponent<AudioSource>().isPlaying);

            UIManager.instance.soundButton.OnClick();
            Assert.True(sounds.SoundsEnabled);
            Assert.True(UIManager.instance.soundButton.onIcon.activeSelf);
            sounds.Play(PaperSoundsEnum.interface_openmenu);
            // GetComponent returns the first AudioSource on the object, and that source is the one
            // the checks below watch.
            AudioSource source = sounds.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Equal("interface_openmenu", source.clip.name);
            sounds.Stop(PaperSoundsEnum.interface_openmenu);
            Assert.False(source.isPlaying);

            // All four sources busy: a unique sound already playing is skipped and leaves the
            // reused source's sound playing.
            sounds.Play(PaperSoundsEnum.interface_openmenu);
            sounds.Play(PaperSoundsEnum.interface_closemenu);
            sounds.Play(PaperSoundsEnum.interface_buy_stuff);
            sounds.Play(PaperSoundsEnum.interface_barfill);
            // Stopping openmenu frees the first source, which endgame then takes.
            sounds.Stop(PaperSoundsEnum.interface_openmenu);
            sounds.Play(PaperSoundsEnum.interface_endgame);
            sounds.Play(PaperSoundsEnum.interface_closemenu, new SoundManager.Parameters { unique = true });
            Assert.Equal("interface_endgame", source.clip.name);
            Assert.True(source.isPlaying);

            // Music switches from menuMusic to gameMusic when the round starts and stays unmuted
            // while sound is on.
            AudioSource music = MusicManager.instance.GetComponent<AudioSource>();
            Assert.Equal("menuMusic", music.clip.name);
            Assert.True(music.isPlaying);
            World.Play();
            Assert.Equal("gameMusic", music.clip.name);
            Assert.False(music.mute);

            World.Restart();
            Assert.True(SoundManager.Instance.SoundsEnabled);
        });
    }

    [Fact]
    public void CheatCodes_TypedAsTheNicknameUnlockTheirFeature()
    {
        World.Run(() =>
        {
            // Each code is typed into the nickname field and takes effect when CheckCheatCodes
            // runs.
            InputField nickname = GameObject.Find("Nickname").GetComponent<InputField>();
            nickname.text = "Hardmodedominiqueestleplusbeau";
            GameManager.instance.CheckCheatCodes();
            // The hard-mode code shows both the hard and the insane buttons.
            Assert.True(UIManager.instance.buttonHard.activeSelf);
            Assert.True(UIManager.instance.buttonInsane.activeSelf);

            Assert.False(UIManager.instance.missionNew.activeSelf);
            nickname.text = "RerollMissionsPatPasDeCafe";
            GameManager.instance.CheckCheatCodes();
            Assert.True(UIManager.instance.missionNew.activeSelf);
            // The reroll code shows the new-missions badge with a count of 25.
            Assert.Equal("25", UIManager.instance.missionNew.GetComponentInChildren<Text>().text);

            nickname.text = "Changemixpanelid25";
            GameManager.instance.CheckCheatCodes();
            Assert.Equal(25, PlayerPrefs.GetInt("mixpanelGeneratedID"));

            // The lowercase spelling is expected to change nothing, so the id stays 25.
            nickname.text = "changemixpanelid5";
            GameManager.instance.CheckCheatCodes();
            Assert.Equal(25, PlayerPrefs.GetInt("mixpanelGeneratedID"));
        });
    }

    [Fact]
    public void Challenges_APopupStartsOne_CompletionCountsForQuests_FailureReturnsToTheMenu()
    {
        // A saved slot puts another quest before the challenge quest.
        World.BeforeStart = () => PlayerPrefs.SetInt("Saved_currentQuest_0", 1);
        World.Run(() =>
        {
            // The popup is asked for twice, yet only one copy may exist under menuOverCrossPromo.
            UIManager.instance.ShowChallengePopup();
            UIManager.instance.ShowChallengePopup();
            World.Frame();
            Transform over = UIManager.instance.menuOverCrossPromo.transform;
            ChallengeUI popup = over.Find("ChallengePopup(Clone)").GetComponent<ChallengeUI>();
            Assert.Single(over.Cast<Transform>(), t => t.name == "ChallengePopup(Clone)");
            Assert.Equal("Kill 3 players", popup.description.text);

            // Play starts the challenge round with a human player.
            popup.Play();
            World.Frame();
            Assert.True(GameManager.instance.isOnChallenge);
            Assert.NotNull(World.Human);
            for (int i = 1; i <= 3; i++)
            {
                // Three kills finish the challenge and validate the challenge quest. Quest_kills
                // stays 0, so kills made in a challenge do not count toward the kills quest.
                GameManager.instance.UpdateKill(i);
            }
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_challenges_unlocked"));
            Assert.Equal("Complete 1 challenges", Popup("QuestValidPopup").GetComponent<QuestValidPopup>().description.text);
            Assert.Equal(0, PlayerPrefs.GetInt("Quest_kills"));
            Assert.Contains("Challenge unlocked", World.Log);
            // A finished challenge returns to the menu after about a second without showing the
            // game-over screen.
            World.Wait(1.1f);
            Assert.False(World.Human);
            Assert.False(GameManager.instance.isOnChallenge);
            Assert.True(UIManager.instance.menu.activeSelf);
            Assert.False(GameOver.instance.gameOver.activeSelf);

            // With no rewarded video, the crash is final and the challenge fails.
            VoodooSauce.rewardedVideoAvailable = false;
            ChallengeManager.instance.StartChallenge();
            World.Frame();
            Player p = World.Human;
            World.Crash();
            Assert.True(p.died);
            World.Wait(1.1f);
            Assert.False(GameManager.instance.isOnChallenge);
            Assert.True(UIManager.instance.menu.activeSelf);
            // After the Kill 3 players challenge won above, the failure leaves challengeIndex at 1
            // and the next challenge at Kill 5 players.
            Assert.Equal(1, PlayerPrefs.GetInt("challengeIndex"));
            Assert.Equal("Kill 5 players", ChallengeManager.instance.GetNextChallenge().description);
        }, 0);
    }

    [Fact]
    public void Sdk_AnalyticsGdprCrossPromoAndRemoteSettings()
    {
        World.Run(() =>
        {
            // The restart carries the saved nbParties of 5 into VoodooSauce_GameCount.
            PlayerPrefs.SetInt("nbParties", 5);
            World.Restart(0);
            Assert.Equal(5, PlayerPrefs.GetInt("VoodooSauce_GameCount"));
            Assert.True(UIManager.instance.GDPRButton.activeSelf);
            // The stub's ShowGDPRSettings only logs a line; it never calls onClose.
            GameManager.instance.OpenGDPR();
            Assert.Contains("VoodooSauce: GDPR settings", World.Log);
            World.Wait(0.3f);
            Assert.Contains("VoodooSauce: show cross-promo", World.Log);

            // Values set in RemoteSettings are read back through GameManager's properties.
            RemoteSettings.Set("InterstitialMinNbGame", 7);
            RemoteSettings.Set("RewardedVideoMinGameTime", 20f);
            Assert.Equal(7, GameManager.instance.InterstitialMinNbGame);
            Assert.Equal(20f, GameManager.instance.RewardedVideoMinGameTime);

            Player p = World.Play();
            Assert.Contains("VoodooSauce: hide cross-promo", World.Log);
            Assert.Contains("VoodooSauce: game started", World.Log);
            // Unlike in the ExtraLife test, no extra-life offer comes before the death here.
            World.Crash();
            Assert.True(p.died);
            World.Wait(5.1f);
            // The stub writes the bool as True and appends the properties after the score, so
            // checking for this prefix with Contains is enough.
            Assert.Contains("VoodooSauce: game finished, complete: True, score: 9", World.Log);
        }, 0);
    }

    [Fact]
    public void LeaderboardAndGallery_AreRequestedFromTheHost()
    {
        World.Run(() =>
        {
            // Neither scene is in the build, so each request only logs an error, and the
            // GameManager stays in the scene.
            GameManager.instance.ShowLeaderboard();
            UIManager.instance.OpenGallery();
            World.Frame();
            Assert.Contains("Scene 'Scenes/Leaderboard' is not in the build", World.Log);
            Assert.Contains("Scene '2' is not in the build", World.Log);
            Assert.NotNull(World.Find<GameManager>());
        });
    }

    [Fact]
    public void Haptics_TheDemoTriggersFeedback_VibrationsAreSpacedBySeconds()
    {
        World.Run(() =>
        {
            // A typed command drives the demo's GUI button, which logs the Success feedback.
            Commands.Execute("gui Trigger Success");
            Assert.Contains("Haptic feedback: Success", World.Log);

            World.Wait(1.5f);
            // Two strong vibrations in a row count once, because the second comes too soon. Of the
            // two custom calls with 0.5, made 0.6 s apart, exactly one adds a vibration, so the
            // count reaches 2.
            VibrationUtils.StrongVibrate();
            VibrationUtils.StrongVibrate();
            Assert.Equal(1, Handheld.vibrateCount);
            VibrationUtils.VibrateWithCustomMax(0.5f);
            World.Wait(0.6f);
            VibrationUtils.VibrateWithCustomMax(0.5f);
            Assert.Equal(2, Handheld.vibrateCount);
        });
    }

    [Fact]
    public void Helpers_PathsNumbersSoundsPulsesGradientScreenAndAvatarPopup()
    {
        Assert.Equal(Path.Combine("a", "b", "c"), PathTools.Combine("a", "b", "c"));
        // ExtractFolder keeps everything up to and including the last slash, and returns a path
        // without any slash unchanged.
        Assert.Equal("aaa/bbb/", PathTools.ExtractFolder("aaa/bbb/ccc.txt"));
        Assert.Equal("aaa", PathTools.ExtractFolder("aaa"));
        // Digits are grouped by three with spaces, and the text ends in a space, zero included.
        Assert.Equal("1 234 567 ", Dalmevan.Utils.IntToStringSpecial(1234567));
        Assert.Equal("0 ", Dalmevan.Utils.IntToStringSpecial(0));

        // The aspect is set before the scene starts, so the camera and canvas are sized for a 0.45
        // screen: an orthographic size of 15 * 1.214 and a canvas scale of 0.85.
        World.BeforeStart = () => Camera.main.aspect = 0.45f;
        World.Run(() =>
        {
            Assert.Same(Scenes.Sounds, SoundParameters.Get());
            Assert.Equal(31, SoundParameters.Get().GetSources().Length);
            Assert.Equal(15 * 1.214f, Camera.main.orthographicSize, 3);
            Assert.Equal(0.85f, Camera.main.GetComponent<IPhoneXScript>().canvasContent.localScale.x, 3);

            Color top, bottom;
            ColorUtility.TryParseHtmlString("#FFFBDB", out top);
            ColorUtility.TryParseHtmlString("#ABF8E3", out bottom);
            // The background mesh has four vertex colours that alternate between top and bottom.
            Assert.Equal(new[] { top, bottom, top, bottom }, World.Find<Background>().GetComponent<MeshFilter>().mesh.colors);

            Transform pulsing = World.Find<AnimPlayer>().transform;
            Transform button = World.Find<ButtonAnim>().transform;
            List<float> scales = new List<float>();
            float buttonPeak = 0;
            // 180 frames sample the pulse. It peaks at 1.05 and falls back to 1 after the peak,
            // and the button's y scale also peaks at 1.05.
            for (int f = 0; f < 180; f++)
            {
                World.Frame();
                scales.Add(pulsing.localScale.x);
                buttonPeak = Mathf.Max(buttonPeak, button.localScale.y);
            }
            int peak = scales.IndexOf(scales.Max());
            Assert.Equal(1.05f, scales[peak], 3);
            Assert.Equal(1f, scales.Skip(peak).Min(), 3);
            Assert.Equal(1.05f, buttonPeak, 3);

            // Two avatars are queued: CAR first, then DUCK after the first dismiss. OK stays
            // disabled for the first 0.5 s, and the popup hides after the last one is dismissed.
            GameManager.instance.AddAvatar(new List<string> { "id_CAR", "id_DUCK" });
            AvatarPopUp popup = GameManager.instance.avatarPopUpScript;
            Assert.Equal("Car", popup.nameText.text);
            Assert.False(popup.okButton.interactable);
            World.Wait(0.5f);
            Assert.True(popup.okButton.interactable);
            popup.Dismiss();
            World.Wait(0.5f);
            Assert.Equal("Duck", popup.nameText.text);
            World.Wait(0.5f);
            popup.Dismiss();
            World.Wait(0.5f);
            Assert.False(GameManager.instance.avatarPopUp.activeSelf);
        });
    }
}
