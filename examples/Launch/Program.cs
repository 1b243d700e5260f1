// Stand-in for the Unity player: plays Unity's part for this app. It makes the first scene's object
// (a GameObject with GameLaunch) and runs the engine stand-in's frames in real time. Not Unity's code.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    const float FrameTime = 1f / 60f;

    public static void Main()
    {
        GameObject launch = new GameObject("GameLaunch");
        launch.AddComponent<GameLaunch>();

        // 60 frames a second until Application.Quit is called (or the process is stopped).
        Stopwatch clock = Stopwatch.StartNew();
        double nextFrame = 0;
        while (!StandIn.QuitRequested)
        {
            StandIn.Step(FrameTime);
            nextFrame += FrameTime;
            double wait = nextFrame - clock.Elapsed.TotalSeconds;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            else
            {
                // Behind time: carry on from now rather than running frames back to back.
                nextFrame = clock.Elapsed.TotalSeconds;
            }
        }
    }
}
