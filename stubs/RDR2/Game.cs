// Stand-in for the game's script library: the game's state, kept in memory so that what the
// script changes can be read back, and settable so the host example and the tests can set the
// scene.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RDR2.Math;

namespace RDR2
{
    public static class Game
    {
        public static Player Player { get; } = new Player();
        public static GlobalCollection Globals { get; } = new GlobalCollection();
        public static float FPS { get; set; } = 60f;
        public static bool InMission { get; set; }
        public static bool IsMissionActive { get; set; }
        public static bool IsPaused { get; set; }
        public static bool IsLoading { get; set; }

        private static string lastLine;

        /// <summary>
        /// Writes one change to the game as a line on standard output, so a person running the
        /// host sees what happened; a line equal to the one before is not written again.
        /// </summary>
        internal static void Report(string line)
        {
            if (line == lastLine)
                return;
            lastLine = line;
            Console.WriteLine(line);
        }
    }

    public class Player
    {
        private int money;
        private bool invincible;

        public Ped Character { get; } = new Ped(PedHash.Player_Zero, new Vector3(0f, 0f, 0f), 0f, 600);
        public Ped Ped => Character;
        public int Handle => 0;
        public bool IsControlOn { get; set; } = true;
        public bool IsDead => Character.IsDead;
        public int FiringDisabledFrames { get; private set; }
        public int SuperJumpFrames { get; private set; }

        public int Money
        {
            get { return money; }
            set { money = value; Game.Report("player money = " + value); }
        }

        public bool Invincible
        {
            get { return invincible; }
            set { invincible = value; Game.Report("player invincible = " + value); }
        }

        public void DisableFiringThisFrame(bool disable)
        {
            FiringDisabledFrames++;
            Game.Report("player firing disabled this frame");
        }

        public void SetSuperJumpThisFrame()
        {
            SuperJumpFrames++;
            Game.Report("player super jump this frame");
        }

        public static explicit operator int(Player player)
        {
            return player.Handle;
        }
    }

    /// <summary>
    /// Script globals, each on a block of real writable memory, since the script also writes
    /// through their addresses.
    /// </summary>
    public class GlobalCollection
    {
        private readonly Dictionary<int, Global> globals = new Dictionary<int, Global>();

        public Global this[int index]
        {
            get
            {
                if (!globals.TryGetValue(index, out Global global))
                {
                    global = new Global(index);
                    globals[index] = global;
                }
                return global;
            }
        }
    }

    public class Global
    {
        private const int Size = 64;
        private readonly int index;

        internal Global(int index)
        {
            this.index = index;
            MemoryAddress = Marshal.AllocHGlobal(Size);
            for (int i = 0; i < Size; i++)
                Marshal.WriteByte(MemoryAddress, i, 0);
        }

        public IntPtr MemoryAddress { get; }

        public void SetInt(int value)
        {
            Marshal.WriteInt32(MemoryAddress, value);
            Game.Report("global " + index + " = " + value);
        }
    }
}
