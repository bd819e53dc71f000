// Stand-in for the game's script library: a ped's weapons, each with its ammo and clip.
using System.Collections.Generic;

namespace RDR2
{
    public class WeaponCollection
    {
        private static readonly Dictionary<uint, eAmmoType> ammoTypes = new Dictionary<uint, eAmmoType>
        {
            { (uint)WeaponHash.BowVarmint01, eAmmoType.Arrow_Lines01 },
            { (uint)WeaponHash.SawedOffShotgun, eAmmoType.UP_Shotgun01 },
            { (uint)WeaponHash.Dynamite, eAmmoType.Dynamite01 }
        };
        private readonly Ped owner;
        private readonly Dictionary<uint, Weapon> weapons = new Dictionary<uint, Weapon>();
        private readonly Weapon unarmed;

        internal WeaponCollection(Ped owner)
        {
            this.owner = owner;
            unarmed = new Weapon(owner, (uint)WeaponHash.Unarmed, 0);
            Current = unarmed;
        }

        /// <summary>
        /// The weapon in hand: the last one given, or unarmed.
        /// </summary>
        public Weapon Current { get; private set; }

        public Weapon this[uint hash] => weapons.TryGetValue(hash, out Weapon weapon) ? weapon : null;

        public bool HasWeapon(WeaponHash hash)
        {
            return HasWeapon((uint)hash);
        }

        public bool HasWeapon(uint hash)
        {
            return weapons.ContainsKey(hash);
        }

        public void Give(WeaponHash hash, int ammo = 0)
        {
            Give((uint)hash, ammo);
        }

        public void Give(uint hash, int ammo)
        {
            ammoTypes.TryGetValue(hash, out eAmmoType type);
            var weapon = new Weapon(owner, hash, ammo) { CurrentAmmoType = type };
            weapons[hash] = weapon;
            Current = weapon;
            Game.Report(owner + " given weapon " + (WeaponHash)hash + " with " + ammo + " ammo");
        }

        public void Remove(Weapon weapon)
        {
            weapons.Remove((uint)weapon.Hash);
            if (Current == weapon)
                Current = unarmed;
            Game.Report(owner + " lost weapon " + weapon.Hash);
        }
    }

    public class Weapon
    {
        private readonly Ped owner;
        private int ammo;
        private int ammoInClip;

        internal Weapon(Ped owner, uint hash, int ammo)
        {
            this.owner = owner;
            Hash = (eWeapon)hash;
            this.ammo = ammo;
        }

        /// <summary>
        /// Compares with both WeaponHash and eWeapon, which share their values.
        /// </summary>
        public WeaponId Hash { get; }
        public eAmmoType CurrentAmmoType { get; set; }

        public int Ammo
        {
            get { return ammo; }
            set { ammo = value; Game.Report(owner + " " + Hash + " ammo = " + value); }
        }

        public int AmmoInClip
        {
            get { return ammoInClip; }
            set { ammoInClip = value; Game.Report(owner + " " + Hash + " ammo in clip = " + value); }
        }

        public override string ToString()
        {
            return Hash.ToString();
        }
    }

    public struct WeaponId
    {
        private readonly uint value;

        private WeaponId(uint value)
        {
            this.value = value;
        }

        public static implicit operator WeaponId(WeaponHash hash)
        {
            return new WeaponId((uint)hash);
        }

        public static implicit operator WeaponId(eWeapon hash)
        {
            return new WeaponId((uint)hash);
        }

        public static explicit operator uint(WeaponId id)
        {
            return id.value;
        }

        public static bool operator ==(WeaponId a, WeaponId b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(WeaponId a, WeaponId b)
        {
            return a.value != b.value;
        }

        public override bool Equals(object obj)
        {
            return obj is WeaponId other && other.value == value;
        }

        public override int GetHashCode()
        {
            return (int)value;
        }

        public override string ToString()
        {
            return ((WeaponHash)value).ToString();
        }
    }
}
