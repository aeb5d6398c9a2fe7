/*
 * Each test starts the scene with World.Run and steers it with World helpers: frames, timed waits,
 * crashes and typed commands. It then checks the managers' singletons, the saved PlayerPrefs and
 * the UI. The VoodooSauce stub's two public fields choose the ad answers: rewardedVideoAvailable
 * decides whether a crash offers an extra life, and rewardedVideoWatchedToEnd is what the
 * rewarded-video callback receives. Lines written by the stub start with "VoodooSauce: " and are
 * read back from World.Log. Scores and best scores count cells of the 6400-cell map checked in the
 * first test, and the percentages shown on screen are taken against that count.
 */
using System;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the design notes, each through the example's scene.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A first launch shows the tutorial with no GameManager in the scene. One upward swipe and one
    /// frame replace it with the game and store hasSeenTuto as 1. The second half edits the
    /// progress, saves it and restarts, so SaveProgress and the menu's reading of the saved values
    /// are checked together.
    /// </summary>
    [Fact]
    public void Start_FirstLaunchGoesThroughTheTutorialThenTheMenuShowsTheSavedProgress()
    {
        // LANGUAGE belongs to the whole process, so the old value is kept here and put back in the
        // finally block. Without that, the French setting would reach later tests that run in the
        // same process.
        string language = Environment.GetEnvironmentVariable("LANGUAGE");
        Environment.SetEnvironmentVariable("LANGUAGE", "fr");
        try
        {
            World.Run(() =>
            {
                Assert.NotNull(World.Find<TutoManager>());
                Assert.Null(World.Find<GameManager>());
                Commands.Execute("swipe up");
                World.Frame();
                Assert.Null(World.Find<TutoManager>());
                Assert.Equal(1, PlayerPrefs.GetInt("hasSeenTuto"));
                // Every percentage below rests on this count: a best score of 640 out of 6400
                // cells shows as 10.00% and fills the bar to 0.1.
                Assert.Equal(6400, CellManager.instance.cellsList.Count);
                // 2 * 6400 + 324 = 13124 children are expected under TileContainer.
                Assert.Equal(2 * 6400 + 324, GameObject.Find("TileContainer").transform.childCount);
                Assert.Equal("French", LeanLocalization.CurrentLanguage);
                Assert.Equal(20, GameManager.instance.GetPlayers().Count);
                // A quest index must already be saved in slot 0; -1 is only the fallback GetInt
                // returns when the key is missing.
                Assert.True(PlayerPrefs.GetInt("Saved_currentQuest_0", -1) >= 0);

                GameManager.instance.savedNickname = "Bob";
                GameManager.instance.bestScore = 640;
                GameManager.instance.coins = 1500;
                GameManager.instance.avatarIdText = "id_DUCK";
                GameManager.instance.SaveProgress();
                // hasSeenTuto is now 1, so after the restart the menu comes up instead of the
                // tutorial.
                World.Restart();
                Assert.Null(World.Find<TutoManager>());
                Assert.True(UIManager.instance.menu.activeSelf);
                Assert.Equal("Bob", GameObject.Find("Nickname").GetComponent<InputField>().text);
                Assert.Equal("10.00%", UIManager.instance.highScoreText.text);
                // Coins use the format MenuJobTests expects from IntToStringSpecial, with spaces
                // between groups of three digits and a trailing space.
                Assert.Equal("1 500 ", UIManager.instance.NbCoinsTxt.text);
            Assert.True(UIManager.instance.coinMenu.activeSelf);
                // The avatar's prefab is the last child of currentAvatar, under the (Clone) suffix
                // Unity gives instantiated copies.
                Assert.Equal("id_DUCK_Inventory(Clone)", UIManager.instance.currentAvatar.transform.GetChild(UIManager.instance.currentAvatar.transform.childCount - 1).name);
                Assert.Equal(0.1f, UIManager.instance.buttonNormal.transform.Find("Barre").GetComponent<RectTransform>().anchorMax.x, 3);
            }, -1, false);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANGUAGE", language);
        }
    }

    /// <summary>
    /// One whole round runs here. The nickname typed in the menu becomes the player's name, a crash
    /// ends the round, and after the interstitial the menu returns with the best score and the
    /// quest counters saved.
    /// </summary>
    [Fact]
    public void Round_PlaysFromStartToTheMenuAndSavesTheBestScore()
    {
        World.Run(() =>
        {
            // Without a rewarded video the crash ends the round at once. With the stub's default
            // of true, the ExtraLife test gets an extra-life offer instead.
            VoodooSauce.rewardedVideoAvailable = false;
            GameObject.Find("Nickname").GetComponent<InputField>().text = "Bob";
            Player p = World.Play();
            Assert.Equal("Bob", p.name);
            Transform recap = UIManager.instance.Canvas.transform.Find("QuestRecapPopup(Clone)");
            // A Unity object converts to false once it is destroyed, so recap later also shows
            // that the crash removed the popup.
            Assert.True(recap);
            Assert.False(UIManager.instance.menu.activeSelf);
            World.Loop();
            Assert.Equal(21, p.score);
            GameManager.instance.UpdateScore();
            Assert.Equal("Bob", GameManager.instance.playersScoreSlot[0].GetComponent<ScoreSlot>().nicknameText.text);
            // 21 of 6400 cells is 0.328%; the expected text 0.32% is that value cut, not rounded,
            // to two decimals.
            Assert.Equal("0.32%", GameManager.instance.scoreSlotPlayer.GetComponent<ScoreSlot>().pointsText.text);

            World.Crash();
            Assert.True(p.died);
            Assert.True(GameOver.instance.gameOver.activeSelf);
            Assert.False(recap);
            Assert.Equal(3, GameManager.instance.coins);
            // The stub's ShowInterstitial logs a line and calls back at once, so the menu is
            // already back when the wait ends.
            World.Wait(5.6f);
            Assert.Contains("VoodooSauce: interstitial", World.Log);
            Assert.True(UIManager.instance.menu.activeSelf);
            Assert.False(GameOver.instance.gameOver.activeSelf);
            // The saved best score is this round's 21 cells, and nbParties counts this first
            // round.
            Assert.Equal(21, PlayerPrefs.GetInt("bestScore"));
            Assert.Equal(1, PlayerPrefs.GetInt("nbParties"));
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_DayPlayed"));
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_wall_death"));
            Assert.Equal(12, PlayerPrefs.GetInt("Quest_score"));
        }, 0);
    }

    /// <summary>
    /// The first run lets the bots play on their own. The second spawns them one at a time to check
    /// how skins are handed out.
    /// </summary>
    [Fact]
    public void Bots_RoamCaptureDieAndComeBack_NoneInInsaneMode()
    {
        World.Run(() =>
        {
            World.Wait(10);
            var bots = GameManager.instance.GetPlayers();
            int count = bots.Count;
            // After ten seconds there are 20 bots, never more than nbBot, and at least one of them
            // owns more than 9 cells.
            Assert.True(count <= GameManager.instance.nbBot);
            Assert.Equal(20, bots.Count);
            Assert.Contains(bots, b => b.score > 9);
            GameManager.instance.UpdateScore();
            Assert.Single(bots, b => b.crown.activeSelf);
            // The number of bots wearing a skin never goes past nbBotsWithSkinTarget.
            Assert.True(bots.Count(b => b.avatar != string.Empty) <= GameManager.instance.nbBotsWithSkinTarget);

            // Only a bot spawned after the death can have an id above lastId. The later check
            // therefore proves that a replacement came, not that a survivor remained.
            int lastId = bots.Max(b => b.playerId);
            Player dead = bots[0];
            dead.Die(true, true);
            World.Frame();
            // Die(true, true) followed by one frame destroys the bot, and no cell keeps its id
            // afterwards.
            Assert.False(dead);
            Assert.DoesNotContain(dead, GameManager.instance.GetPlayers());
            Assert.DoesNotContain(CellManager.instance.cellsList, c => c.owner == dead.playerId);
            World.Wait(3.1f);
            Assert.Contains(GameManager.instance.GetPlayers(), b => b.playerId > lastId);

            // After the switch to insane mode, the bots are expected to be gone within six
            // seconds.
            ModeManager.instance.ChangeMode(ModeManager.INSANE_MODE, true);
            World.Wait(6);
            Assert.Empty(GameManager.instance.GetPlayers());
        });

        // A bot drawn without an avatar leaves the skin for a later bot.
        World.Run(() =>
        {
            GameManager game = GameManager.instance;
            game.nbBot = 1;
            Player bot = null;
            // The loop is capped at 200 draws, so a run in which every bot gets a skin fails on
            // the assertions instead of looping forever.
            for (int i = 0; i < 200 && (bot == null || bot.avatar != string.Empty); i++)
            {
                // The previous bot is killed first, so the map holds a single bot and
                // GetPlayers()[0] is the one just spawned.
                if (bot)
                {
                    bot.Die(true, true);
                    World.Frame();
                }
                game.SpawnBots(1);
                World.Frame();
                bot = game.GetPlayers()[0];
            }
            Assert.Equal(string.Empty, bot.avatar);
            Assert.Equal(0, game.nbBotsWithSkinCounter);
        }, 0);
    }

    /// <summary>
    /// With the stub's defaults (a video is available and is watched to the end), the first crash
    /// offers an extra life. The player is not dead until that offer is answered.
    /// </summary>
    [Fact]
    public void ExtraLife_AWatchedVideoRespawnsTheHuman_ADeclinedOneEndsTheRound()
    {
        World.Run(() =>
        {
            Player p = World.Play();
            World.Loop();
            World.Crash();
            Assert.True(UIManager.instance.extraLifeBackground.activeSelf);
            Assert.False(p.died);

            // The stub calls back at once with rewardedVideoWatchedToEnd, which is true here.
            AdManager.instance.ShowRewardedVideo();
            World.Wait(1.1f);
            Assert.False(UIManager.instance.extraLifeBackground.activeSelf);
            Assert.True(p.extraLifeUsed);
            // The respawn puts the player back on one of its own cells, and its score stays at 21.
            Assert.Contains(CellManager.instance.GetCell(p.currentCellId), p.ownedCells);
            Assert.Equal(21, p.score);

            // The extra life has been used, so a second crash ends the round.
            World.Crash();
            Assert.True(p.died);
            Assert.True(GameOver.instance.gameOver.activeSelf);
        }, 0);

        World.Run(() =>
        {
            // The stub now reports the video as skipped, so the offer turns into game over after
            // one frame.
            VoodooSauce.rewardedVideoWatchedToEnd = false;
            Player p = World.Play();
            World.Crash();
            AdManager.instance.ShowRewardedVideo();
            World.Frame();
            Assert.True(p.died);
            Assert.True(GameOver.instance.gameOver.activeSelf);
        }, 0);
    }

    /// <summary>
    /// The player is given the whole map. The victory popup appears on the camera within 3.1
    /// seconds, and three seconds later the round ends showing 100.
    /// </summary>
    [Fact]
    public void FullCoverage_ShowsTheVictoryPopupAndEndsTheRoundAfterThreeSeconds()
    {
        World.Run(() =>
        {
            Player p = World.Play();
            // Cells the player already owns are skipped, so ownedCells gets no duplicates and its
            // count equals the 6400 cells.
            foreach (Cell c in CellManager.instance.cellsList.Where(c => c.owner != p.playerId))
            {
                c.Capture(p.playerId, p.color, true);
                p.ownedCells.Add(c);
            }
            p.score = p.ownedCells.Count;
            World.Wait(3.1f);
            Assert.NotNull(Camera.main.transform.Find("PopupGameFinished(Clone)"));
            Assert.False(p.died);
            World.Wait(3);
            Assert.True(p.died);
            Assert.True(GameOver.instance.gameOver.activeSelf);
            Assert.Equal("100", GameOver.instance.score.text);
        }, 0);
    }

    /// <summary>
    /// Control 0 is swipe and 2 is the left pad. The chosen control survives World.Restart(0).
    /// </summary>
    [Fact]
    public void Controls_TheMenuSavesSwipeRightPadOrLeftPad()
    {
        World.Run(() =>
        {
            GameManager.instance.ShowControlMenu();
            Assert.True(UIManager.instance.swipeContainer.transform.Find("Selected").gameObject.activeSelf);
            UIManager.instance.ChangeControl(2);
            Assert.True(UIManager.instance.leftPadContainer.transform.Find("Selected").gameObject.activeSelf);
            Assert.False(UIManager.instance.swipeContainer.transform.Find("Selected").gameObject.activeSelf);
            World.Restart(0);
            Assert.Equal(2, GameManager.instance.GetControl());

            Player p = World.Play();
            Assert.True(UIManager.instance.controlLeft.activeSelf);
            // With the pad active, a swipe leaves the direction at -1, while Turn still changes
            // it.
            Commands.Execute("swipe up");
            Assert.Equal(-1, p.currentDirection);
            CellManager.instance.Turn(CellManager.TOP);
            Assert.Equal(CellManager.TOP, p.currentDirection);

            // Once control is back on swipe, swiping steers the player again.
            GameManager.instance.ChangeControl(0);
            Commands.Execute("swipe left");
            Assert.Equal(CellManager.LEFT, p.currentDirection);
        });
    }

    /// <summary>
    /// Hard mode needs a normal best score of 6400, which is the whole map; insane mode needs
    /// bestScore_hard at 6400.
    /// </summary>
    [Fact]
    public void Modes_UnlockAtFullBestScore_AndAChangeRestartsTheMapAndTheMenu()
    {
        World.Run(() =>
        {
            Assert.False(ModeManager.instance.CanAccessMode(ModeManager.HARD_MODE));
            // Pressing a locked mode's button keeps the normal mode and the normal background.
            ModeManager.instance.OnModeButton(ModeManager.HARD_MODE);
            Assert.Equal(ModeManager.NORMAL_MODE, ModeManager.GetMode());
            Assert.Equal("fondNormal", UIManager.instance.menuBackground.GetComponent<Image>().sprite.name);

            GameManager.instance.bestScore = 6400;
            GameManager.instance.SaveProgress();
            Player[] before = GameManager.instance.GetPlayers().ToArray();
            // The button is pressed twice in a row. The checks that follow cover both presses: no
            // exception in the log, and every owned cell belongs to a player that still exists.
            ModeManager.instance.OnModeButton(ModeManager.HARD_MODE);
            ModeManager.instance.OnModeButton(ModeManager.HARD_MODE);
            World.Wait(1);
            Assert.DoesNotContain("Exception", World.Log);
            Assert.All(CellManager.instance.cellsList.Where(c => c.owner != 0), c => Assert.NotNull(GameManager.instance.GetPlayerById(c.owner)));
            Assert.Equal(ModeManager.HARD_MODE, ModeManager.GetMode());
            // A bot from before the change is gone, which shows the players were replaced.
            Assert.DoesNotContain(before[1], GameManager.instance.GetPlayers());
            Assert.Equal("fondHard", UIManager.instance.menuBackground.GetComponent<Image>().sprite.name);
            Assert.False(UIManager.instance.buttonHard.transform.Find("Lock").gameObject.activeSelf);
            Assert.True(UIManager.instance.buttonInsane.transform.Find("Lock").gameObject.activeSelf);
            Assert.False(ModeManager.instance.CanAccessMode(ModeManager.INSANE_MODE));

            // No SaveProgress is called here; setting the field alone is enough to open insane
            // mode.
            GameManager.instance.bestScore_hard = 6400;
            Assert.True(ModeManager.instance.CanAccessMode(ModeManager.INSANE_MODE));
        });
    }

    /// <summary>
    /// With avatarQuests off, ShowInventoryPopup is expected to open the coin store
    /// (InventoryController). The quest inventory test in MenuJobTests leaves the flag untouched
    /// and gets InventoryQuestController instead.
    /// </summary>
    [Fact]
    public void AvatarStore_ShowsTilesSelectsAndBuysWithCoins()
    {
        World.Run(() =>
        {
            GameManager.instance.ABTests.avatarQuests = false;
            UIManager.instance.ShowInventoryPopup();
            World.Frame();
            InventoryController store = InventoryController.instance;
            // strip reads the active tiles again on each call, because a click can rebuild them.
            // Comparing childCount with count shows that a rebuild adds no children.
            Func<InventoryItemController[]> strip = () => store.MyPanel.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<InventoryItemController>()).Where(c => c != null).ToArray();
            int count = store.MyPanel.childCount;
            InventoryItemController[] tiles = strip();
            // The expected order is id_RANDCOLOR first, then the owned avatars in inventaire
            // order, then the robot, which is for sale.
            Assert.Equal(new[] { "id_RANDCOLOR" }.Concat(GameManager.instance.inventaire).Concat(new[] { "id_ROBOT" }), tiles.Select(t => t.AvatarID));
            Assert.True(tiles[0].Selected);
            tiles[1].OnItemSelectClicked();
            tiles = strip();
            Assert.Equal(count, store.MyPanel.childCount);
            Assert.Equal(GameManager.instance.avatarIdText, tiles[1].AvatarID);
            Assert.True(tiles[1].Selected);
            Assert.False(tiles[0].Selected);

            InventoryItemController robot = tiles.Last();
            Assert.True(robot.IsLocked);
            // Buying asks for confirmation first. With too few coins, OK buys nothing and opens
            // the shop popup.
            robot.OnAddButtonClicked();
            Assert.True(robot.ConfirmationPanelVisible);
            robot.OnOkButtonClicked();
            World.Frame();
            Assert.DoesNotContain("id_ROBOT", GameManager.instance.inventaire);
            Assert.True(UIManager.instance.Canvas.transform.Find("BoutiquePopup(Clone)").GetComponent<Animator>().GetBool("open"));

            // 1200 coins minus the robot's price leaves 200 saved, so the robot costs 1000.
            GameManager.instance.coins = 1200;
            robot.OnOkButtonClicked();
            Assert.Contains("id_ROBOT", GameManager.instance.inventaire);
            Assert.Equal(200, PlayerPrefs.GetInt("coins"));
            tiles = strip();
            Assert.Equal(count, store.MyPanel.childCount);
            // The robot is now in inventaire, so the list is id_RANDCOLOR followed by the
            // inventory, with no tile left for sale.
            Assert.Equal(new[] { "id_RANDCOLOR" }.Concat(GameManager.instance.inventaire), tiles.Select(t => t.AvatarID));
            robot = tiles.Last();
            Assert.False(robot.Purchasable);
            robot.OnItemSelectClicked();
            Assert.Equal("id_ROBOT", GameManager.instance.avatarIdText);
            Assert.True(strip().Last().Selected);
        });
    }
}
