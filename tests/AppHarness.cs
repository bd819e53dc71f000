using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ControlValley;
using Newtonsoft.Json.Linq;
using RDR2;
using RDR2.Math;
using RDR2.Native;
using RDR2.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExampleScript.Tests
{
    /// <summary>
    /// Plays the Crowd Control app and the script host for the whole suite: one listener on the
    /// app's port, one script, ticked as the host ticks it. Main's state is static, so the tests
    /// run one after another.
    /// </summary>
    public class AppHarness : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 58430);
        private readonly List<byte> pending = new List<byte>();
        private Socket app;
        private bool dropped;
        private int nextId = 1;

        public Main Script { get; private set; }
        public List<JObject> Messages { get; } = new List<JObject>();

        public AppHarness()
        {
            listener.Start();
            StartScript();
        }

        public void StartScript()
        {
            Script = new Main();
            Accept();
        }

        /// <summary>
        /// Takes the script's next connection and ticks until the script shows it.
        /// </summary>
        public void Accept()
        {
            int shown = Screen.Subtitles.Count(s => s == "Crowd Control Connected");
            TickUntil(() => listener.Pending());
            app = listener.AcceptSocket();
            dropped = false;
            TickUntil(() => Screen.Subtitles.Count(s => s == "Crowd Control Connected") > shown);
        }

        /// <summary>
        /// The app goes away.
        /// </summary>
        public void Drop()
        {
            app.Close();
            dropped = true;
        }

        public bool AppSocketClosedByScript()
        {
            return app.Poll(1000000, SelectMode.SelectRead) && app.Available == 0;
        }

        public void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Script.RaiseTick();
                Read();
            }
        }

        public void TickUntil(Func<bool> done)
        {
            for (int i = 0; i < 3000 && !done(); i++)
            {
                Tick();
                Thread.Sleep(1);
            }
            Assert.True(done(), "the script did not get there in time");
        }

        private void Read()
        {
            if (app == null || !app.Connected || app.Available == 0)
                return;
            var buffer = new byte[app.Available];
            int count = app.Receive(buffer);
            foreach (byte b in buffer.Take(count))
            {
                if (b != 0)
                {
                    pending.Add(b);
                    continue;
                }
                Messages.Add(JObject.Parse(Encoding.UTF8.GetString(pending.ToArray())));
                pending.Clear();
            }
        }

        public void SendRaw(byte[] bytes)
        {
            app.Send(bytes);
        }

        public int Send(string code, int quantity = 1, int duration = 0)
        {
            int id = nextId++;
            var request = new JObject { ["id"] = id, ["code"] = code, ["viewer"] = "test", ["type"] = 1, ["quantity"] = quantity, ["duration"] = duration, ["message"] = "" };
            SendRaw(Encoding.UTF8.GetBytes(request.ToString() + "\0"));
            return id;
        }

        public List<JObject> Replies(int id)
        {
            return Messages.Where(m => (int)m["type"] == 0 && (int)m["id"] == id).ToList();
        }

        public List<CrowdResponse.Status> Statuses(int id)
        {
            return Replies(id).Select(m => (CrowdResponse.Status)(int)m["status"]).ToList();
        }

        /// <summary>
        /// Sends one request and ticks until its first reply, whose status it returns.
        /// </summary>
        public CrowdResponse.Status Request(string code, int quantity = 1, int duration = 0)
        {
            int id = Send(code, quantity, duration);
            TickUntil(() => Replies(id).Count > 0);
            return Statuses(id)[0];
        }

        /// <summary>
        /// Sends a timed effect and ticks until it has finished.
        /// </summary>
        public List<CrowdResponse.Status> RunToEnd(string code, int duration)
        {
            int id = Send(code, 1, duration);
            TickUntil(() => Statuses(id).Contains(CrowdResponse.Status.STATUS_FINISHED));
            return Statuses(id);
        }

        /// <summary>
        /// Puts the game back as a test expects to find it: ready, out of any mission, the player
        /// alone on foot at full health, nothing recorded.
        /// </summary>
        public void Reset()
        {
            if (dropped)
                Accept();
            Game.IsPaused = Game.IsLoading = Game.InMission = Game.IsMissionActive = false;
            Game.FPS = 60f;
            Tick();
            Ped player = Game.Player.Character;
            Game.Player.IsControlOn = true;
            Game.Player.Invincible = false;
            player.CurrentVehicle = null;
            player.CurrentMount = null;
            player.Velocity = new Vector3();
            player.Position = new Vector3();
            player.Health = player.MaxHealth;
            foreach (WeaponHash weapon in Enum.GetValues(typeof(WeaponHash)))
                if (player.Weapons.HasWeapon(weapon))
                    player.Weapons.Remove(player.Weapons[(uint)weapon]);
            foreach (Ped ped in World.GetAllPeds().Where(p => !p.IsPlayer))
                ped.Delete();
            foreach (Vehicle vehicle in World.GetAllVehicles())
                vehicle.Delete();
            Main.nspawns.Clear();
            Main.vspawns.Clear();
            for (int core = 0; core < 3; core++)
                Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, player.Handle, core, 50);
            Function.Results.Clear();
            Function.Calls.Clear();
            World.Explosions.Clear();
            Screen.Subtitles.Clear();
        }

        public List<NativeCall> Calls(Hash hash)
        {
            return Function.Calls.Where(c => c.Hash == hash).ToList();
        }

        public void Dispose()
        {
            Script.RaiseAborted();
            listener.Stop();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<AppHarness>
    {
    }

    /// <summary>
    /// Every test class starts from the game as Reset leaves it.
    /// </summary>
    [Collection("game")]
    public abstract class GameTest
    {
        protected readonly AppHarness App;
        protected static Ped Player => Game.Player.Character;

        protected GameTest(AppHarness app)
        {
            App = app;
            App.Reset();
        }
    }
}
