using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in the example's scene: the engine reset, a fresh save folder, scene 0 loaded,
/// on a thread with a large stack, since the capture scans recurse once per cell.
/// </summary>
public static class World
{
    static StringWriter log;

    /// <summary>
    /// Runs once the scene is loaded and awake, before its first frame.
    /// </summary>
    public static Action BeforeStart;

    public static string Log { get { return log.ToString(); } }

    public static Player Human { get { return CellManager.instance.mainPlayer == null ? null : CellManager.instance.mainPlayer.GetComponent<Player>(); } }

    /// <summary>
    /// bots: GameManager.nbBot for this scene, -1 keeps the scene's own.
    /// </summary>
    public static void Run(Action test, int bots = -1, bool tutoSeen = true)
    {
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                Host.Reset();
                Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
                if (tutoSeen)
                {
                    PlayerPrefs.SetInt("hasSeenTuto", 1);
                }
                Load(bots);
                test();
            }
            catch (Exception e)
            {
                error = e;
            }
        }, 256 * 1024 * 1024);
        thread.Start();
        thread.Join();
        if (error != null)
        {
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>
    /// The program ends and starts again on the same save folder.
    /// </summary>
    public static void Restart(int bots = -1)
    {
        string path = Application.persistentDataPath;
        Host.Quit();
        Host.Reset();
        Application.persistentDataPath = path;
        Load(bots);
    }

    static void Load(int bots)
    {
        TutoManager.hasBeenSeen = false;
        log = new StringWriter();
        Console.SetOut(log);
        Scenes.RegisterAll();
        Host.LoadScene(0);
        if (bots >= 0)
        {
            GameManager.instance.nbBot = bots;
        }
        if (BeforeStart != null)
        {
            BeforeStart();
            BeforeStart = null;
        }
        Wait(0.1f);
    }

    public static void Wait(float seconds)
    {
        Commands.Wait(seconds);
    }

    public static void Frame()
    {
        Host.Frame(1f / 60f);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static Player Play()
    {
        GameManager.instance.StartGame();
        Frame();
        return Human;
    }

    /// <summary>
    /// Steers the human one cell per direction, each turn given before the cell where it applies,
    /// as a player taps ahead.
    /// </summary>
    public static void Walk(params int[] dirs)
    {
        Player p = Human;
        CellManager.instance.Turn(dirs[0]);
        for (int k = 1; k <= dirs.Length && !p.died; k++)
        {
            Frame();
            if (k < dirs.Length)
            {
                CellManager.instance.Turn(dirs[k]);
            }
            int from = p.currentCellId;
            for (int f = 0; f < 60 && p && p.currentCellId == from && !p.died; f++)
            {
                Frame();
            }
        }
    }

    /// <summary>
    /// Straight into the nearer side wall, until the human stops.
    /// </summary>
    public static void Crash()
    {
        Player p = Human;
        Walk(CellManager.instance.ConvertIDToCellCoord(p.currentCellId).x < 40 ? CellManager.LEFT : CellManager.RIGHT);
        for (int f = 0; f < 600 && !p.died && !UIManager.instance.extraLifeBackground.activeSelf; f++)
        {
            Frame();
        }
    }

    /// <summary>
    /// Out of the 3x3 home and back around a 3x3 square, toward the grid's middle: 9 trail cells
    /// and the 3 they enclose.
    /// </summary>
    public static void Loop()
    {
        CellCoord c = CellManager.instance.ConvertIDToCellCoord(Human.currentCellId);
        int h = c.x < 40 ? CellManager.RIGHT : CellManager.LEFT;
        int v = c.y < 40 ? CellManager.DOWN : CellManager.TOP;
        int bh = (h + 2) % 4, bv = (v + 2) % 4;
        Walk(h, h, h, v, v, v, bh, bh, bh, bv, bv);
    }
}
