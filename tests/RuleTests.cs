/*
 * Runs each game rule end to end inside World.Run on the shared singletons GameManager,
 * CellManager and QuestManager, so every test first sets the state it then checks. The static
 * helpers place a disabled bot, give cells to a player, lay trail pieces and fetch the live quest
 * of a given type. Cell ids map to grid coordinates as x + y*80. The tests compare coordinates
 * with 40 to choose offsets and directions that point toward the board's centre, which keeps every
 * step on the grid.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: capture and its scans, death and kills, the bots' hunt, quest
/// validation and replacement, the day streak, coin sums, the rating prompt, best scores by mode
/// and saving.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Sets nbBot and spawns one bot, then runs a frame so it exists before searching. Disabling
    /// the Player component stops its Unity updates, so the bot moves only when a test moves it.
    /// </summary>
    static Player Bot()
    {
        GameManager.instance.nbBot = 2;
        GameManager.instance.SpawnBots(1);
        World.Frame();
        // The first player whose isPlayer is false is the bot, since only the human and this bot
        // are present.
        Player bot = GameManager.instance.GetPlayers().First(p => !p.isPlayer);
        bot.enabled = false;
        return bot;
    }

    /// <summary>
    /// Returns the cell dx columns and dy rows away from cellId, with no bounds check. For example,
    /// cell (10,5) with dx 2 and dy 1 gives 12 + 6*80 = 492.
    /// </summary>
    static Cell Offset(int cellId, int dx, int dy)
    {
        CellCoord c = CellManager.instance.ConvertIDToCellCoord(cellId);
        return CellManager.instance.GetCell(c.x + dx + (c.y + dy) * 80);
    }

    /// <summary>
    /// Each cell is captured on the grid and also added to ownedCells, so later captures and Reset
    /// see the same set.
    /// </summary>
    static void Own(Player p, params Cell[] cells)
    {
        foreach (Cell c in cells)
        {
            c.Capture(p.playerId, p.color, true);
            p.ownedCells.Add(c);
        }
    }

    /// <summary>
    /// Releases every owned cell and empties the list, clearing whatever the player held before a
    /// test lays out its own cells.
    /// </summary>
    static void Reset(Player p)
    {
        foreach (Cell c in p.ownedCells)
        {
            c.Release();
        }
        p.ownedCells.Clear();
    }

    /// <summary>
    /// Spawns a pooled trail piece on the cell with direction dir, stamps the cell with the owner's
    /// id and records the piece in tailGoList, as for a trail the owner left while moving.
    /// </summary>
    static void LayTrail(Player owner, Cell cell, int dir)
    {
        GameObject piece = SimplePool.Spawn(GameManager.instance.trailPrefab, cell.position, Quaternion.identity);
        piece.GetComponent<Trail>().Lay(cell.id, dir);
        cell.playerId = owner.playerId;
        owner.tailGoList.Add(piece);
    }

    /// <summary>
    /// Looks through quest slots 0 to 24 for the first quest of type T. First throws if no such
    /// quest is active.
    /// </summary>
    static Quest Current<T>()
    {
        return Enumerable.Range(0, 25).Select(i => QuestManager.instance.GetQuest(i)).First(q => q is T);
    }

    [Fact]
    public void Capture_TakesEnclosedRivalCells_ARivalLeftWithNoneDies_AnOpenRegionTakesNothing()
    {
        World.Run(() =>
        {
            Player p = World.Play();
            Player bot = Bot();
            CellCoord c = CellManager.instance.ConvertIDToCellCoord(p.currentCellId);
            // dx and dy point toward the centre, so the three bot cells below sit diagonally
            // beyond the human, inside the loop it closes.
            int dx = c.x < 40 ? 1 : -1, dy = c.y < 40 ? 1 : -1;
            Reset(bot);
            // The bot's start cells are released, so these three cells are all it owns.
            Own(bot, Offset(p.currentCellId, 2 * dx, dy), Offset(p.currentCellId, dx, 2 * dy), Offset(p.currentCellId, 2 * dx, 2 * dy));
            World.Loop();
            Assert.Equal(21, p.score);
            // Taking all three cells leaves the bot with none, so it is destroyed, and a destroyed
            // Unity object compares false.
            Assert.False(bot);
            Assert.Equal(3, PlayerPrefs.GetInt("Quest_stealedZones"));
            Assert.Equal(12, PlayerPrefs.GetInt("Quest_score"));
            Assert.Equal(3, (int)QuestManager.instance.GetData("NbTurnTail"));

            Cell edge = CellManager.instance.GetCell(0);
            // Scanning from corner cell 0 captures nothing, and the human's count stays at the 21
            // cells taken by the loop.
            Assert.False(CellManager.instance.ScanForExitFromCell(edge, p.playerId, p.color, -1));
            Assert.False(edge.captured);
            Assert.Equal(21, p.ownedCells.Count);
        }, 0);
    }

    [Fact]
    public void Kills_ARivalsTrailKillsTheRival_OwnTrailKillsTheHuman()
    {
        World.Run(() =>
        {
            Player p = World.Play();
            Player bot = Bot();
            // With the crown on, the kill also counts toward the KingSlayer data.
            bot.crown.SetActive(true);
            CellCoord c = CellManager.instance.ConvertIDToCellCoord(p.currentCellId);
            // h points toward the centre, so three steps along it stay on the grid and cross the
            // bot's trail at cut.
            int h = c.x < 40 ? CellManager.RIGHT : CellManager.LEFT;
            Cell cut = Offset(p.currentCellId, h == CellManager.RIGHT ? 3 : -3, 0);
            LayTrail(bot, cut, CellManager.TOP);

            World.Walk(h, h, h);
            Assert.False(bot);
            Assert.Equal(1, p.kill);
            Assert.Equal("1", GameManager.instance.killCounterText.text);
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_kills"));
            Assert.Equal(1, (int)QuestManager.instance.GetData("KingSlayer"));
            // After the kill, the cut cell carries the human's id as a trail cell.
            Assert.Equal(p.playerId, cut.playerId);

            // With no rewarded video, the death below goes straight to the game-over screen.
            VoodooSauce.rewardedVideoAvailable = false;
            int v = c.y < 40 ? CellManager.DOWN : CellManager.TOP;
            // The walk goes one step along v, back against h, then back against v, ending on the
            // human's own trail.
            World.Walk(v, (h + 2) % 4, (v + 2) % 4);
            Assert.True(p.died);
            Assert.True(GameOver.instance.gameOver.activeSelf);
            // Death leaves no cell holding the human's id as trail or owner.
            Assert.DoesNotContain(CellManager.instance.cellsList, cell => cell.playerId == p.playerId || cell.owner == p.playerId);
        }, 0);
    }

    [Fact]
    public void Bots_HuntTheHumansTrailOnceTheyHoldMoreThanTenCells_AndKeepATurnAwayFromTheirOwnTrail()
    {
        World.Run(() =>
        {
            Player p = World.Play();
            Player bot = Bot();
            CellCoord c0 = CellManager.instance.ConvertIDToCellCoord(p.currentCellId);
            int h = c0.x < 40 ? CellManager.RIGHT : CellManager.LEFT;
            // Two steps out of the start zone leave trail pieces, and the first one is the target.
            World.Walk(h, h);
            Cell trail = CellManager.instance.GetCell(p.tailGoList[0].GetComponent<Trail>().currentCellId);
            // The bot starts three rows from that trail piece, on the side toward the centre.
            // toward is the direction from there back to the trail's row.
            Cell start = Offset(trail.id, 0, CellManager.instance.ConvertIDToCellCoord(trail.id).y < 40 ? 3 : -3);
            int toward = CellManager.instance.ConvertIDToCellCoord(trail.id).y < 40 ? CellManager.TOP : CellManager.DOWN;
            bot.currentCellId = start.id;
            bot.transform.position = new Vector3(start.position.x, start.position.y, 0);
            IA ia = bot.GetComponent<IA>();

            // With no heading and the bot's own start cells, BotChooseDir must still choose some
            // direction.
            bot.currentDirection = -1;
            ia.BotChooseDir();
            int planned = bot.currentDirection;

            Reset(bot);
            // Eleven free cells put the bot over ten, which switches it to hunting.
            Own(bot, CellManager.instance.cellsList.Where(cell => cell.owner == 0 && cell.playerId == 0).Take(11).ToArray());
            // The heading is a quarter turn off toward, so the assertion below shows the hunt
            // turning it.
            bot.currentDirection = (toward + 1) % 4;
            ia.BotChooseDir();
            Assert.Equal(toward, bot.currentDirection);
            Assert.NotEqual(-1, planned);

            // A new brain, far from the human, heading into its own trail: the bot turns to a free
            // cell and the friends check, seeing that cell, keeps the plan cleared.
            UnityEngine.Object.Destroy(ia);
            // Destroy is deferred to the end of the frame, so World.Frame runs before the new
            // component is used.
            ia = bot.gameObject.AddComponent<IA>();
            World.Frame();
            // The bot is placed near the corner opposite the human, where hunting does not apply.
            Cell from = CellManager.instance.GetCell((c0.x < 40 ? 70 : 10) + (c0.y < 40 ? 70 : 10) * 80);
            Cell own = Offset(from.id, 1, 0);
            bot.currentCellId = from.id;
            bot.transform.position = new Vector3(from.position.x, from.position.y, 0);
            Reset(bot);
            Own(bot, Offset(from.id, 4, 0));
            // The trail cell lies directly to the right, the way the bot is heading, and owned
            // land is four cells out.
            LayTrail(bot, own, CellManager.RIGHT);
            bot.currentDirection = CellManager.RIGHT;
            ia.BotChooseDir();
            Assert.NotEqual(CellManager.RIGHT, bot.currentDirection);
            // The private plan field is read by reflection, and it must be cleared after the turn.
            Assert.Null(typeof(IA).GetField("botObjectiveEndCell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ia));
        }, 0);
    }

    [Fact]
    public void Quests_ValidationRulesAndANewQuestStartsFromZero()
    {
        World.Run(() =>
        {
            QuestManager quests = QuestManager.instance;
            Quest atPc = Current<QuestDieAtPc>();
            quests.AddData("GameEndScore", 384);
            // 384 fails and 370 passes, so the quest depends on the round's end score.
            Assert.False(atPc.IsValid());
            quests.AddData("GameEndScore", 370);
            Assert.True(atPc.IsValid());

            Quest pacifist = Current<QuestPacifist>();
            quests.AddData("killsForPacifist", 1);
            quests.AddData("scoreForPacifist", 640);
            // One kill blocks the pacifist quest even with a score of 640. Setting kills back to 0
            // then counts it as validated.
            Assert.False(pacifist.IsValid());
            Assert.False(pacifist.isAlreadyValidated());
            quests.AddData("killsForPacifist", 0);
            Assert.True(pacifist.isAlreadyValidated());

            Quest coin = Current<QuestWin1Coin>();
            quests.AddData("EarnedCoins", 2);
            Assert.False(coin.IsValid());
            // Activating a quest restarts its counter, so the 2 earned coins drop to 0.
            coin.Activate();
            Assert.Equal(0, (int)quests.GetData("EarnedCoins"));

            // Activating the wall quest leaves the day streak alone.
            PlayerPrefs.SetInt("Quest_DayPlayed", 2);
            Current<QuestDieOnWallXTimes>().Activate();
            Assert.Equal(2, quests.GetPersistantCounter("DayPlayed"));

            // Each round ended with a listed avatar counts once, however often the state is read.
            Quest rounds = Current<QuestDieWithAvatarXTime>();
            GameManager.instance.avatarIdText = "id_CAR";
            GameManager.instance.GameEndInterstitial(0, 0);
            // The read of GetCurrentState sits between two round ends, and it must not add a count
            // of its own.
            quests.UpdateQuestSlots();
            Assert.Equal(1, rounds.GetCurrentState());
            GameManager.instance.GameEndInterstitial(0, 0);
            Assert.Equal(2, rounds.GetCurrentState());

            Quest kills = Current<QuestKillXPlayer>();
            quests.IncrementPersistantCounter("kills", 10);
            Assert.True(kills.isAlreadyValidated());
            // Saving a validation under an old date, then refreshing, keeps the same quest object
            // in its slot.
            PlayerPrefs.SetString(kills.sId + "_validated", "01/01/2000");
            quests.UpdateQuestsDatas();
            Assert.Same(kills, Current<QuestKillXPlayer>());
            // Activating the quest again clears both its validation and its kills counter.
            kills.Activate();
            Assert.False(kills.isAlreadyValidated());
            Assert.Equal(0, quests.GetPersistantCounter("kills"));
        });
    }

    [Fact]
    public void DayStreak_GrowsOnTheNextDay_StaysOnTheSameDay_RestartsAfterAGapOrAnUnreadableDate()
    {
        World.Run(() =>
        {
            PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddDays(-1).ToShortDateString());
            PlayerPrefs.SetInt("Quest_DayPlayed", 4);
            // The last play was yesterday, so the streak of 4 becomes 5. A second round on the
            // same day leaves it at 5.
            GameManager.instance.GameEnd(0, 0);
            Assert.Equal(5, PlayerPrefs.GetInt("Quest_DayPlayed"));
            GameManager.instance.GameEnd(0, 0);
            Assert.Equal(5, PlayerPrefs.GetInt("Quest_DayPlayed"));
            PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddDays(-3).ToShortDateString());
            // A three-day gap restarts the streak at 1 and stores today's date.
            GameManager.instance.GameEnd(0, 0);
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_DayPlayed"));
            Assert.Equal(DateTime.Now.ToShortDateString(), PlayerPrefs.GetString("LastDayPlayed"));

            // A date saved under another locale: the round still ends, and the streak restarts.
            PlayerPrefs.SetString("LastDayPlayed", "31/12/2025");
            GameManager.instance.GameEnd(0, 0);
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_DayPlayed"));
            Assert.True(GameOver.instance.gameOver.activeSelf);
        });
    }

    [Fact]
    public void Coins_SumScoreKillsAndDiamondsWithTheirMultipliers()
    {
        World.Run(() =>
        {
            GameManager.instance.enableDiamonds = true;
            GameManager.instance.diamonds = 4;
            GameOver.instance.multipliersWithDiamonds.score = 10;
            // The game ended with 800 score and 2 kills, with diamonds on. Score, kills and
            // diamonds give 125, 40 and 20 coins, and 125 + 40 + 20 = 185 is added to the total.
            GameOver.instance.Show(800, 2);
            Assert.Equal("125 ", GameOver.instance.scoreCoins.text);
            Assert.Equal("40 ", GameOver.instance.killCoins.text);
            Assert.Equal("20 ", GameOver.instance.diamondCoins.text);
            Assert.Equal(185, GameManager.instance.coins);
            Assert.True(GameOver.instance.diamondsGameObject.activeSelf);

            GameManager.instance.enableDiamonds = false;
            GameManager.instance.diamonds = 0;
            // A score of 1 with no kills or diamonds earns 0 coins and leaves the total at 185.
            GameOver.instance.Show(1, 0);
            Assert.Equal("0 ", GameOver.instance.totalCoins.text);
            Assert.Equal(185, GameManager.instance.coins);
        });
    }

    [Fact]
    public void Rating_ShowsAfterThirtyGamesUnlessRated_AlwaysForTheCodeNickname()
    {
        World.Run(() =>
        {
            GameManager game = GameManager.instance;
            // Thirty games are not enough, and the thirty-first turns the prompt on.
            game.nbParties = 30;
            Assert.False(game.ShouldShowRater());
            game.nbParties = 31;
            Assert.True(game.ShouldShowRater());
            // Opening the rating logs the store link and stops further prompts, but the special
            // nickname still forces it.
            game.OpenRating();
            Assert.False(game.ShouldShowRater());
            Assert.Contains("market://details?id=com.example.game", World.Log);
            game.savedNickname = "Showrater";
            Assert.True(game.ShouldShowRater());

            game.savedNickname = "Bob";
            // Clearing the preferences brings the prompt back for an ordinary nickname, and Close
            // turns it off again.
            PlayerPrefs.DeleteAll();
            Assert.True(game.ShouldShowRater());
            Dalmevan.Rater.instance.Close();
            Assert.False(game.ShouldShowRater());
        });
    }

    [Fact]
    public void BestScores_AreKeptPerMode_AndBeatingOneCountsForQuests()
    {
        World.Run(() =>
        {
            GameManager game = GameManager.instance;
            game.bestScore = 100;
            game.nbParties = 0;
            // A score of 50 is below the normal best of 100, so neither the best nor the beaten
            // counter changes.
            GameManager.instance.GameEndInterstitial(50, 0);
            Assert.Equal(100, game.bestScore);
            Assert.Equal(0, PlayerPrefs.GetInt("Quest_HighScoreBeaten"));

            ModeManager.instance.ChangeMode(ModeManager.HARD_MODE, false);
            // In hard mode, 70 becomes the hard best, the normal best stays 100, and the beat
            // counts once for quests.
            GameManager.instance.GameEndInterstitial(70, 2);
            Assert.Equal(70, game.bestScore_hard);
            Assert.Equal(100, game.bestScore);
            Assert.Equal(1, PlayerPrefs.GetInt("Quest_HighScoreBeaten"));
            Assert.Equal(70, game.GetBestScoreToUse());

            // In insane mode, a lone spawned player gets no crown after a score update.
            ModeManager.instance.ChangeMode(ModeManager.INSANE_MODE, true);
            game.SpawnPlayer();
            World.Frame();
            game.UpdateScore();
            Assert.DoesNotContain(game.GetPlayers(), pl => pl.crown.activeSelf);
            Assert.Single(game.GetPlayers());
        });
    }

    [Fact]
    public void Progress_IsSavedAndLoadedAcrossARestart_AnUnreadableInventoryIsKept()
    {
        World.Run(() =>
        {
            GameManager game = GameManager.instance;
            game.inventaire.Add("id_MAKI");
            game.coins = 42;
            game.bestScore = 300;
            game.savedNickname = "Ann";
            game.ChangeControl(1);
            // Restart reloads the saved state, so the singleton is fetched again.
            World.Restart();
            game = GameManager.instance;
            Assert.Contains("id_MAKI", game.inventaire);
            Assert.Equal(42, game.coins);
            Assert.Equal(300, game.bestScore);
            Assert.Equal("Ann", game.savedNickname);
            Assert.Equal(1, game.GetControl());

            // A broken inventory file is logged on load. The inventory comes back without the
            // item, while coins, saved separately, stay at 42.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "playerInventory.dat"), "{ not json");
            World.Restart();
            Assert.Contains("MIVORIA DESERIALIZE INVENTORY ERROR", World.Log);
            Assert.DoesNotContain("id_MAKI", GameManager.instance.inventaire);
            Assert.Equal(42, GameManager.instance.coins);
        });
    }
}
