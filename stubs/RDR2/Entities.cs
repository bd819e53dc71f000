// Stand-in for the game's script library: the entities of the game world, with the properties
// and calls that the script uses. Every change is reported as a line on standard output.
using RDR2.Math;

namespace RDR2
{
    public abstract class Entity
    {
        private static int nextHandle = 1;
        private Vector3 position;
        private float heading;
        private int health;

        protected Entity(uint model, Vector3 position, float heading, int maxHealth)
        {
            Handle = nextHandle++;
            ModelHash = model;
            this.position = position;
            this.heading = heading;
            MaxHealth = maxHealth;
            health = maxHealth;
        }

        public int Handle { get; }
        internal uint ModelHash { get; set; }
        public Model Model => new Model(ModelHash);
        public int MaxHealth { get; }
        public Vector3 Velocity { get; set; }
        public bool IsDead => health <= 0;

        public virtual Vector3 Position
        {
            get { return position; }
            set { position = value; Game.Report(this + " moved to " + value); }
        }

        public float Heading
        {
            get { return heading; }
            set { heading = value; Game.Report(this + " heading = " + value); }
        }

        /// <summary>
        /// The direction the entity faces: heading 0 looks along +Y, turning counter-clockwise.
        /// </summary>
        public Vector3 ForwardVector
        {
            get
            {
                double rad = heading * System.Math.PI / 180.0;
                return new Vector3((float)-System.Math.Sin(rad), (float)System.Math.Cos(rad), 0f);
            }
        }

        public int Health
        {
            get { return health; }
            set { health = value; Game.Report(this + " health = " + value); }
        }

        public void ApplyForce(Vector3 force)
        {
            Velocity = Velocity + force;
            Game.Report(this + " pushed by " + force);
        }

        public void Delete()
        {
            World.Remove(this);
            Game.Report(this + " deleted");
        }

        public override string ToString()
        {
            return GetType().Name.ToLowerInvariant() + " " + Handle;
        }
    }

    public class Ped : Entity
    {
        private string speech;

        internal Ped(PedHash model, Vector3 position, float heading, int maxHealth) : base((uint)model, position, heading, maxHealth)
        {
            Weapons = new WeaponCollection(this);
            Task = new Tasks(this);
        }

        public Vehicle CurrentVehicle { get; set; }
        public Ped CurrentMount { get; set; }
        public bool IsInVehicle => CurrentVehicle != null;
        public bool IsOnMount => CurrentMount != null;
        public bool IsGettingIntoAVehicle => false;
        public bool IsPlayer => this == Game.Player.Character;
        public bool IsHuman => !World.IsAnimalModel(ModelHash);
        public RelationshipGroup RelationshipGroup { get; } = new RelationshipGroup();
        public WeaponCollection Weapons { get; internal set; }
        public Tasks Task { get; }

        /// <summary>
        /// The speech name and voice name of the last scripted speech, as the game read them.
        /// </summary>
        public string Speech
        {
            get { return speech; }
            internal set { speech = value; Game.Report(this + " says " + value); }
        }

        /// <summary>
        /// A seated ped goes where its vehicle or mount goes.
        /// </summary>
        public override Vector3 Position
        {
            get { return CurrentVehicle?.Position ?? CurrentMount?.Position ?? base.Position; }
            set { base.Position = value; }
        }

        public void ApplyDamage(int damage)
        {
            if (IsPlayer && Game.Player.Invincible)
                return;
            Health = System.Math.Max(0, Health - damage);
        }

        public void SetConfigFlag(ePedScriptConfigFlags flag, bool value)
        {
            Game.Report(this + " config flag " + flag + " = " + value);
        }
    }

    public class Vehicle : Entity
    {
        internal Vehicle(VehicleHash model, Vector3 position, float heading) : base((uint)model, position, heading, 1000)
        {
        }

        public bool IsDriveable => !IsDead;

        public void Repair()
        {
            Health = MaxHealth;
        }

        /// <summary>
        /// The stand-in's ground is flat, at height 0.
        /// </summary>
        public void PlaceOnGround()
        {
            Position = new Vector3(Position.X, Position.Y, 0f);
        }
    }

    /// <summary>
    /// Models stream in at once here, so every model counts as loaded.
    /// </summary>
    public class Model
    {
        public Model(PedHash hash) : this((uint)hash)
        {
        }

        internal Model(uint hash)
        {
            Hash = unchecked((int)hash);
        }

        public int Hash { get; }
        public bool IsLoaded => true;

        public static implicit operator Model(PedHash hash)
        {
            return new Model(hash);
        }
    }

    public class RelationshipGroup
    {
    }

    /// <summary>
    /// The task a ped was last given, as a line a test or a person can read.
    /// </summary>
    public class Tasks
    {
        private readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public string Current { get; private set; } = "";

        private void Set(string task)
        {
            Current = task;
            Game.Report(ped + " task " + task);
        }

        public void WanderAround()
        {
            Set("wander");
        }

        public void ClearTasks(bool immediately)
        {
            Set("none");
        }

        public void Combat(Ped target, int duration)
        {
            Set("combat " + target);
        }

        public void FightAgainstHatedTargets(float radius)
        {
            Set("fight hated targets");
        }

        public void LeaveVehicle(Vehicle vehicle)
        {
            ped.CurrentVehicle = null;
            Set("leave " + vehicle);
        }

        public void DismountAnimal()
        {
            ped.CurrentMount = null;
            Set("dismount");
        }
    }
}
