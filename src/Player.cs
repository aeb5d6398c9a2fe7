using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A bot, or the human once GameManager.SpawnPlayer sets isPlayer. It moves from cell to cell, lays
/// a trail outside its territory and, coming home, captures what the trail encloses.
/// </summary>
public class Player : MonoBehaviour
{
    public static float extraLifeAnimDuration = 1f;
    static int lastPlayerId = 0;
    static string[] botNames = { "Alex", "Sam", "Kim", "Leo", "Mia", "Noa", "Eva", "Tom", "Zoe", "Max", "Lou", "Ben", "Ada", "Ivy", "Jay" };
    const float SwipeThreshold = 30f;

    // Editor variables
    public GameObject crown;
    public GameObject pseudo;
    /// <summary>
    /// Cells per second, times GameManager.speedMultiplier.
    /// </summary>
    public float speed = 8f;
    /// <summary>
    /// Radius in cells within which IA hunts the human's trail.
    /// </summary>
    public int aggressivity = 5;

    // Internal variables
    public bool isPlayer;
    public string avatar = string.Empty;
    public int playerId;
    public Color color;
    public int score;
    public int kill;
    public bool died;
    public bool extraLifeUsed;
    public bool shouldSpawnDiamond;
    public string favoriteDirection = "horizontal";
    public int currentCellId = -1;
    public int currentDirection = -1;
    public List<Cell> ownedCells = new List<Cell>();
    public List<GameObject> tailGoList = new List<GameObject>();

    IA ia;
    Vector3 baseScale;
    // The human waits on the extra-life screen.
    bool stopped;
    Cell nextCell;
    float progress;
    int heading = -1;
    int turns;
    float leftHomeTime;
    Vector3 swipeStart;
    bool swiping;

    /// <summary>
    /// Registered as soon as it exists, so GameManager's bot cap counts it from the same frame.
    /// </summary>
    void Awake()
    {
        playerId = ++lastPlayerId;
        GameManager.instance.AddPlayer(this);
    }

    void Start()
    {
        ia = GetComponent<IA>();
        baseScale = transform.localScale;
        color = ColorManager.instance.GetColor();
        if (!isPlayer)
        {
            name = botNames[Random.Range(0, botNames.Length)];
        }
        pseudo.GetComponent<TextMesh>().text = name;
        SpriteRenderer body = GetComponent<SpriteRenderer>();
        if (avatar != string.Empty)
        {
            GameObject skin = Instantiate(AvatarController.instance.avatars[AvatarController.instance.GetIndexForName(avatar)], transform.position, Quaternion.identity);
            skin.transform.SetParent(transform);
            body.enabled = false;
        }
        else
        {
            body.color = color;
        }
        if (!GoHome())
        {
            Die(false, false);
        }
    }

