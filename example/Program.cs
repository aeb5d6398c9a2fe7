using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host's part: registers the scenes, loads scene 0 and runs the typed commands until the
/// input ends. The capture scans recurse once per cell, hence the large stack.
/// </summary>
public static class Program
{
    static void Main(string[] args)
    {
        Thread thread = new Thread(Run, 256 * 1024 * 1024);
        thread.Start();
        thread.Join();
    }

    static void Run()
    {
        Scenes.RegisterAll();
        Host.LoadScene(0);
        Commands.Run(Console.In);
        Host.Quit();
    }
}
