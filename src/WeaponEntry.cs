/*
 * Holds one weapon's hash, its ammo and clip counts, and an equipped flag, all set by the
 * constructor.
 */
namespace ExampleScript
{
    public class WeaponEntry
    {
        public WeaponEntry(RDR2.eWeapon h, int a, int c, bool e) { hash = h; ammo = a; clip = c; equipped = e; }
        public RDR2.eWeapon hash;
        public int ammo; 
        public int clip; 
        public bool equipped;
    }
}