    /// <summary>
    /// The transform slides toward nextCell; each arrival applies the cell's rules, then the next
    /// step is chosen.
    /// </summary>
    void Update()
    {
        if (died || stopped)
            return;
        if (isPlayer && GameManager.instance.GetControl() == 0)
        {
            ReadSwipe();
        }
        if (nextCell == null && !Depart())
            return;
        progress += speed * GameManager.instance.speedMultiplier * Time.deltaTime;
        while (progress >= 1f)
        {
            progress -= 1f;
            Arrive(nextCell);
            if (died || stopped || !Depart())
                return;
        }
        Vector2 pos = Vector2.Lerp(CellManager.instance.GetCell(currentCellId).position, nextCell.position, progress);
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    /// <summary>
    /// A drag past the threshold turns toward its dominant axis, screen up being TOP.
    /// </summary>
    void ReadSwipe()
    {
        if (Input.GetMouseButtonDown(0))
        {
            swipeStart = Input.mousePosition;
            swiping = true;
        }
        Vector3 d = Input.mousePosition - swipeStart;
        if (swiping && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && d.magnitude >= SwipeThreshold)
        {
            swipeStart = Input.mousePosition;
            if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
            {
                CellManager.instance.Turn(d.x > 0 ? CellManager.RIGHT : CellManager.LEFT);
            }
            else
            {
                CellManager.instance.Turn(d.y > 0 ? CellManager.TOP : CellManager.DOWN);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            swiping = false;
        }
    }

    /// <summary>
    /// Picks the step out of the current cell: a bot asks IA, the human keeps its direction. False
    /// when standing still or dead on the wall.
    /// </summary>
    bool Depart()
    {
        if (!isPlayer)
        {
            ia.BotChooseDir();
        }
        if (currentDirection == -1)
            return false;
        Trail last = tailGoList.Count > 0 ? tailGoList[tailGoList.Count - 1].GetComponent<Trail>() : null;
        if (last != null && last.currentCellId == currentCellId && currentDirection != heading)
        {
            turns++;
            if (avatar != string.Empty)
            {
                last.GetComponent<SpriteRenderer>().sprite = AvatarController.instance.GetTailTurn(avatar);
            }
        }
        heading = currentDirection;
        nextCell = CellManager.instance.GetNextCell(currentDirection, currentCellId);
        if (nextCell == null)
        {
            if (isPlayer)
            {
                QuestManager.instance.IncrementPersistantCounter("wall_death", 1);
            }
            Die(true, true);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Own trail kills; a rival's trail kills the rival; home closes the trail; elsewhere the trail
    /// grows.
    /// </summary>
    void Arrive(Cell cell)
    {
        PlaceOn(cell);
        if (GetTailAtCell(cell.id) != null)
        {
            Die(true, true);
            return;
        }
        foreach (Player p in GameManager.instance.GetPlayers().ToArray())
        {
            if (p != this && p.GetTailAtCell(cell.id) != null)
            {
                KillPlayer(p);
            }
        }
        if (cell.captured && cell.owner == playerId)
        {
            if (tailGoList.Count > 0)
            {
                CloseTrail();
            }
        }
        else
        {
            LayTrail(cell);
        }
    }

    void PlaceOn(Cell cell)
    {
        currentCellId = cell.id;
        nextCell = null;
        transform.position = new Vector3(cell.position.x, cell.position.y, transform.position.z);
    }

    void LayTrail(Cell cell)
    {
        if (tailGoList.Count == 0)
        {
            leftHomeTime = Time.time;
            turns = 0;
            if (isPlayer)
            {
                SoundManager.Instance.Play(PaperSoundsEnum.zone_drawing_start);
            }
        }
        GameObject go = SimplePool.Spawn(GameManager.instance.trailPrefab, new Vector3(cell.position.x, cell.position.y, 0), Quaternion.Euler(0, 0, -90 * heading));
        go.GetComponent<Trail>().Lay(cell.id, heading);
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        sr.sprite = avatar != string.Empty ? AvatarController.instance.GetTail(avatar) : GameManager.instance.trailPrefab.GetComponent<SpriteRenderer>().sprite;
        sr.color = avatar != string.Empty ? Color.white : color;
        cell.playerId = playerId;
        tailGoList.Add(go);
    }

    /// <summary>
    /// Captures the area on the home side of the last trail piece; when the scan fails, the trail
    /// cells alone.
    /// </summary>
    void CloseTrail()
    {
        CellManager cm = CellManager.instance;
        Player[] players = GameManager.instance.GetPlayers().ToArray();
        int rivalCellsBefore = RivalCells(players);
        int cellsBefore = ownedCells.Count;
        Trail last = tailGoList[tailGoList.Count - 1].GetComponent<Trail>();
        int side = cm.GetBaseDir(last, playerId);
        if (!cm.ScanForExitFromCell(cm.GetCell(last.currentCellId), playerId, color, side))
        {
            foreach (GameObject go in tailGoList)
            {
                Cell c = cm.GetCell(go.GetComponent<Trail>().currentCellId);
                if (c.owner > 0 && c.owner != playerId)
                {
                    GameManager.instance.GetPlayerById(c.owner).ownedCells.Remove(c);
                }
                c.Capture(playerId, color, true);
                ownedCells.Add(c);
            }
        }
        ClearTrail();
        // Rivals' scores follow the cells they lost.
        foreach (Player p in players)
        {
            p.score = p.ownedCells.Count;
        }
        if (isPlayer)
        {
            int gained = score - cellsBefore;
            float percent = GameManager.ScoreIntToPercent(gained);
            SoundManager.Instance.Play(percent <= 1 ? PaperSoundsEnum.zone_completed_1andless : percent < 5 ? PaperSoundsEnum.zone_completed_1to5 : PaperSoundsEnum.zone_completed_5andmore);
            QuestManager.instance.IncrementPersistantCounter("score", gained);
            QuestManager.instance.IncrementPersistantCounter("stealedZones", rivalCellsBefore - RivalCells(players));
            QuestManager.instance.AddData("NbTurnTail", turns);
            QuestManager.instance.AddData("SecondsHorsZone", (int)(Time.time - leftHomeTime));
            // GameManager.SpawnPlayer clears superBonus, so it comes once a life.
            if (percent >= 5 && !GameManager.instance.superBonus)
            {
                GameManager.instance.superBonus = true;
                UIManager.instance.ShowMultiplierPopup();
                QuestManager.instance.IncrementPersistantCounter("SuperBonusUnlocked", 1);
            }
        }
    }

    int RivalCells(Player[] players)
    {
        return players.Where(p => p != this).Sum(p => p.ownedCells.Count);
    }

    void KillPlayer(Player victim)
    {
        kill++;
        if (isPlayer)
        {
            SoundManager.Instance.Play(PaperSoundsEnum.player_killother01);
            GameManager.instance.UpdateKill(kill);
            if (victim.crown.activeSelf)
            {
                QuestManager.instance.AddData("KingSlayer", 1);
            }
        }
        victim.Die(true, true);
    }

    public Trail GetTailAtCell(int cellId)
    {
        foreach (GameObject go in tailGoList)
        {
            Trail t = go.GetComponent<Trail>();
            if (t.currentCellId == cellId)
                return t;
        }
        return null;
    }

    /// <summary>
    /// The pieces go back to the pool and their cells back to their owner.
    /// </summary>
    void ClearTrail()
    {
        foreach (GameObject go in tailGoList)
        {
            Cell c = CellManager.instance.GetCell(go.GetComponent<Trail>().currentCellId);
            c.playerId = c.captured ? c.owner : 0;
            SimplePool.Despawn(go);
        }
        tailGoList.Clear();
    }

    /// <summary>
    /// A bot leaves the round, and with respawn GameManager brings another 3 seconds later. The
    /// human stops and is offered an extra life when the round has lasted long enough, one is
    /// left and a video is ready; otherwise its round ends.
    /// </summary>
    public void Die(bool respawn, bool flag)
    {
        if (died || stopped)
            return;
        if (!isPlayer)
        {
            died = true;
            Leave();
            if (respawn)
            {
                GameManager.instance.StartCoroutine(GameManager.instance.DelayedRespawn(3));
            }
            return;
        }
        stopped = true;
        ClearTrail();
        SoundManager.Instance.Play(PaperSoundsEnum.player_die);
        if (Time.time - GameManager.instance.gameStartTime >= GameManager.instance.RewardedVideoMinGameTime && !extraLifeUsed && AdManager.instance.HasRewardedVideoReady())
        {
            UIManager.instance.ShowExtraLifeScreen();
        }
        else
        {
            ProceedToDeath(false, true);
        }
    }

    /// <summary>
    /// The human's end: it leaves the map and the round ends with its score.
    /// </summary>
    public void ProceedToDeath(bool a, bool b)
    {
        if (died)
            return;
        died = true;
        Leave();
        GameManager.instance.GameEnd(score, kill);
    }

    void Leave()
    {
        ClearTrail();
        foreach (Cell c in ownedCells)
        {
            c.Release();
        }
        ownedCells.Clear();
        GameManager.instance.RemovePlayer(this, color);
        if (avatar != string.Empty)
        {
            Destroy(Instantiate(AvatarController.instance.GetExplosion(avatar), transform.position, Quaternion.identity), 2f);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// The player pops back in over extraLifeAnimDuration.
    /// </summary>
    public void ShowExtraLife()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(baseScale, extraLifeAnimDuration);
    }

    public IEnumerator ExtraLifeThenRespawn()
    {
        ShowExtraLife();
        yield return new WaitForSeconds(extraLifeAnimDuration);
        Respawn();
    }

    /// <summary>
    /// Back on its territory, or on a new home when it has none, standing until its next turn.
    /// </summary>
    public void Respawn()
    {
        ClearTrail();
        stopped = false;
        currentDirection = -1;
        heading = -1;
        progress = 0;
        if (!GoHome())
        {
            ProceedToDeath(false, true);
        }
    }

    /// <summary>
    /// Stands on one of its cells, or claims a new home: a free square of 3x3 cells off the grid
    /// edge. False when there is no room.
    /// </summary>
    bool GoHome()
    {
        Cell home = ownedCells.Count > 0 ? ownedCells[Random.Range(0, ownedCells.Count)] : ClaimHome();
        if (home == null)
            return false;
        PlaceOn(home);
        return true;
    }

    Cell ClaimHome()
    {
        CellManager cm = CellManager.instance;
        List<Cell> spots = cm.cellsList.FindAll(c => IsFree(c) && cm.GetCellsInArea(c.id, 1).TrueForAll(id => IsFree(cm.GetCell(id))));
        if (spots.Count == 0)
            return null;
        Cell home = spots[Random.Range(0, spots.Count)];
        foreach (int id in cm.GetCellsInArea(home.id, 1))
        {
            cm.GetCell(id).Capture(playerId, color, false);
            ownedCells.Add(cm.GetCell(id));
        }
        score = ownedCells.Count;
        return home;
    }

    bool IsFree(Cell c)
    {
        return c.owner == 0 && c.playerId == 0 && !CellManager.instance.checkIfEdge(c);
    }
}
