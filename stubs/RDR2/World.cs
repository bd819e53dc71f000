// Stand-in for the game's script library: the world, holding the peds and vehicles that exist,
// the player's ped among them, and the explosions and weather that the script asks for.
using System;
using System.Collections.Generic;
using RDR2.Math;

namespace RDR2
{
    public static class World
    {
        private static readonly List<Ped> peds = new List<Ped> { Game.Player.Character };
        private static readonly List<Vehicle> vehicles = new List<Vehicle>();
        private static readonly HashSet<PedHash> animals = new HashSet<PedHash>
        {
            PedHash.Bear_01, PedHash.Boar_01, PedHash.Buck_01, PedHash.Cougar_01, PedHash.Javalina_01,
            PedHash.ChickenHawk_01, PedHash.Coyote_01, PedHash.Wolf_01, PedHash.Rabbit_02,
            PedHash.ReinNorthAmerica_01, (PedHash)3753204865u
        };
        // Horses that the script names by number rather than by name.
        private static readonly HashSet<uint> horses = new HashSet<uint> { 2615308499u, 3265689970u };

        /// <summary>
        /// Each explosion as position and type, in order.
        /// </summary>
        public static List<Tuple<Vector3, int>> Explosions { get; } = new List<Tuple<Vector3, int>>();
        public static uint Weather { get; internal set; }

        public static Ped CreatePed(PedHash model, Vector3 position, float heading)
        {
            var ped = new Ped(model, position, heading, 100);
            peds.Add(ped);
            Game.Report("spawned " + ped + " " + model + " at " + position);
            return ped;
        }

        public static Vehicle CreateVehicle(VehicleHash model, Vector3 position, float heading)
        {
            var vehicle = new Vehicle(model, position, heading);
            vehicles.Add(vehicle);
            Game.Report("spawned " + vehicle + " " + model + " at " + position);
            return vehicle;
        }

        public static Ped[] GetAllPeds()
        {
            return peds.ToArray();
        }

        public static Vehicle[] GetAllVehicles()
        {
            return vehicles.ToArray();
        }

        public static void AddExplosion(Vector3 position, int type, float radius, float cameraShake)
        {
            Explosions.Add(Tuple.Create(position, type));
            // Numbered, so that two explosions at one place still show as two lines.
            Game.Report("explosion " + Explosions.Count + " type " + type + " at " + position);
        }

        internal static void Remove(Entity entity)
        {
            peds.Remove(entity as Ped);
            vehicles.Remove(entity as Vehicle);
        }

        internal static Entity Find(int handle)
        {
            foreach (Ped ped in peds)
                if (ped.Handle == handle)
                    return ped;
            foreach (Vehicle vehicle in vehicles)
                if (vehicle.Handle == handle)
                    return vehicle;
            return null;
        }

        internal static bool IsHorseModel(uint model)
        {
            string name = Enum.GetName(typeof(PedHash), model) ?? "";
            return name.StartsWith("Horse_") || name.StartsWith("Mule_") || horses.Contains(model);
        }

        internal static bool IsAnimalModel(uint model)
        {
            return IsHorseModel(model) || animals.Contains((PedHash)model);
        }
    }
}
