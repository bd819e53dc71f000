// Stand-in for the game's script host: a short example doing the host's part and no more. It
// creates the script, raises Tick once a frame at the stand-in's FPS until a line arrives on
// standard input or the input ends, then raises Aborted. The stand-in game prints each change.
using System;
using System.Threading;
using RDR2;

namespace GameHost
{
    public static class Program
    {
        public static void Main()
        {
            var script = new ExampleScript.Main();
            var stop = new ManualResetEventSlim();
            new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();

            while (!stop.Wait((int)(1000 / Game.FPS)))
                script.RaiseTick();

            script.RaiseAborted();
        }
    }
}
