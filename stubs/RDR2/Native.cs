// Stand-in for the game's script library: calls into the game's native functions. Each call is
// recorded in order, hash and arguments, where a test can read it. A value-returning call
// answers the value set in Results for its hash; else the few natives whose state the stand-in
// keeps answer from it; else the type's default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RDR2.Native
{
    public class NativeCall
    {
        public NativeCall(Hash hash, object[] arguments)
        {
            Hash = hash;
            Arguments = arguments;
        }

        public Hash Hash { get; }
        public object[] Arguments { get; }

        public override string ToString()
        {
            return "native " + Hash + "(" + string.Join(", ", Arguments.Select(a => a is string ? "\"" + a + "\"" : a is IntPtr ? "&" : Convert.ToString(a))) + ")";
        }
    }

    /// <summary>
    /// One argument of a native call: a number, a flag, a string or a pointer.
    /// </summary>
    public class InputArgument
    {
        private InputArgument(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public static implicit operator InputArgument(int value) { return new InputArgument(value); }
        public static implicit operator InputArgument(uint value) { return new InputArgument(value); }
        public static implicit operator InputArgument(long value) { return new InputArgument(value); }
        public static implicit operator InputArgument(ulong value) { return new InputArgument(value); }
        public static implicit operator InputArgument(float value) { return new InputArgument(value); }
        public static implicit operator InputArgument(double value) { return new InputArgument(value); }
        public static implicit operator InputArgument(bool value) { return new InputArgument(value); }
        public static implicit operator InputArgument(string value) { return new InputArgument(value); }
        public static unsafe implicit operator InputArgument(int* value) { return new InputArgument((IntPtr)value); }
        public static unsafe implicit operator InputArgument(uint* value) { return new InputArgument((IntPtr)value); }
        public static unsafe implicit operator InputArgument(float* value) { return new InputArgument((IntPtr)value); }
    }

    public class Function
    {
        protected Function()
        {
        }

        public static List<NativeCall> Calls { get; } = new List<NativeCall>();
        public static Dictionary<Hash, object> Results { get; } = new Dictionary<Hash, object>();

        private static readonly Dictionary<Tuple<int, int>, int> cores = new Dictionary<Tuple<int, int>, int>();
        /// <summary>
        /// Natives not listed here keep no state. Wrappers such as FREEZE_ENTITY_POSITION,
        /// PLACE_ENTITY_ON_GROUND_PROPERLY, SET_PED_TO_RAGDOLL and _HORSE_AGITATE are only recorded
        /// and change no entity, unlike the game, where they act on it; a core value never set
        /// reads as 50.
        /// </summary>
        private static readonly Dictionary<Hash, Func<object[], object>> behaviours = new Dictionary<Hash, Func<object[], object>>
        {
            { Hash.PLAYER_PED_ID, a => Game.Player.Character.Handle },
            { Hash.GET_MOUNT, a => Game.Player.Character.CurrentMount?.Handle ?? 0 },
            { Hash.GET_VEHICLE_PED_IS_USING, a => Game.Player.Character.CurrentVehicle?.Handle ?? 0 },
            { Hash.IS_THIS_MODEL_A_HORSE, a => World.IsHorseModel(unchecked((uint)Convert.ToInt64(a[0]))) },
            // The stand-in's flat ground is all road.
            { Hash.IS_POINT_ON_ROAD, a => true },
            { Hash.GET_ENTITY_HEADING, a => EntityAt(a)?.Heading ?? 0f },
            { Hash.SET_ENTITY_HEADING, a => EntityAt(a) != null ? (object)(EntityAt(a).Heading = Convert.ToSingle(a[1])) : null },
            { Hash.SET_WEATHER_TYPE_OVERTIME_PERSIST, a => World.Weather = Convert.ToUInt32(a[0]) },
            { Hash.GET_NEXT_WEATHER_TYPE, a => { Marshal.WriteInt32((IntPtr)a[0], (int)World.Weather); Marshal.WriteInt32((IntPtr)a[1], (int)World.Weather); return null; } },
            { Hash.GET_ATTRIBUTE_CORE_VALUE, a => cores.TryGetValue(Core(a), out int v) ? v : 50 },
            { Hash.SET_ATTRIBUTE_CORE_VALUE, a => cores[Core(a)] = Convert.ToInt32(a[2]) },
            { Hash.GET_AMMO_IN_PED_WEAPON, a => WeaponAt(a, 1)?.Ammo ?? 0 },
            { Hash.GET_AMMO_IN_CLIP, a => { Weapon w = WeaponAt(a, 2); if (w != null) Marshal.WriteInt32((IntPtr)a[1], w.AmmoInClip); return w != null; } },
            { Hash.REMOVE_AMMO_IN_CLIP, a => { Weapon w = (EntityAt(a) as Ped)?.Weapons.Current; if (w != null) w.Ammo = System.Math.Max(0, w.Ammo - Convert.ToInt32(a[2])); return null; } },
            { Hash.RESURRECT_PED, a => EntityAt(a).Health = EntityAt(a).MaxHealth },
            // As the game does, reads the speech and voice names at the start of the params as
            // narrow, NUL-terminated strings.
            { Hash.ADD_PED_SCRIPTED_SPEECH, a => ((Ped)EntityAt(a)).Speech = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr((IntPtr)a[1])) + " " + Marshal.PtrToStringAnsi(Marshal.ReadIntPtr((IntPtr)a[1], IntPtr.Size)) },
            // As in the game, the player in a new model carries none of the old one's weapons.
            { Hash.SET_PLAYER_MODEL, a => { Game.Player.Character.ModelHash = Convert.ToUInt32(a[1]); Game.Player.Character.Weapons = new WeaponCollection(Game.Player.Character); return null; } }
        };

        /// <summary>
        /// The entity whose handle is the first argument, or null when there is none.
        /// </summary>
        private static Entity EntityAt(object[] args)
        {
            return args.Length > 0 && args[0] is int handle ? World.Find(handle) : null;
        }

        private static Weapon WeaponAt(object[] args, int index)
        {
            return (EntityAt(args) as Ped)?.Weapons[Convert.ToUInt32(args[index])];
        }

        private static Tuple<int, int> Core(object[] args)
        {
            return Tuple.Create(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
        }

        private static object Invoke(Hash hash, InputArgument[] args, bool report)
        {
            object[] values = args.Select(a => a.Value).ToArray();
            var call = new NativeCall(hash, values);
            Calls.Add(call);
            // Only calls that return nothing are written out as a line; value-returning calls are
            // recorded silently, whereas the game's library writes no line for either.
            if (report)
                Game.Report(call.ToString());
            if (Results.TryGetValue(hash, out object result))
                return result;
            return behaviours.TryGetValue(hash, out Func<object[], object> behaviour) ? behaviour(values) : null;
        }

        public static void Call(Hash hash, params InputArgument[] args)
        {
            Invoke(hash, args, true);
        }

        public static T Call<T>(Hash hash, params InputArgument[] args)
        {
            object result = Invoke(hash, args, false);
            // The stored or computed value goes through Convert.ChangeType, so a result of another
            // numeric type is coerced and one that cannot convert throws, where the game's library
            // reads the native's own return value.
            return result == null ? default(T) : (T)Convert.ChangeType(result, typeof(T));
        }
    }

    /// <summary>
    /// The typed wrappers, grouped as the game groups its natives.
    /// </summary>
    public static class Native
    {
        public class Function : global::RDR2.Native.Function
        {
        }

        public static class PLAYER
        {
            public static bool IS_PLAYER_BEING_ARRESTED(int player, bool atArresting)
            {
                return Function.Call<bool>(Hash.IS_PLAYER_BEING_ARRESTED, player, atArresting);
            }

            public static void SET_PLAYER_MODEL(int player, uint model, bool p2)
            {
                Function.Call(Hash.SET_PLAYER_MODEL, player, model, p2);
            }
        }

        public static class ENTITY
        {
            public static void FREEZE_ENTITY_POSITION(Entity entity, bool toggle)
            {
                Function.Call(Hash.FREEZE_ENTITY_POSITION, entity.Handle, toggle);
            }

            public static void PLACE_ENTITY_ON_GROUND_PROPERLY(int entity, bool p1)
            {
                Function.Call(Hash.PLACE_ENTITY_ON_GROUND_PROPERLY, entity, p1);
            }

            public static void SET_ENTITY_COLLISION(int entity, bool toggle, bool keepPhysics)
            {
                Function.Call(Hash.SET_ENTITY_COLLISION, entity, toggle, keepPhysics);
            }

            public static void SET_ENTITY_DYNAMIC(int entity, bool toggle)
            {
                Function.Call(Hash.SET_ENTITY_DYNAMIC, entity, toggle);
            }
        }

        public static class PED
        {
            public static void SET_PED_TO_RAGDOLL(Ped ped, int minTime, int maxTime, int type, bool p4, bool p5, string p6)
            {
                Function.Call(Hash.SET_PED_TO_RAGDOLL, ped.Handle, minTime, maxTime, type, p4, p5, p6);
            }

            public static void _EQUIP_META_PED_OUTFIT_PRESET(Ped ped, int preset, bool p2)
            {
                Function.Call(Hash._EQUIP_META_PED_OUTFIT_PRESET, ped.Handle, preset, p2);
            }

            public static void _EQUIP_META_PED_OUTFIT(Ped ped, uint outfit)
            {
                Function.Call(Hash._EQUIP_META_PED_OUTFIT, ped.Handle, outfit);
            }

            public static void _UPDATE_PED_VARIATION(Ped ped, bool p1, bool p2, bool p3, bool p4, bool p5)
            {
                Function.Call(Hash._UPDATE_PED_VARIATION, ped.Handle, p1, p2, p3, p4, p5);
            }

            public static void _HORSE_AGITATE(Ped horse, bool p1)
            {
                Function.Call(Hash._HORSE_AGITATE, horse.Handle, p1);
            }
        }

        public static class STREAMING
        {
            public static void REQUEST_MODEL(uint model, bool p1)
            {
                // The request is only recorded; Model.IsLoaded is already true, unlike the game,
                // where a requested model loads over later frames.
                Function.Call(Hash.REQUEST_MODEL, model, p1);
            }

            public static void SET_MODEL_AS_NO_LONGER_NEEDED(uint model)
            {
                Function.Call(Hash.SET_MODEL_AS_NO_LONGER_NEEDED, model);
            }
        }
    }
}
