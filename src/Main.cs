/*
 * Links the game's script host to a Crowd Control client so that remote requests can change the
 * player, nearby peds and vehicles, the weather and timed effects. The constructor maps each
 * request code to a static handler. OnTick runs every tick: it relays connection messages, applies
 * any pending model swap, and every tenth tick dequeues at most one request through RequestCycle.
 * Every handler returns a CrowdResponse, and uses retry when the current game state does not allow
 * its effect. Timed handlers register a TimerEntry counted in ticks; ProcessTimed counts it down,
 * calls RunTimed while it lasts and EndTimed when it runs out. Model swaps, spawn lists and saved
 * loadouts live in static fields that the handlers and the tick loop share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using RDR2;
using RDR2.Native;
using RDR2.UI;
using RDR2.Math;
using ControlValley;
using CrowdControl = ControlValley;

namespace ExampleScript
{
    /// <summary>
    /// Apart from client and testText, all state is static. The static handlers and the instance
    /// tick loop therefore read and write the same fields, and only one copy of this state exists
    /// no matter how many instances are created.
    /// </summary>
    public class Main:Script
    {
        #region Fields

        /// <summary>
        /// Counts ticks since load. It is used only for the frame % 10 test that spaces out client
        /// cycles and request handling.
        /// </summary>
        private static int frame = 0;
        /// <summary>
        /// Counts consecutive ticks during which the player is being arrested, and is reset to 0 on
        /// any tick without an arrest. The value 1 triggers a request for the player model, and 130
        /// triggers the model revert.
        /// </summary>
        private static int deadframe = 0;
        /// <summary>
        /// Health captured just after a "ohko" timer starts. EndTimed writes it back when that
        /// timer ends.
        /// </summary>
        private static int oldhealth = 0;
        private static int oldarmor = 0;
        /// <summary>
        /// Active timed effects. StartTimed rejects a second entry with the same code, so each code
        /// appears at most once. ProcessTimed removes entries only after it has finished iterating
        /// the list.
        /// </summary>
        private static List<TimerEntry> timers = new List<TimerEntry>();
        /// <summary>
        /// Single generator shared by every random pick: ped, vehicle and horse models, outfits and
        /// hats.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// True while the applied model came from the animal pool. It is set by OnTick at swap
        /// time, not when the request arrives. Weapon, ammo and outfit handlers check it and return
        /// retry while it is set.
        /// </summary>
        private static bool isanimal = false;
        /// <summary>
        /// Whether the pending targetmodel is an animal. When OnTick applies the swap, it compares
        /// this with isanimal to decide whether to save or restore the weapon loadout.
        /// </summary>
        private static bool targetanimal = false;
        /// <summary>
        /// Model waiting to be applied by OnTick; null means no swap is pending. OnTick sets it
        /// back to null after applying it, so each assignment causes exactly one swap.
        /// </summary>
        private static Model targetmodel = null;
        /// <summary>
        /// Last player model seen as Player_Zero or Player_Three. It is the revert target used on
        /// disconnect, after an arrest and when a model_ timer ends. It starts as Player_Zero until
        /// ChangeModel records the real one.
        /// </summary>
        private static Model playermodel = PedHash.Player_Zero;
        /// <summary>
        /// True while the player wears a model other than the two player hashes. It blocks new
        /// model changes and random outfits, and it enables the revert paths in OnTick.
        /// </summary>
        private static bool modelchange = false;

        /// <summary>
        /// Ammo baseline for the "infammo" timer. InfAmmo seeds it, and RunTimed compares the live
        /// count against it on each tick.
        /// </summary>
        private static int oldammo = 0;
        /// <summary>
        /// Cached mission flag. OnTick compares it with the live value to detect a change, and
        /// several handlers read it to refuse effects while mounted in a mission.
        /// </summary>
        private static bool ismission = false;
        /// <summary>
        /// Makes the first connected tick send mission status even if the mission state has not
        /// changed.
        /// </summary>
        private static bool forceupdate = false;
        /// <summary>
        /// Vehicles created by spawn handlers, oldest first. AddSpawn(Vehicle) caps the count and
        /// deletes evicted vehicles.
        /// </summary>
        public static List<Vehicle> vspawns = new List<Vehicle>();
        /// <summary>
        /// Peds and animals created by spawn handlers, oldest first, capped at 48 by AddSpawn(Ped).
        /// </summary>
        public static List<Ped> nspawns = new List<Ped>();
        /// <summary>
        /// Three attribute point values. Their indices match the 0..2 loops in SavePlayerAttributes
        /// and RestorePlayerAttributes.
        /// </summary>
        private static int[] playerAttributesRanks = new int[3];
        private static int playerDeadEyeLevel = 0;
        /// <summary>
        /// Non-zero component hashes captured from the player model before a swap. They are
        /// reapplied one by one in RestorePlayerAttributes.
        /// </summary>
        private static List<uint> playerOldClothes = new List<uint>();
        /// <summary>
        /// Outfit preset read before a swap. RestorePlayerAttributes skips it when the stored value
        /// is 0.
        /// </summary>
        private static uint playerOutfit = 0;
        /// <summary>
        /// Loadout captured when the player becomes an animal. RestoreWeapons empties it after
        /// giving the weapons back.
        /// </summary>
        private static List<WeaponEntry> weapons = new List<WeaponEntry>();
        private static RelationshipGroup fight;

        /// <summary>
        /// Four-byte buffer whose address is passed to a component query. The constructor ignores
        /// its argument and only zeroes the single field, which gives callers a zeroed buffer.
        /// </summary>
        private struct ComponentsStruct
        {
            uint param;

            public ComponentsStruct(int n)
            {
                param = 0;
            }
        }

        /// <summary>
        /// Eight 8-byte fields (64 bytes, sequential struct layout), passed to a speech native by
        /// address, so the field order and sizes form the layout the native reads.
        /// </summary>
        public struct ScriptedSpeechParams
        {
            public unsafe byte* speechName;
            public unsafe byte* voiceName;
            public Int64 variation;
            public UInt64 speechParamHash;
            public UInt64 listenerPed;
            public Int64 syncOverNetwork;
            public Int64 v7;
            public Int64 v8;
        };

        #endregion

        #region CrowdControl
        /// <summary>
        /// Set to null by OnShutdown. OnTick and RequestCycle check for null before touching it.
        /// </summary>
        private CrowdControl.ControlClient client = null;
        private TextElement testText = null;
        /// <summary>
        /// Creates the client, hooks shutdown and tick, and registers the handler table. It then
        /// runs one network cycle, caches the mission state and arms forceupdate so that the first
        /// connected tick reports mission status.
        /// </summary>
        public Main()
        {
            client = new CrowdControl.ControlClient();
            Aborted += OnShutdown;
            Tick += OnTick;


            // Request code to handler. Teleport, Weather and ChangeModel are registered under
            // several codes and choose their behaviour by switching on req.code. A code missing
            // here makes the lookup in RequestCycle throw, and that request is answered with a
            // failure.
            client.Delegate = new Dictionary<string, CrowdDelegate>()
            {
                {"givemoney",GiveMoney},
                {"takemoney",TakeMoney},
                {"givexmoney",GiveXMoney},
                {"takexmoney",TakeXMoney},
                {"healplayer",HealPlayer},
                {"damageplayer",DamagePlayer},
                {"fullhealplayer",FullHealPlayer},
                {"killplayer",KillPlayer},
                {"fillhealthcore",FillHealthCore},
                {"emptyhealthcore",EmptyHealthCore},
                {"fillstamina",FillStamina},
                {"emptystamina",EmptyStamina },
                {"fillstaminacore",FillStaminaCore},
                {"emptystaminacore",EmptyStaminaCore},
                {"filldeadeye",FillDeadeye},
                {"emptydeadeye",EmptyDeadeye},
                {"filldeadeyecore",FillDeadeyeCore},
                {"emptydeadeyecore",EmptyDeadeyeCore},
                {"launchplayer",LaunchPlayer},
                {"megalaunchplayer",MegaLaunchPlayer},
                {"wantedup",WantedUp},
                {"wanteddown",WantedDown},
                {"honorgood",HonorGood},
                {"honorneutral",HonorNeutral},
                {"honorbad",HonorBad},
                {"randclothes",RandomClothes},
                {"randhat",RandomHat},
                {"explode",Explode},
                {"explodeplayer",ExplodePlayer},
                {"spawnnpc",SpawnNPC},
                {"spawncrowd",SpawnCrowd},
                {"ambush",Ambush},
                {"animalambush",AnimalAmbush},
                {"fightnpc",FightNPC},
                {"fightnpcs",FightNPCs},
                {"killnpc",KillNPC},
                {"killnpcs",KillNPCs},
                {"launchnpc",LaunchNPC},
                {"launchnpcs",LaunchNPCs},
                {"revivenpcs",ReviveNPCs},
                {"givehatchet",GiveHatchet},
                {"givepistol",GivePistol},
                {"giverevolver",GiveRevolver},
                {"giverepeater",GiveRepeater},
                {"giveshotgun",GiveShotgun},
                {"givesniper",GiveSniper},
                {"giverifle",GiveRifle},
                {"givedynamite",GiveDynamite},
                {"takeweapon",TakeWeapon},
                {"giveammo",GiveAmmo},
                {"takeammo",TakeAmmo},
                {"fillammo",FillAmmo},
                {"emptyammo",EmptyAmmo},
                {"bailcar",BailCar},
                {"spawncar",SpawnCar},
                {"spawnballoon",SpawnBalloon},
                {"spawntrain",SpawnTrain},
                {"killcar",KillCar},
                {"killpcar",KillPlayerCar},
                {"killcars",KillCars},
                {"launchcar",LaunchCar},
                {"launchcars",LaunchCars},
                {"repairpcar",RepairPlayerCar},
                {"repaircars",RepairCars},
                {"bailhorse",BailHorse},
                {"agitate",Agitate},
                {"spawnhorse",SpawnHorse},
                {"killhorse",KillHorse},
                {"killhorses",KillHorses},
                {"launchhorse",LaunchHorse},
                {"launchhorses",LaunchHorses},
                {"revivehorses",ReviveHorses},
                {"tele_valentine",Teleport},
                {"tele_wallace",Teleport},
                {"tele_strawberry",Teleport},
                {"tele_denis",Teleport},
                {"tele_emerald",Teleport},
                {"tele_rhoads",Teleport},
                {"tele_vanhorn",Teleport},
                {"tele_annesburg",Teleport},
                {"tele_polter",Teleport},
                {"tele_blackwater",Teleport},
                {"tele_armadillo",Teleport},
                {"ohko",OHKO},
                {"invin",Invin},
                {"freeze",Freeze},
                {"drunk",Drunk},
                {"spin",Spin},
                {"shake",Shake},
                {"infammo",InfAmmo},
                {"reload",Reload},
                {"infstam",InfStam},
                {"infdead",InfDead},
                {"pacifist",Pacifist},
                {"superjump",SuperJump},
                {"lightning",Lightning},
                {"sunny",Weather},
                {"foggy",Weather},
                {"cloudy",Weather},
                {"rainy",Weather},
                {"snowy",Weather},
                {"blizzard",Weather},
                {"thunderstorm",Weather},
                {"sandstorm",Weather},
                {"model_animal",ChangeModel},
                {"model_stranger",ChangeModel},
                {"model_gang",ChangeModel},
                {"ragdoll",Ragdoll},
                {"test",SendMSG},
                {"voice",PlayVoice}
            };
            client.NetworkCycle();

            // Seeded here so that OnTick's change test starts from the real state. forceupdate
            // still forces the first status send.
            ismission = Game.InMission||Game.IsMissionActive;
            forceupdate = true;
        }

        /// <summary>
        /// Per-tick loop. It relays client messages, handles the arrest revert and pending model
        /// swaps, runs request handling every tenth tick and advances timers on every tick. Any
        /// exception is logged and the next tick starts fresh.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            // Incremented outside the try, so the count advances even on ticks that later throw.
            frame++;
            try
            {
                if (client == null)
                    return;
                if (client.connect)
                {
                    // Statuses are pushed only while connected, and only on the first connected
                    // tick or when the mission flag flips. Entering or leaving a mission resends
                    // them.
                    if (forceupdate || ((Game.InMission || Game.IsMissionActive) != ismission))
                    {
                        forceupdate = false;
                        ismission = Game.InMission || Game.IsMissionActive;
                        UpdateMissionEffects();
                    }
                }

                // One-shot flags raised by the client. Each is shown once as a subtitle and then
                // cleared here.
                if (client.connectmsg)
                {
                    Screen.PrintSubtitle("Crowd Control Connected");
                    client.connectmsg = false;
                }

                if (client.disconnectmsg)
                {
                    Screen.PrintSubtitle("Disconnected from Crowd Control");
                    client.disconnectmsg = false;
                    
                    // A disconnect undoes a non-player model by queuing playermodel. The swap
                    // block below applies it once the model is loaded and the player is on foot.
                    if (modelchange)
                    {
                        targetmodel = playermodel;
                        modelchange = false;
                    }
                }

                // Any non-empty message from the client is shown once and then cleared.
                if (client.message != "")
                {
                    Screen.PrintSubtitle(client.message);
                    client.message = "";
                }

                client.NetworkCycle();

                // While an arrest lasts, deadframe counts ticks. On the first tick the player
                // model is requested so that it can load in the background. At 130 ticks (about
                // 2.2 s at 60 FPS) a worn non-player model is queued to revert.
                if (Native.PLAYER.IS_PLAYER_BEING_ARRESTED((int)Game.Player, true))
                {
                    deadframe++;
                    if (deadframe == 1 && modelchange)
                    {
                        Native.STREAMING.REQUEST_MODEL((uint)playermodel.Hash, true);
                    }

                    // Clearing targetanimal here means that if the worn model was an animal, the
                    // swap block restores the saved weapons.
                    if (deadframe >= 130 && modelchange)
                    {
                        targetmodel = playermodel;
                        modelchange = false;
                        targetanimal = false;
                    }
                }
                else
                {
                    deadframe = 0;
                }
                // A pending swap waits until the player is out of any vehicle and off any mount.
                // Until then it is retried on every tick.
                if (targetmodel != null && Game.Player.Character.CurrentVehicle == null && !Game.Player.Character.IsOnMount)
                {
                    // The check repeats every tick until the requested model has streamed in.
                    // Nothing changes before that.
                    if (targetmodel.IsLoaded)
                    {
                        // The loadout is saved only on the first human-to-animal switch. The
                        // weapons list is filled before the model changes, and the flag stops a
                        // second save while already an animal.
                        if (targetanimal && !isanimal)
                        {
                            isanimal = true;
                            SaveWeapons();
                        }

                        Native.PLAYER.SET_PLAYER_MODEL(Game.Player.Handle, (uint)targetmodel.Hash, true);

                        // Global 35 is set to the player ped handle on both sides of the raw
                        // writes below.
                        GlobalCollection lib = Game.Globals;
                        lib[35].SetInt(Game.Player.Character.Handle);

                        // Writes the new model hash as a 64-bit value at two fixed global indices
                        // plus offsets. These constants must match the game's global layout;
                        // pointing at the wrong place corrupts memory.
                        unsafe
                        {
                            var err = lib[40].MemoryAddress + 39;
                            var ok = lib[1935630].MemoryAddress + 2;

                            *(long*)err = targetmodel.Hash;
                            *(long*)ok = targetmodel.Hash;
                        }

                        lib[35].SetInt(Game.Player.Character.Handle);
                        // Collision and dynamic physics are re-enabled on the ped after the model
                        // swap.
                        Native.ENTITY.SET_ENTITY_COLLISION(Game.Player.Character.Handle, true, true);
                        Native.ENTITY.SET_ENTITY_DYNAMIC(Game.Player.Character.Handle, true);

                        // Any model other than the two player hashes marks a change in progress.
                        // Returning to a player hash instead restores the saved outfit, attributes
                        // and dead eye, then sets health to the new maximum.
                        if (targetmodel.Hash != (int)PedHash.Player_Three && targetmodel.Hash != (int)PedHash.Player_Zero)
                        {
                            modelchange = true;
                        }
                        else
                        {
                            RestorePlayerAttributes();
                            int heath = Game.Player.Character.MaxHealth;
                            Game.Player.Character.Health = heath;
                        }

                        // Animal-to-human restores the weapons saved at the earlier switch. In
                        // every other case isanimal simply takes the target's flag, for example
                        // human to human or animal to animal.
                        if (!targetanimal && isanimal)
                        {
                            isanimal = false;
                            RestoreWeapons();
                        }
                        else
                            isanimal = targetanimal;

                        // The model is released and targetmodel is cleared, so this block runs
                        // once per swap. A new swap needs a fresh assignment.
                        Native.STREAMING.SET_MODEL_AS_NO_LONGER_NEEDED((uint)targetmodel.Hash);
                        targetmodel = null;

                        // Settles the possibly differently sized new model onto the ground at its
                        // current position.
                        Native.ENTITY.PLACE_ENTITY_ON_GROUND_PROPERLY(Game.Player.Character.Handle, true);
                    }
                }

                // Client cycling and request handling run on one tick in ten. Since RequestCycle
                // handles at most one request, throughput is about six requests per second at 60
                // FPS.
                if (frame % 10 == 0)
                {
                    if (client != null)
                    {
                        client.ClientCycle();
                        RequestCycle();
                    }
                }

                // Timers advance on every tick, connected or not. ProcessTimed itself pauses them
                // while isReady is false.
                ProcessTimed();
            }

            catch (Exception ex)
            {
                // Appends the exception to the log file; the tick ends here and the next tick
                // starts from the top.
                Log(ex.ToString());
            }
        }

        /// <summary>
        /// Stops the client and drops the reference, so any later tick or request cycle returns
        /// early.
        /// </summary>
        private void OnShutdown(object sender, EventArgs e)
        {
            if (client != null)
            {
                client.Stop();
                client = null;
            }
        }

        /// <summary>
        /// Appends one timestamped line to a file in the working directory. It performs a
        /// synchronous file write on each call.
        /// </summary>
        public static void Log(object message)
        {
            File.AppendAllText("MyModLogFile.log", DateTime.Now + " : " + message + Environment.NewLine);
        }

        /// <summary>
        /// False while paused, loading, dead, or without control while on foot. Control loss inside
        /// a vehicle still counts as ready. Requests and timers both use this gate.
        /// </summary>
        public static bool isReady()
        {
            if (Game.IsPaused)
                return false;
            else if (Game.IsLoading)
                return false;
            else if (!Game.Player.IsControlOn && Game.Player.Character.CurrentVehicle == null)
                return false;
            else if (Game.Player.IsDead)
                return false;
            
            return true;
        }

        /// <summary>
        /// Dequeues one request, answers retry if the game is not ready, and otherwise runs its
        /// handler and sends the handler's response.
        /// </summary>
        public void RequestCycle()
        {
            try
            {
                if (client == null || client.Requests.Count == 0)
                    return;

                CrowdControl.CrowdRequest req = null;

                // The request leaves the local queue here. A retry answer below is the only way it
                // is attempted again.
                req = client.Requests.Dequeue();

                string code = req.GetReqCode();
                Log("Request for " + code);

                // A retry tells the sender to resend later; the dequeued request is not kept
                // locally.
                if (!isReady())
                {
                    new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, "", 0).Send(ControlClient.Socket);
                    return;
                }

                CrowdControl.CrowdResponse res;

                try
                {
                    // The dictionary lookup throws for an unregistered code, and a handler may
                    // throw too. The inner catch answers both with a failure naming the code.
                    res = client.Delegate[code](client, req);

                    // A null handler result is reported as a failure for that code.
                    if (res == null)
                    {
                        new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_FAILURE, "Request error for '" + code + "'", 0).Send(ControlClient.Socket);
                    }

                    res.Send(ControlClient.Socket);
                }
                catch (Exception)
                {
                    new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_FAILURE, "Request error for '" + code + "'", 0).Send(ControlClient.Socket);
                }
            }
            catch (Exception)
            {
                // Any error outside the handler call, such as in dequeueing or in the readiness
                // check, stops the client entirely.
                client.Stop();
            }
        }

        /// <summary>
        /// Shows the player's current X, Y and Z as a subtitle and reports success.
        /// </summary>
        public static CrowdControl.CrowdResponse SendMSG(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            string s_pos = string.Format("X: {0} Y: {1} Z: {2}", Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z);
            RDR2.UI.Screen.PrintSubtitle(s_pos);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }
        #endregion


        /// <summary>
        /// Ragdolls the player. It returns retry when mounted during a mission, using the cached
        /// ismission flag.
        /// </summary>
        public static CrowdControl.CrowdResponse Ragdoll(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            Ped ped = Game.Player.Character;

            if (ismission && Game.Player.Character.IsOnMount)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            Native.PED.SET_PED_TO_RAGDOLL(ped, 5000, 5000, 0, false, false, "");
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Adds a fixed 10000 to the money value with no upper check, shows a subtitle and logs.
        /// </summary>
        public static CrowdControl.CrowdResponse GiveMoney(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            Game.Player.Money += 10000;
            RDR2.UI.Screen.PrintSubtitle("Giving Money");
            Log("Giving Money");

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// The amount is 100 times a number. That number is taken from the part after the first
        /// underscore if the code contains one, otherwise from req.quantity. "x_25" gives 2500 and
        /// quantity 3 gives 300. A non-numeric suffix throws in Int32.Parse, and RequestCycle turns
        /// that into a failure.
        /// </summary>
        public static CrowdControl.CrowdResponse GiveXMoney(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            int amnt = 0;
            string code = req.GetReqCode();
            if (code.Contains("_"))
            {
                code = code.Split('_')[1];
                amnt = Int32.Parse(code) * 100;
            }
            else
            {
                amnt = req.quantity * 100;
            }

            // A zero or negative result, such as quantity 0, becomes a retry instead of a no-op
            // success.
            if (amnt <= 0)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Game.Player.Money += amnt;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Takes exactly 10000 only when the balance covers it. A smaller balance is left untouched
        /// and the request is retried.
        /// </summary>
        public static CrowdControl.CrowdResponse TakeMoney(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (Game.Player.Money >= 10000)
                Game.Player.Money -= 10000;
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// The amount is derived as in GiveXMoney. It is refused when the amount is not positive or
        /// exceeds the balance, so the balance is not driven below zero.
        /// </summary>
        public static CrowdControl.CrowdResponse TakeXMoney(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            int amnt = 0;
            string code = req.GetReqCode();
            if (code.Contains("_"))
            {
                code = code.Split('_')[1];
                amnt = Int32.Parse(code) * 100;
            }
            else
            {
                amnt = req.quantity * 100;
            }

            if (amnt <= 0 || amnt > Game.Player.Money)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Game.Player.Money -= amnt;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Refused while an "ohko" or "invin" timer runs, because those timers own health. It heals
        /// MaxHealth/10, clamped to the maximum: with a maximum of 150 and health of 140, it adds
        /// 15 to reach 155, which is cut to 150. At full health it returns retry.
        /// </summary>
        public static CrowdControl.CrowdResponse HealPlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            if (GetTimed("ohko") != null||GetTimed("invin")!=null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);
            if (Game.Player.Character.Health < Game.Player.Character.MaxHealth)
            {
                int amnt = Game.Player.Character.Health;
                amnt += (Game.Player.Character.MaxHealth / 10);
                if (amnt > Game.Player.Character.MaxHealth)
                    amnt = Game.Player.Character.MaxHealth;
                Game.Player.Character.Health = amnt;
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets attribute core 0 to 0, returning retry if it is already 0. It is blocked while an
        /// "infstam" timer runs.
        /// </summary>
        public static CrowdControl.CrowdResponse EmptyHealthCore(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";


            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            // Core index 0 is the one this pair of handlers reads and writes; the core value is
            // treated as ranging from 0 to 100.
            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 0);

            if (coreval == 0)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 0, 0);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets attribute core 0 to 100, returning retry if it is already at 100. It is blocked
        /// while an "infstam" timer runs.
        /// </summary>
        public static CrowdControl.CrowdResponse FillHealthCore(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";


            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 0);

            if (coreval == 100)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 0, 100);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets stamina to 100 without checking whether it is already full. It is blocked while
        /// "infstam" runs, since that timer refills stamina every tick anyway.
        /// </summary>
        public static CrowdControl.CrowdResponse FillStamina(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            Native.Function.Call(Hash._SET_PED_STAMINA, Game.Player.Character.Handle, 100.0f);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Drains stamina by 100 and then writes core 1 back to its earlier value, so only the bar
        /// changes and the core is kept as it was.
        /// </summary>
        public static CrowdControl.CrowdResponse EmptyStamina(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 1);

            Native.Function.Call(Hash._CHANGE_PED_STAMINA, Game.Player.Character.Handle, -100.0f);
            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 1, coreval);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets stamina core 1 to 0, returning retry if it is already 0. It is blocked while
        /// "infstam" runs.
        /// </summary>
        public static CrowdControl.CrowdResponse EmptyStaminaCore(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 1);

            if (coreval ==0)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 1, 0);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets stamina core 1 to 100, returning retry if it is already there. It is blocked while
        /// "infstam" runs.
        /// </summary>
        public static CrowdControl.CrowdResponse FillStaminaCore(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 1);

            if (coreval == 100)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 1, 100);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Recharges dead eye by 100 unconditionally. It is blocked while "infdead" runs, since
        /// that timer recharges on every tick.
        /// </summary>
        public static CrowdControl.CrowdResponse FillDeadeye(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infdead") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            Native.Function.Call(Hash.SPECIAL_ABILITY_RECHARGE, Game.Player.Handle, 100.0f, 0, 0, 1);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Drains dead eye by 100 and then writes core 2 back to the value read first, so the drain
        /// leaves the core unchanged.
        /// </summary>
        public static CrowdControl.CrowdResponse EmptyDeadeye(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infdead") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 2);
            Native.Function.Call(Hash._SPECIAL_ABILITY_DRAIN, Game.Player.Handle, 100.0f, 0);
            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 2, coreval);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets core 2 to 0, returning retry if it is already 0. The guard checks the "infstam"
        /// timer, not "infdead".
        /// </summary>
        public static CrowdControl.CrowdResponse EmptyDeadeyeCore(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 2);

            if (coreval == 0)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 2, 0);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets core 2 to 100, returning retry if it is already 100. The guard checks the "infstam"
        /// timer.
        /// </summary>
        public static CrowdControl.CrowdResponse FillDeadeyeCore(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("infstam") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            int coreval = Native.Function.Call<Int32>(Hash.GET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 2);

            if (coreval == 100)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Native.Function.Call(Hash.SET_ATTRIBUTE_CORE_VALUE, Game.Player.Character.Handle, 2, 100);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Lowers health by MaxHealth/10 but not below 1, and only when health is above that step.
        /// With a maximum of 150: health 100 becomes 85 (15 damage), and health 15 is not above 15,
        /// so the request is retried.
        /// </summary>
        public static CrowdControl.CrowdResponse DamagePlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("ohko") != null||GetTimed("invin")!=null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            if (Game.Player.Character.Health > (Game.Player.Character.MaxHealth / 10))
            {
                int amnt = Game.Player.Character.Health;
                amnt -= (Game.Player.Character.MaxHealth / 10);

                if (amnt < 1)
                    amnt = 1;

                // Damage is the difference between current and target health, so ApplyDamage lands
                // on the computed value instead of setting health directly.
                Game.Player.Character.ApplyDamage(Game.Player.Character.Health- amnt);
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets health to the maximum. It returns retry if health is already full or while
        /// "ohko"/"invin" timers run.
        /// </summary>
        public static CrowdControl.CrowdResponse FullHealPlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("ohko") != null || GetTimed("invin") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);
            if (Game.Player.Character.Health < Game.Player.Character.MaxHealth)
            {
                int amnt = Game.Player.Character.MaxHealth;;
                Game.Player.Character.Health = amnt;
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Applies a flat 500 damage. It is blocked while "ohko" or "invin" runs, so those timers
        /// cannot be cut short by a kill.
        /// </summary>
        public static CrowdControl.CrowdResponse KillPlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("ohko") != null || GetTimed("invin") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            Game.Player.Character.ApplyDamage(500);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Pushes the on-foot player upward with a force of 35. It returns retry while frozen,
        /// mounted or in a vehicle.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchPlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("freeze") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            if (Game.Player.Ped.IsOnMount)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            if (Game.Player.Character.CurrentVehicle != null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }
            else
            {
                // An upward speed above 5 means the player is already rising, for example from an
                // earlier launch, so stacking another push is refused.
                if (Game.Player.Character.Velocity.Z <= 5f)
                {
                    Game.Player.Character.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 35.0f));
                }
                else
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Same checks as LaunchPlayer, with an upward force of 100 instead of 35.
        /// </summary>
        public static CrowdControl.CrowdResponse MegaLaunchPlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (GetTimed("freeze") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            if (Game.Player.Ped.IsOnMount)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            if (Game.Player.Character.CurrentVehicle != null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }
            else
            {
                if (Game.Player.Character.Velocity.Z <= 5f)
                {
                    Game.Player.Character.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 100.0f));
                }
                else
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Explosion centred on the player's position, with no retry conditions.
        /// </summary>
        public static CrowdControl.CrowdResponse ExplodePlayer(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            World.AddExplosion(Game.Player.Character.Position, 0, 5.0f, 5.0f);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Explosion 15 units ahead along the normalized facing vector, so it lands in front of the
        /// player instead of on them.
        /// </summary>
        public static CrowdControl.CrowdResponse Explode(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            World.AddExplosion(Game.Player.Character.Position+Game.Player.Character.ForwardVector.Normalized*15f, 0, 5.0f, 5.0f);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Creates one random ped from the eleven-entry list 3 units in front of the player, sets
        /// it wandering and tracks it for later cleanup.
        /// </summary>
        public static CrowdControl.CrowdResponse SpawnNPC(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            Ped ped;
            PedHash[] peds ={
                PedHash.AfricanAmericanMaleStoryComplte01,
                PedHash.GenericWildWestMale01,
                PedHash.HispanicMaleRider01,
                PedHash.IrishMaster01,
                PedHash.ChineseOldMan01,
                PedHash.ChineseMaleOld01,
                PedHash.Boatman01,
                PedHash.Moonshiner01,
                PedHash.Outlaw_European_01,
                PedHash.Trespasser01,
                PedHash.Farmer01
            };
            PedHash thisPed = peds[rnd.Next(peds.Length)];
            ped = World.CreatePed(thisPed, Game.Player.Character.Position + (Game.Player.Character.ForwardVector * 3), 0f);
            ped.Task.WanderAround();

            AddSpawn(ped);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Creates eight random peds within 3 units of the player. All of them wander and all are
        /// tracked, so a crowd adds eight entries toward the 48-ped cap.
        /// </summary>
        public static CrowdControl.CrowdResponse SpawnCrowd(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            PedHash[] peds ={
                PedHash.AfricanAmericanMaleStoryComplte01,
                PedHash.GenericWildWestMale01,
                PedHash.HispanicMaleRider01,
                PedHash.IrishMaster01,
                PedHash.ChineseOldMan01,
                PedHash.ChineseMaleOld01,
                PedHash.Boatman01,
                PedHash.Moonshiner01,
                PedHash.Outlaw_European_01,
                PedHash.Trespasser01,
                PedHash.Farmer01
            };
            PedHash thisPed;

            Ped ped;
            for (var i = 0; i < 8; i++)
            {
                thisPed = peds[rnd.Next(peds.Length)];
                ped = World.CreatePed(thisPed, Game.Player.Character.Position.Around(3f), 0f);
                ped.Task.WanderAround();
                AddSpawn(ped);
            }
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Spawns eight random peds around the player, puts each into the two relationship groups
        /// passed here, clears its tasks and sends it into combat with the player.
        /// </summary>
        public static CrowdControl.CrowdResponse Ambush(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            PedHash[] peds ={
                PedHash.AfricanAmericanMaleStoryComplte01,
                PedHash.GenericWildWestMale01,
                PedHash.HispanicMaleRider01,
                PedHash.IrishMaster01,
                PedHash.ChineseOldMan01,
                PedHash.ChineseMaleOld01,
                PedHash.Boatman01,
                PedHash.Moonshiner01,
                PedHash.Outlaw_European_01,
                PedHash.Trespasser01,
                PedHash.Farmer01
            };
            PedHash thisPed;

            Ped ped;
            for (var i = 0; i < 8; i++)
            {
                thisPed = peds[rnd.Next(peds.Length)];
                ped = World.CreatePed(thisPed, Game.Player.Character.Position.Around(3f), 0f);
                Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, ped.Handle, 5, true);
                Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, ped.Handle, 46, true);
                // Tasks are cleared before the combat task so that spawn-time behaviour does not
                // override it.
                ped.Task.ClearTasks(true);
                ped.Task.Combat(Game.Player.Character, 100000);
                AddSpawn(ped);
            }
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Same as Ambush, but with the animal pool. Each animal is also told to fight hated
        /// targets within 20 units.
        /// </summary>
        public static CrowdControl.CrowdResponse AnimalAmbush(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            PedHash[] peds ={
                PedHash.Bear_01,
                PedHash.Boar_01,
                PedHash.Buck_01,PedHash.Cougar_01,
                PedHash.Javalina_01,
                PedHash.ChickenHawk_01,
                PedHash.Coyote_01,
                PedHash.Wolf_01,
                PedHash.Rabbit_02,
                (PedHash)3753204865u,
                PedHash.ReinNorthAmerica_01
            };
            PedHash thisPed;
            
            Ped ped;
            for (var i = 0; i < 8; i++)
            {
                thisPed = peds[rnd.Next(peds.Length)];
                ped = World.CreatePed(thisPed, Game.Player.Character.Position.Around(3f), 0f);
                Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, ped.Handle, 5, true);
                Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, ped.Handle, 46, true);
                ped.Task.ClearTasks(true);
                ped.Task.Combat(Game.Player.Character, 100000);
                ped.Task.FightAgainstHatedTargets(20f);
                AddSpawn(ped);
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Starts as retry and becomes success only if a ped matches. It turns the first living,
        /// non-player human within 15 units against the player and then stops searching.
        /// </summary>
        public static CrowdControl.CrowdResponse FightNPC(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        // Skips null, non-human, player and dead peds, and peds whose relationship
                        // group equals the fight field.
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && !npc.IsDead && (RelationshipGroup)npc.RelationshipGroup != fight && npc.Position.DistanceTo(Game.Player.Character.Position) < 15f)
                        {

                            Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, npc.Handle, 5, true);
                            Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, npc.Handle, 46, true);
                            npc.Task.ClearTasks(true);
                            npc.Task.Combat(Game.Player.Character, 10000);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Like FightNPC but with a 25-unit radius and no break, so every matching human is turned
        /// hostile. Success means at least one matched.
        /// </summary>
        public static CrowdControl.CrowdResponse FightNPCs(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && !npc.IsDead && (RelationshipGroup)npc.RelationshipGroup != fight && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {

                            Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, npc.Handle, 5, true);
                            Native.Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, npc.Handle, 46, true);
                            npc.Task.ClearTasks(true);
                            npc.Task.Combat(Game.Player.Character, 10000);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Launches the first living human within 20 units who is on foot and not already rising
        /// (vertical speed under 4), with an upward force of 40.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchNPC(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && !npc.IsDead && npc.Velocity.Z < 4f && npc.CurrentVehicle == null && npc.Position.DistanceTo(Game.Player.Character.Position) < 20f)
                        {
                            npc.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 40.0f));
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Like LaunchNPC with a 25-unit radius, applied to every match instead of the first.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchNPCs(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && !npc.IsDead && npc.Velocity.Z < 4f && npc.CurrentVehicle == null && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {
                            npc.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 40.0f));
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Kills the first living human within 25 units with 500 damage. It returns retry when
        /// mounted during a mission.
        /// </summary>
        public static CrowdControl.CrowdResponse KillNPC(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (ismission && Game.Player.Character.IsOnMount)
                    return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && !npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {
                            npc.ApplyDamage(500);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Kills the first living horse within 25 units, excluding any ped whose handle matches one
        /// of the three player-related handles. It returns retry when mounted in a mission.
        /// </summary>
        public static CrowdControl.CrowdResponse KillHorse(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (ismission && Game.Player.Character.IsOnMount)
                    return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && !npc.IsPlayer && !npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {
                            // The horse test runs on the ped's model hash, so any species the
                            // native accepts as a horse qualifies, whether or not it is ridden.
                            bool is_horse = Native.Function.Call<bool>(Hash.IS_THIS_MODEL_A_HORSE, npc.Model.Hash);
                            if (is_horse)
                            {
                                // A candidate is skipped when its handle equals any of the three
                                // handles these natives return for the player handle.
                                int PED = Native.Function.Call<int>(Hash.PLAYER_PED_ID, Game.Player.Handle);
                                int HORSE = Native.Function.Call<int>(Hash.GET_MOUNT, Game.Player.Handle);
                                int VEHIC = Native.Function.Call<int>(Hash.GET_VEHICLE_PED_IS_USING, Game.Player.Handle);
                                if (npc.Handle != HORSE && npc.Handle != PED && npc.Handle != VEHIC)
                                {
                                    npc.ApplyDamage(500);
                                    status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);


        }

        /// <summary>
        /// KillHorse without the break: every qualifying horse within 25 units takes 500 damage.
        /// </summary>
        public static CrowdControl.CrowdResponse KillHorses(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (ismission && Game.Player.Character.IsOnMount)
                    return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && !npc.IsPlayer && !npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {
                            bool is_horse = Native.Function.Call<bool>(Hash.IS_THIS_MODEL_A_HORSE, npc.Model.Hash);
                            if (is_horse)
                            {
                                int PED = Native.Function.Call<int>(Hash.PLAYER_PED_ID, Game.Player.Handle);
                                int HORSE = Native.Function.Call<int>(Hash.GET_MOUNT, Game.Player.Handle);
                                int VEHIC = Native.Function.Call<int>(Hash.GET_VEHICLE_PED_IS_USING, Game.Player.Handle);
                                if (npc.Handle != HORSE && npc.Handle != PED && npc.Handle != VEHIC)
                                {
                                    npc.ApplyDamage(500);
                                    status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);


        }

        /// <summary>
        /// Pushes the first qualifying living horse within 20 units upward with a force of 50.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchHorse(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && !npc.IsPlayer && !npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 20f)
                        {
                            bool is_horse = Native.Function.Call<bool>(Hash.IS_THIS_MODEL_A_HORSE, npc.Model.Hash);
                            if (is_horse)
                            {
                                int PED = Native.Function.Call<int>(Hash.PLAYER_PED_ID, Game.Player.Handle);
                                int HORSE = Native.Function.Call<int>(Hash.GET_MOUNT, Game.Player.Handle);
                                int VEHIC = Native.Function.Call<int>(Hash.GET_VEHICLE_PED_IS_USING, Game.Player.Handle);
                                if (npc.Handle != HORSE && npc.Handle != PED && npc.Handle != VEHIC)
                                {
                                    npc.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 50.0f));
                                    status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Pushes every qualifying living horse within 35 units upward with a force of 50.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchHorses(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && !npc.IsPlayer && !npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 35f)
                        {
                            bool is_horse = Native.Function.Call<bool>(Hash.IS_THIS_MODEL_A_HORSE, npc.Model.Hash);
                            if (is_horse)
                            {
                                int PED = Native.Function.Call<int>(Hash.PLAYER_PED_ID, Game.Player.Handle);
                                int HORSE = Native.Function.Call<int>(Hash.GET_MOUNT, Game.Player.Handle);
                                int VEHIC = Native.Function.Call<int>(Hash.GET_VEHICLE_PED_IS_USING, Game.Player.Handle);
                                if (npc.Handle != HORSE && npc.Handle != PED && npc.Handle != VEHIC)
                                {
                                    npc.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 50.0f));
                                    status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Applies 500 damage to every living human within 25 units. It returns retry when mounted
        /// during a mission.
        /// </summary>
        public static CrowdControl.CrowdResponse KillNPCs(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (ismission && Game.Player.Character.IsOnMount)
                    return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);


                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && !npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {
                            npc.ApplyDamage(500);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// The filter requires npc.IsDead, so only dead horses within 25 units are resurrected.
        /// Success means at least one was.
        /// </summary>
        public static CrowdControl.CrowdResponse ReviveHorses(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && !npc.IsPlayer && npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                        {
                            bool is_horse = Native.Function.Call<bool>(Hash.IS_THIS_MODEL_A_HORSE, npc.Model.Hash);
                            if (is_horse)
                            {
                                int PED = Native.Function.Call<int>(Hash.PLAYER_PED_ID, Game.Player.Handle);
                                int HORSE = Native.Function.Call<int>(Hash.GET_MOUNT, Game.Player.Handle);
                                int VEHIC = Native.Function.Call<int>(Hash.GET_VEHICLE_PED_IS_USING, Game.Player.Handle);
                                if (npc.Handle != HORSE && npc.Handle != PED && npc.Handle != VEHIC)
                                {
                                    Native.Function.Call(Hash.RESURRECT_PED, npc.Handle);
                                    status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Resurrects every dead human within 25 units. Nothing happens and the result is retry
        /// when none are found.
        /// </summary>
        public static CrowdControl.CrowdResponse ReviveNPCs(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Ped[] peds = World.GetAllPeds();

                if (peds != null)
                {
                    foreach (Ped npc in peds)
                    {
                        if (npc != null && npc.IsHuman && !npc.IsPlayer && npc.IsDead && npc.Position.DistanceTo(Game.Player.Character.Position) < 25f)
                         { 
                            Native.Function.Call(Hash.RESURRECT_PED, npc.Handle);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// The weapon handlers give a weapon only if the player lacks it, otherwise they return
        /// retry. The ammo passed with Give is the starting count.
        /// </summary>
        public static CrowdControl.CrowdResponse GiveHatchet(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.Hatchet01))
                Game.Player.Character.Weapons.Give(WeaponHash.Hatchet01);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse GivePistol(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.SemiAutoPistol))
                Game.Player.Character.Weapons.Give(WeaponHash.SemiAutoPistol, 36);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse GiveRevolver(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.Revolver))
                Game.Player.Character.Weapons.Give(WeaponHash.Revolver, 36);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse GiveRepeater(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.Repeater))
                Game.Player.Character.Weapons.Give(WeaponHash.Repeater, 36);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse GiveShotgun(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.SawedOffShotgun))
                Game.Player.Character.Weapons.Give(WeaponHash.SawedOffShotgun, 24);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse GiveSniper(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            // Gives BowVarmint01 with 24 ammo, following the same has-check pattern.
            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.BowVarmint01))
                Game.Player.Character.Weapons.Give(WeaponHash.BowVarmint01, 24);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse GiveRifle(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.Rifle_Improved))
                Game.Player.Character.Weapons.Give(WeaponHash.Rifle_Improved, 36);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Gives two sticks of dynamite when none are owned.
        /// </summary>
        public static CrowdControl.CrowdResponse GiveDynamite(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!Game.Player.Character.Weapons.HasWeapon(WeaponHash.Dynamite))
                Game.Player.Character.Weapons.Give(WeaponHash.Dynamite, 2);
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Picks a random model from the pool named by the code, queues it in targetmodel for
        /// OnTick to apply and starts a 60-second "model_" timer whose end reverts the model.
        /// </summary>
        public static CrowdControl.CrowdResponse ChangeModel(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            PedHash[] arthurs ={
                PedHash.Arthur01,
                PedHash.Arthur02,
                (PedHash)3728088421u,
                PedHash.Arthur_MP_Wht_Special_01,
                PedHash.Female01SFY,
                PedHash.Male18SMM_Arthur_UNIQUE,
                PedHash.NorthAmCrpsMale01,
                PedHash.CornishHenMale02,
                PedHash.RioBrancoMale01,
                (PedHash)3663302844u
            };
            PedHash[] strangers ={
                (PedHash)2208091308u,
                PedHash.BillWilliamsonMain01,
                PedHash.AlphaBearOutlaw_01,
                PedHash.AmericanFemaleOutlaw01,
                PedHash.BountyHunterAfrAmMale01,
                PedHash.BountyHunter01,
                PedHash.CentralAmericaProspector01,
                PedHash.ChineseAfflicted01,
                PedHash.CentralAmerica01France
            };
            PedHash[] animals ={
                PedHash.Bear_01,
                PedHash.Boar_01,
                PedHash.Buck_01,PedHash.Cougar_01,
                PedHash.Javalina_01,
                PedHash.ChickenHawk_01,
                PedHash.Coyote_01,
                PedHash.Wolf_01,
                PedHash.Rabbit_02,
                (PedHash)3753204865u,
                PedHash.ReinNorthAmerica_01
            };

            // Only one model change can be active: a worn non-player model, an animal model, a
            // pending target or a running model_ timer all lead to retry. Being in a vehicle or on
            // a mount does too, because OnTick only swaps on foot.
            if (modelchange || isanimal)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            if (targetmodel != null || Game.Player.Character.CurrentVehicle != null || Game.Player.Character.IsOnMount || GetTimedPrefix("model_")!=null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            PedHash thisPed;

            switch (req.code)
            {
                case "model_animal":
                    // Picks again until the model differs from the current one. The loop only ends
                    // once such a pick occurs, so each pool must keep at least one model other
                    // than whatever the player is wearing.
                    do
                    {
                        thisPed = animals[rnd.Next(animals.Length)];
                    } while ((int)thisPed == Game.Player.Character.Model.Hash);
                    targetanimal = true;
                    Vector3 playerPos = Game.Player.Character.Position;
                    // The animal change goes ahead only when the player's position counts as a
                    // point on a road; otherwise it is a retry.
                    if (!Native.Function.Call<bool>(Hash.IS_POINT_ON_ROAD, playerPos.X, playerPos.Y, playerPos.Z))
                    {
                        status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                        return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                    }
                    break;
                case "model_gang":
                    do
                    {
                        thisPed = arthurs[rnd.Next(arthurs.Length)];
                    } while ((int)thisPed == Game.Player.Character.Model.Hash);
                    targetanimal = false;
                    break;
                case "model_stranger":
                    do
                    {
                        thisPed = strangers[rnd.Next(strangers.Length)];
                    } while ((int)thisPed == Game.Player.Character.Model.Hash);
                    targetanimal = false;
                    break;
                default:
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                    return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            Log("Model change: " + thisPed.ToString());

            Model current = Game.Player.Character.Model;
            
            // The player model and its attributes are captured only while a player hash is worn,
            // so playermodel and the snapshot keep the last story model state.
            if (current.Hash == (int)PedHash.Player_Three || current.Hash == (int)PedHash.Player_Zero)
            {
                playermodel = current;
                SavePlayerAttributes();
            }

            // Streaming starts here. OnTick polls IsLoaded and performs the swap later, once
            // loading finishes.
            Native.Function.Call(Hash.REQUEST_MODEL, (uint)thisPed, true );
            targetmodel = new Model(thisPed);

            var timer = StartTimed(req, 60000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            // A success with the remaining time in milliseconds is sent at once. The running
            // response returned here, carrying the same duration, is then sent by RequestCycle.
            // For 60000 ms at 60 FPS there are 3600 ticks, which convert back to 60000.
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur*1000/Game.FPS)).Send(ControlClient.Socket);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Removes the held weapon unless the player is an animal or unarmed.
        /// </summary>
        public static CrowdControl.CrowdResponse TakeWeapon(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (!isanimal&&Game.Player.Character.Weapons.Current!=null && Game.Player.Character.Weapons.Current.Hash!= WeaponHash.Unarmed)
            {
                Game.Player.Character.Weapons.Remove(Game.Player.Character.Weapons.Current);
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Adds a tenth of a per-type cap to the held weapon's ammo, at least 1 and clamped to the
        /// cap. Cap 200 with 190 held gives 190 + 20 = 210, cut to 200. For dynamite the step is
        /// 8/10 = 0, which becomes 1.
        /// </summary>
        public static CrowdControl.CrowdResponse GiveAmmo(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            int maxammo = 0;

            if (!isanimal && Game.Player.Character.Weapons.Current != null && Game.Player.Character.Weapons.Current.Hash != WeaponHash.Unarmed)
            {
                // Only these ammo types have caps here. Any other type ends the request as a
                // retry, before any change.
                switch (Game.Player.Character.Weapons.Current.CurrentAmmoType)
                {
                    case eAmmoType.BarVarmint01:
                        maxammo = 100;
                        break;
                    case eAmmoType.Arrow_Lines01:
                        maxammo = 100;
                        break;
                    case eAmmoType.ArrowLinesPoison01: 
                        maxammo = 100;
                        break;
                    case eAmmoType.UP_Shotgun01: 
                        maxammo = 200;
                        break;
                    case eAmmoType.UP_Shotgun02: 
                        maxammo = 200;
                        break;
                    case eAmmoType.Flare01:
                        maxammo = 60;
                        break;
                    case eAmmoType.Dynamite01: 
                        maxammo = 8;
                        break;
                    default:
                        status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                        return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                }
                // Already at or above the cap means the request is retried.
                if (Game.Player.Character.Weapons.Current.Ammo >= maxammo)
                {
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                    return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                }
                int amnt = maxammo / 10;
                if (amnt < 1)
                    amnt = 1;
                amnt += Game.Player.Character.Weapons.Current.Ammo;
                if (amnt > maxammo)
                    amnt = maxammo;
                Game.Player.Character.Weapons.Current.Ammo = amnt;
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Removes a tenth of the cap (at least 1) through a clip-removal native, passing a fixed
        /// final constant. It requires some ammo and a type listed in the table.
        /// </summary>
        public static CrowdControl.CrowdResponse TakeAmmo(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            int maxammo = 0;

            if (!isanimal && Game.Player.Character.Weapons.Current != null && Game.Player.Character.Weapons.Current.Hash != WeaponHash.Unarmed && Game.Player.Character.Weapons.Current.Ammo>0)
            {
                switch (Game.Player.Character.Weapons.Current.CurrentAmmoType)
                {
                    case eAmmoType.BarVarmint01:
                        maxammo = 100;
                        break;
                    case eAmmoType.Arrow_Lines01:
                        maxammo = 100;
                        break;
                    case eAmmoType.ArrowLinesPoison01:
                        maxammo = 100;
                        break;
                    case eAmmoType.UP_Shotgun01:
                        maxammo = 200;
                        break;
                    case eAmmoType.UP_Shotgun02:
                        maxammo = 200;
                        break;
                    case eAmmoType.Flare01:
                        maxammo = 60;
                        break;
                    case eAmmoType.Dynamite01:
                        maxammo = 8;
                        break;
                    default:
                        status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                        return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                }
                int amnt = maxammo / 10;
                if (amnt < 1)
                    amnt = 1;
                Native.Function.Call(Hash.REMOVE_AMMO_IN_CLIP, Game.Player.Character.Handle, (uint)Game.Player.Character.Weapons.Current.CurrentAmmoType, amnt, 2691916518);
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets the held weapon's ammo straight to its type's cap. It returns retry if already at
        /// or above the cap, or for unlisted types.
        /// </summary>
        public static CrowdControl.CrowdResponse FillAmmo(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            int maxammo = 0;

            if (!isanimal && Game.Player.Character.Weapons.Current != null && Game.Player.Character.Weapons.Current.Hash != WeaponHash.Unarmed)
            {
                switch (Game.Player.Character.Weapons.Current.CurrentAmmoType)
                {
                    case eAmmoType.BarVarmint01:
                        maxammo = 100;
                        break;
                    case eAmmoType.Arrow_Lines01:
                        maxammo = 100;
                        break;
                    case eAmmoType.ArrowLinesPoison01:
                        maxammo = 100;
                        break;
                    case eAmmoType.UP_Shotgun01:
                        maxammo = 200;
                        break;
                    case eAmmoType.UP_Shotgun02:
                        maxammo = 200;
                        break;
                    case eAmmoType.Flare01:
                        maxammo = 60;
                        break;
                    case eAmmoType.Dynamite01:
                        maxammo = 8;
                        break;
                    default:
                        status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                        return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                }
                if (Game.Player.Character.Weapons.Current.Ammo >= maxammo)
                {
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                    return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                }
                int amnt = maxammo;
                Game.Player.Character.Weapons.Current.Ammo = amnt;
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Removes the weapon's whole current ammo count through the same clip-removal native,
        /// using the same type table as a filter.
        /// </summary>
        public static CrowdControl.CrowdResponse EmptyAmmo(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            int maxammo = 0;

            if (!isanimal && Game.Player.Character.Weapons.Current != null && Game.Player.Character.Weapons.Current.Hash != WeaponHash.Unarmed && Game.Player.Character.Weapons.Current.Ammo>0)
            {
                switch (Game.Player.Character.Weapons.Current.CurrentAmmoType)
                {
                    case eAmmoType.BarVarmint01:
                        maxammo = 100;
                        break;
                    case eAmmoType.Arrow_Lines01:
                        maxammo = 100;
                        break;
                    case eAmmoType.ArrowLinesPoison01:
                        maxammo = 100;
                        break;
                    case eAmmoType.UP_Shotgun01:
                        maxammo = 200;
                        break;
                    case eAmmoType.UP_Shotgun02:
                        maxammo = 200;
                        break;
                    case eAmmoType.Flare01:
                        maxammo = 60;
                        break;
                    case eAmmoType.Dynamite01:
                        maxammo = 8;
                        break;
                    default:
                        status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                        return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
                }
                int amnt = Game.Player.Character.Weapons.Current.Ammo;
                Native.Function.Call(Hash.REMOVE_AMMO_IN_CLIP, Game.Player.Character.Handle, (uint)Game.Player.Character.Weapons.Current.CurrentAmmoType, amnt, 2691916518);
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Passes 5000 to the wanted-level multiplier native and always reports success.
        /// </summary>
        public static CrowdControl.CrowdResponse WantedUp(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            Native.Function.Call(Hash.SET_WANTED_LEVEL_MULTIPLIER, Game.Player.Handle, 5000);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Reads a value from one native and passes it plus 5000 to another, always reporting
        /// success.
        /// </summary>
        public static CrowdControl.CrowdResponse WantedDown(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            int amt = Native.Function.Call<int>(Hash.GET_PLAYER_WANTED_LEVEL_DEAD_EYE,Game.Player.Handle);
            Native.Function.Call(Hash.SET_WANTED_LEVEL_AT_MAX, Game.Player.Handle, amt+5000);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Tasks the player to leave the current vehicle, but only when seated and not still
        /// getting in.
        /// </summary>
        public static CrowdControl.CrowdResponse BailCar(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (Game.Player.Character.CurrentVehicle != null && Game.Player.Character.IsInVehicle && !Game.Player.Character.IsGettingIntoAVehicle)
            {
                Game.Player.Character.Task.LeaveVehicle(Game.Player.Character.CurrentVehicle);
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Tasks the player to dismount, only while actually mounted.
        /// </summary>
        public static CrowdControl.CrowdResponse BailHorse(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (Game.Player.Character.CurrentMount != null && Game.Player.Character.IsOnMount)
            {
                Game.Player.Character.Task.DismountAnimal();
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }
        
        /// <summary>
        /// Agitates the player's current mount, only while mounted.
        /// </summary>
        public static CrowdControl.CrowdResponse Agitate(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (Game.Player.Character.CurrentMount != null && Game.Player.Character.IsOnMount)
            {
                Native.PED._HORSE_AGITATE(Game.Player.Character.CurrentMount, false);
            }
            else
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }
        
        /// <summary>
        /// Makes the player ped speak a fixed speech line in a fixed voice through a native that
        /// takes a pointer to ScriptedSpeechParams.
        /// </summary>
        public static unsafe CrowdControl.CrowdResponse PlayVoice(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            // Shows the process's pointer size and the size of UInt32 as a subtitle. The params
            // layout relies on 8-byte pointers.
            Screen.PrintSubtitle($"{sizeof(char*)} {sizeof(UInt32)}");
            // The native reads narrow, NUL-terminated C strings. Both are pinned so the pointers
            // stored in Params stay valid during the native call.
            fixed (byte* speechName = Encoding.ASCII.GetBytes("ALERT_POSSIBLE_SUSPECT_MALE_01\0"))
            fixed (byte* voiceName = Encoding.ASCII.GetBytes("0405_U_M_M_RhdSheriff_01\0"))
            {
                 // The params struct lives on the stack, and its address is valid only inside this
                 // fixed block, which is also where the call happens.
                 ScriptedSpeechParams Params = new ScriptedSpeechParams()
                 {
                     variation = 1,
                     speechParamHash = 1017772929Ul,
                     listenerPed = 0,
                     syncOverNetwork = 1,
                     v7 = 1,
                     v8 = 1,

                     speechName = speechName,
                     voiceName = voiceName
                 };
                 Function.Call(Hash.ADD_PED_SCRIPTED_SPEECH, Game.Player.Character.Handle, (int*)&Params);
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Spawns one of fifteen vehicle models 3 units ahead. Heading plus 90 turns it side-on to
        /// the player, and it is settled on the ground and tracked for cleanup.
        /// </summary>
        public static CrowdControl.CrowdResponse SpawnCar(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";
            VehicleHash[] blah = { VehicleHash.Automobile02, VehicleHash.BodhiWagon01, VehicleHash.BoxWagon01, VehicleHash.T20, VehicleHash.FreightHandCart, VehicleHash.BikeHistoric02, VehicleHash.Moonshiner01, VehicleHash.PatrolWagon01_WW, VehicleHash.PrisonWagon01, VehicleHash.Rowboat01, VehicleHash.StageCoach01, VehicleHash.Steamer02, VehicleHash.Surrey01, VehicleHash.WorkWagon02, VehicleHash.Wagon02X };
            VehicleHash thisCar = blah[rnd.Next(blah.Length)];
            Vehicle car = World.CreateVehicle(thisCar, Game.Player.Character.Position + (Game.Player.Character.ForwardVector * 3), Game.Player.Character.Heading + 90);
            car.PlaceOnGround();
            AddSpawn(car);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Spawns a single fixed vehicle model 4 units ahead, side-on, and tracks it like other
        /// vehicles.
        /// </summary>
        public static CrowdControl.CrowdResponse SpawnBalloon(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            VehicleHash thisCar = (VehicleHash)1588640480;
            Vehicle car = World.CreateVehicle(thisCar, Game.Player.Character.Position + (Game.Player.Character.ForwardVector * 4), Game.Player.Character.Heading + 90);
            car.PlaceOnGround();
            AddSpawn(car);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Spawns the Train03 vehicle 4 units ahead and settles it on the ground. It is tracked in
        /// vspawns like any car.
        /// </summary>
        public static CrowdControl.CrowdResponse SpawnTrain(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            VehicleHash thisCar = VehicleHash.Train03;
            Vehicle car = World.CreateVehicle(thisCar, Game.Player.Character.Position + (Game.Player.Character.ForwardVector * 4), Game.Player.Character.Heading + 90);
            car.PlaceOnGround();
            AddSpawn(car);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Spawns one random horse or mule from the pool 3 units ahead, turned side-on. It goes
        /// into the ped list and so counts toward the 48-ped cap.
        /// </summary>
        public static CrowdControl.CrowdResponse SpawnHorse(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            PedHash[] blah ={ 
                PedHash.Horse_A_01,
                PedHash.Horse_B_01,
                PedHash.Horse_MP_Appaloosa_01,
                (PedHash)2615308499u,
                PedHash.Horse_MP_Dappledbay_11,
                PedHash.Horse_MP_Dojun_05,
                PedHash.Horse_MP_Missouri_01,
                PedHash.Horse_MP_Thoroughbred_32,
                PedHash.Mule_02,
                PedHash.Mule_04,
                PedHash.Horse_Archer_01,
                PedHash.Horse_Kentuckysaddle_GRY_08,
                PedHash.Horse_MP_Winter_8,
                PedHash.Horse_MP_American_Paint_01,
                (PedHash)3265689970u,
                PedHash.Horse_MP_Mustang_01,
                PedHash.Horse_MP_Kladruber_01,
                PedHash.Horse_Appaloosa_01,
                PedHash.Horse_MP_Andalusian_01,
                PedHash.Horse_Mp_DappleBay_10,
                PedHash.Mule_01,
                PedHash.Horse_Mp_Hungarian,
                PedHash.Horse_Morgan_03,
                PedHash.Horse_MP_Bay_01,
                PedHash.Horse_Mp_ShireDappleGray_06,
                PedHash.Horse_MP_Turkoman_02,
                PedHash.Horse_MP_Thoroughbred_29,
                PedHash.Horse_MP_Silver_Mane_01,
                PedHash.Horse_MP_Dapplebay_03,
                PedHash.Horse_MP_Turkmen_03,
                PedHash.Horse_MP_Black_12,
                PedHash.Horse_MP_Belgian_Seg_01,
                PedHash.Horse_MP_Shaggydraft_01,
                PedHash.Horse_MP_TennBlood_03,
                PedHash.Horse_Mp_ShireBay_07,
                PedHash.Horse_Mp_Tobiano_15,
                PedHash.Horse_MP_Chestnutpinto_10,
                PedHash.Horse_Kentuckysaddle_WHIPOO_06,
                PedHash.Horse_MP_Cheyenne_01,
                PedHash.Horse_MP_Mustang_FeatherAndBone_01,
                PedHash.Horse_MP_TennBlood_08,
                PedHash.Horse_MP_Truffle_01,
                PedHash.Horse_Mp_Tobiano_17,
                PedHash.Horse_MP_Mustang_Heathens_01,
                PedHash.Horse_MP_AmericanStandardbred_02,
                PedHash.Horse_MP_Hungarian_Hal_01,
                PedHash.Horse_MP_Silver_12,
                PedHash.Horse_Mp_Tobiano_18,
                PedHash.Horse_MP_Tobiano_12,
                PedHash.Horse_MP_Winter_Black_01,
                PedHash.Horse_Mp_Tobiano_19,
                PedHash.Horse_MP_Brindle_02,
                PedHash.Horse_Kentuckysaddle_BLK_05,
                PedHash.Horse_MP_Winter_White_01,
                PedHash.Horse_RedDeadStallion_01,
                PedHash.Horse_MP_TennBlood_06,
                PedHash.Horse_MP_Chestnutpinto_11,
                PedHash.Horse_Morgan_02,
                PedHash.Horse_MP_AmericanStandardbred_07,
                PedHash.Horse_MP_Bay_10,
                PedHash.Horse_Hungarian_01,
                PedHash.Horse_MP_Thoroughbred_31,
                PedHash.Horse_MP_Turkoman_01,
                PedHash.Horse_Mp_ShireBay_08,
                PedHash.Horse_Mp_DappleBay_09,
                PedHash.Horse_Mp_Tobiano_13,
                PedHash.Horse_Mp_ShireBay_06,
                PedHash.Horse_Mp_Tobiano_16,
                PedHash.Horse_MP_Turkmen_01,
                PedHash.Horse_MP_TennBlood_09,
                PedHash.Horse_MP_Palomino_06,
                PedHash.Horse_MP_Winter_6,
                PedHash.Horse_MP_Black_01,
                PedHash.Horse_MP_Reilly_01,
                PedHash.Horse_MP_Highlander_01,
                PedHash.Horse_MP_BrandedBay_1,
                PedHash.Horse_Kentuckysaddle_ppd_12,
                PedHash.Horse_MP_Missouri_03,
                PedHash.Horse_Kentuckysaddle_BLACKOVERO_04,
                PedHash.Horse_MP_Thoroughbred_28,
                PedHash.Horse_MP_AmericanStandardbred_01,
                PedHash.Horse_MP_Mustang_09,
                PedHash.Horse_MP_Dappledbay_10,
                PedHash.Horse_MP_Buell_01,
                PedHash.Horse_MP_Mustang_04,
                PedHash.Horse_MP_Tobiano_11,
                PedHash.Horse_MP_Winter_02,
                PedHash.Horse_MP_Arabian_04,
                PedHash.Horse_MP_Mustang_07,
                PedHash.Horse_MP_Dapplebay_06,
                PedHash.Horse_MP_TennWalker_01,
                PedHash.Horse_MP_Turkmen_02,
                PedHash.Horse_Kentuckysaddle_Chocolate_01,
                PedHash.Horse_MP_Mustang_05,
                PedHash.Horse_MP_TennBlood_05,
                PedHash.Horse_Mp_Missouri_02,
                PedHash.Horse_MP_Percheron_05,
                PedHash.Horse_Mp_ShireGray_06,
                PedHash.Horse_Mp_ShireDappleGray_02,
                PedHash.Horse_Mp_Tobiano_12,
                PedHash.Horse_MP_Kunter_02,
                PedHash.Horse_Mp_Morgan_1,
                PedHash.Horse_MP_Grey_9,
                PedHash.Horse_MP_Gray_01,
                PedHash.Horse_MP_Gangbuck,
                PedHash.Horse_MP_Dappledbay_12,
                PedHash.Horse_MP_AmericanStandardbred_05,
                PedHash.Horse_Kentuckysaddle_PDBAY_11,
                PedHash.Horse_MP_Lipizzan_03,
                PedHash.Horse_Kentuckysaddle_WHIP_03,
                PedHash.Horse_MP_TennBlood_02,
                PedHash.Horse_MP_Buckskin_05,
                PedHash.Horse_Mp_Tobiano_14,
                PedHash.Horse_Mp_ShireRoan_04,
                PedHash.Horse_MP_Arabian_06,
                PedHash.Horse_MP_Black_06}
                ;


            PedHash thisPed = blah[rnd.Next(blah.Length)];
            Ped horse = World.CreatePed(thisPed, Game.Player.Character.Position + (Game.Player.Character.ForwardVector * 3), Game.Player.Character.Heading + 90);
            
            AddSpawn(horse);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Sets off a small explosion at the first eligible vehicle within 25 units, starting from
        /// retry.
        /// </summary>
        public static CrowdControl.CrowdResponse KillCar(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle[] cars = World.GetAllVehicles();

                // A list of vehicles within range is built first, and a second pass then picks a
                // target from it.
                var array = new List<Vehicle>();
                foreach (Vehicle v in cars)
                {
                    if (v.Position.DistanceTo(Game.Player.Character.Position) <= 25f)
                    {
                        if (array == null)
                            array = new List<Vehicle>();
                        array.Add(v);
                    }
                }
                Vehicle[] carray = array.ToArray();

                if (carray != null)
                {
                    foreach (Vehicle v in carray)
                    {
                        // The target must be driveable, not destroyed and not the player's current
                        // vehicle.
                        if (v != null && v.IsDriveable && !v.IsDead && v != Game.Player.Character.CurrentVehicle)
                        {
                            // Vehicles closer than 4 units are skipped so that the blast does not
                            // land right next to the player.
                            if (v.Position.DistanceTo(Game.Player.Character.Position) < 4f)
                            {
                                continue;
                            }
                            World.AddExplosion(v.Position, 3, 0.5f, 0.5f);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// Explodes the player's current vehicle if it is still driveable and not destroyed. On
        /// foot it returns retry.
        /// </summary>
        public static CrowdControl.CrowdResponse KillPlayerCar(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle mycar = Game.Player.Character.CurrentVehicle;


                if (mycar != null)
                {
                    if (mycar != null && mycar.IsDriveable && !mycar.IsDead)
                    {
                        World.AddExplosion(mycar.Position, 3, 0.5f, 0.5f);
                        status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// KillCar over a 50-unit radius, applied to every eligible vehicle instead of the first.
        /// </summary>
        public static CrowdControl.CrowdResponse KillCars(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle[] cars = World.GetAllVehicles();

                var array = new List<Vehicle>();
                foreach (Vehicle v in cars)
                {
                    if (v.Position.DistanceTo(Game.Player.Character.Position) <= 50f)
                    {
                        if (array == null)
                            array = new List<Vehicle>();
                        array.Add(v);
                    }
                }
                Vehicle[] carray = array.ToArray();

                if (carray != null)
                {
                    foreach (Vehicle v in carray)
                    {
                        if (v != null && v.IsDriveable && !v.IsDead && v != Game.Player.Character.CurrentVehicle)
                        {
                            if (v.Position.DistanceTo(Game.Player.Character.Position) < 4f)
                            {
                                continue;
                            }
                            World.AddExplosion(v.Position, 3, 0.5f, 0.5f);
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Pushes the first intact, not-already-rising vehicle within 25 units upward with a force
        /// of 20, excluding the player's own vehicle.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchCar(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle[] cars = World.GetAllVehicles();

                var array = new List<Vehicle>();
                foreach (Vehicle v in cars)
                {
                    if (v.Position.DistanceTo(Game.Player.Character.Position) <= 25f)
                    {
                        if (array == null)
                            array = new List<Vehicle>();
                        array.Add(v);
                    }
                }
                Vehicle[] carray = array.ToArray();

                if (carray != null)
                {
                    foreach (Vehicle v in carray)
                    {
                        if (v != null && !v.IsDead && v.Velocity.Z < 4f && v != Game.Player.Character.CurrentVehicle)
                        {
                            v.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 20f));
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);

        }

        /// <summary>
        /// LaunchCar over 50 units, applied to all matches.
        /// </summary>
        public static CrowdControl.CrowdResponse LaunchCars(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle[] cars = World.GetAllVehicles();

                var array = new List<Vehicle>();
                foreach (Vehicle v in cars)
                {
                    if (v.Position.DistanceTo(Game.Player.Character.Position) <= 50f)
                    {
                        if (array == null)
                            array = new List<Vehicle>();
                        array.Add(v);
                    }
                }
                Vehicle[] carray = array.ToArray();

                if (carray != null)
                {
                    foreach (Vehicle v in carray)
                    {
                        if (v != null && !v.IsDead && v.Velocity.Z < 4f && v != Game.Player.Character.CurrentVehicle)
                        {
                            v.ApplyForce(new RDR2.Math.Vector3(0.0f, 0.0f, 20f));
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Repairs every vehicle within 50 units except the one the player is in, which
        /// RepairPlayerCar handles. It returns retry when the area has none.
        /// </summary>
        public static CrowdControl.CrowdResponse RepairCars(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle[] cars = World.GetAllVehicles();

                var array = new List<Vehicle>();
                foreach (Vehicle v in cars)
                {
                    if (v.Position.DistanceTo(Game.Player.Character.Position) <= 50f)
                    {
                        if (array == null)
                            array = new List<Vehicle>();
                        array.Add(v);
                    }
                }
                Vehicle[] carray = array.ToArray();

                if (carray != null)
                {
                    foreach (Vehicle v in carray)
                    {
                        if (v != null && v != Game.Player.Character.CurrentVehicle)
                        {
                            v.Repair();
                            status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Repairs only the vehicle the player is sitting in. On foot it returns retry.
        /// </summary>
        public static CrowdControl.CrowdResponse RepairPlayerCar(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            string message = "";

            try
            {
                Vehicle v = Game.Player.Character.CurrentVehicle;

                if (v != null)
                {
                    v.Repair();
                    status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
            }

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Moves the player to a fixed coordinate chosen by the code. It is refused during any
        /// mission; UpdateMissionEffects also marks these codes not ready then.
        /// </summary>
        public static CrowdControl.CrowdResponse Teleport(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (Game.InMission||Game.IsMissionActive)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            // The entity that gets moved is the vehicle or mount when there is one, so the rider
            // arrives together with it. The mount check comes second and takes precedence if both
            // apply.
            Entity playerped = Game.Player.Character;

            if (Game.Player.Character.IsInVehicle && Game.Player.Character.CurrentVehicle != null)
                    playerped = Game.Player.Character.CurrentVehicle;
            if (Game.Player.Character.IsOnMount && Game.Player.Character.CurrentMount != null)
                playerped = Game.Player.Character.CurrentMount;
            // Each tele_ code maps to one fixed position. An unknown code changes nothing and
            // returns retry.
            switch (req.code)
            {
                case "tele_valentine":
                    playerped.Position = new Vector3(-301f, 790f, 119f);
                    break;
                case "tele_wallace":
                    playerped.Position = new Vector3(-1303f, 395f, 96f);
                    break;
                case "tele_strawberry":
                    playerped.Position = new Vector3(-1790f, -372.5f, 160f);
                    break;
                case "tele_denis":
                    playerped.Position = new Vector3(2432.8f, -1216f, 46f);
                    break;
                case "tele_emerald":
                    playerped.Position = new Vector3(1519.727f, 419.9023f, 89.96617f);
                    break;
                case "tele_rhoads":
                    playerped.Position = new Vector3(1264.4f, -1311f, 77f);
                    break;
                case "tele_vanhorn":
                    playerped.Position = new Vector3(2958.6F, 518F, 45F);
                    break;
                case "tele_annesburg":
                    playerped.Position = new Vector3(2927F, 1325.9F, 44F);
                    break;
                case "tele_polter":
                    playerped.Position = new Vector3(-1334.729f, 2448.235f, 308.8669f);
                    break;
                case "tele_blackwater":
                    playerped.Position = new Vector3(-799.8634f, -1299.972f, 43.52706f);
                    break;
                case "tele_armadillo":
                    playerped.Position = new Vector3(-3640.664f, -2610.364f, -13.74456f);
                    break;
                default:
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                    return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            
        }

        /// <summary>
        /// Sets global 11170 to 0 and global 1347633 to 240. The three honor handlers differ only
        /// in that second value: 240, 40 or -240.
        /// </summary>
        public static CrowdControl.CrowdResponse HonorGood(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            GlobalCollection globals = Game.Globals;
            globals[11170].SetInt(0);
            globals[1347633].SetInt(240);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse HonorNeutral(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            GlobalCollection globals = Game.Globals;
            globals[11170].SetInt(0);
            globals[1347633].SetInt(40);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        public static CrowdControl.CrowdResponse HonorBad(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            GlobalCollection globals = Game.Globals;
            globals[11170].SetInt(0);
            globals[1347633].SetInt(-240);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Equips a random outfit preset in the range 0 to 57. It is refused while a non-player or
        /// animal model is worn.
        /// </summary>
        public static CrowdControl.CrowdResponse RandomClothes(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (modelchange||isanimal)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            int outnum = rnd.Next(58);
            // These four picks are replaced with preset 0. Preset 0 is therefore chosen more often
            // than the others.
            if (outnum == 14 || outnum == 17 || outnum == 25 || outnum == 28)
                outnum = 0;
            Native.PED._EQUIP_META_PED_OUTFIT_PRESET(Game.Player.Character, outnum, false);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Equips one of nine outfit hashes and then refreshes the ped's variation so the change
        /// shows. It is refused while an animal.
        /// </summary>
        public static CrowdControl.CrowdResponse RandomHat(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            string message = "";

            if (isanimal)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            uint[] hats ={
                622113465u,
                94979731u,
                2997341080u,
                694740797u,
                2928332366u,
                3512734716u,
                1033694328u,
                1601449994u,
                1215696714u,
            };
            // The bound 9 must equal hats.Length; adding a hash without raising it leaves the new
            // entry unreachable.
            int hatnum = rnd.Next(9);
            Native.PED._EQUIP_META_PED_OUTFIT(Game.Player.Character, hats[hatnum]);
            Native.PED._UPDATE_PED_VARIATION(Game.Player.Character, false, true, true, true, false);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Picks a point within 7 units of the player and passes its coordinates to an effect
        /// native. It returns retry when mounted during a mission.
        /// </summary>
        public static CrowdControl.CrowdResponse Lightning(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS; ;
            string message = "";

            if (ismission && Game.Player.Character.IsOnMount)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            Vector3 lpos = Game.Player.Character.Position.Around(7f);
            Native.Function.Call(Hash.START_SCALED_PTFX_NON_LOOPED_ON_ENTITY, lpos.X, lpos.Y, lpos.Z);
            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
        }

        /// <summary>
        /// Maps the code to a weather hash and switches the weather to it persistently. A code with
        /// no case leaves the hash at 0, and the check below turns that into a retry.
        /// </summary>
        public static CrowdControl.CrowdResponse Weather(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_SUCCESS;
            uint hash = 0;
            switch (req.code)
            {
                case "sunny":
                    hash = 1632247697;
                    break;
                case "foggy":
                    hash = 3592150529;
                    break;
                case "cloudy":
                    hash = 821931868;
                    break;
                case "rainy":
                    hash = 1420204096;
                    break;
                case "snowy":
                    hash = 4021743606;
                    break;
                case "blizzard":
                    hash = 669657108;
                    break;
                case "thunderstorm":
                    hash = 2082228755;
                    break;
                case "sandstorm":
                    hash = 2977915153;
                    break;
            }

            unsafe
            {
                UInt32 weatherFlag1;
                UInt32 weatherFlag2;
                float intensityFlag;
                // The native writes through the three pointers to stack locals. The request is a
                // retry when the wanted hash equals either of the two hash values written, so the
                // same weather is not requested twice.
                Function.Call(Hash.GET_NEXT_WEATHER_TYPE, &weatherFlag1, &weatherFlag2, &intensityFlag);
                if (hash == weatherFlag1 || hash == weatherFlag2 || hash == 0)
                {
                    status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                    return new CrowdControl.CrowdResponse(req.GetReqID(), status, "", 0);
                }
            }

            // Clears any persisted weather, sets the new type to persist and then applies it
            // immediately.
            Function.Call(Hash.CLEAR_WEATHER_TYPE_PERSIST);
            Function.Call(Hash.SET_WEATHER_TYPE_OVERTIME_PERSIST, hash, 0, 1, 0, 0.0, 0);
            Function.Call(Hash.SET_WEATHER_TYPE_NOW_PERSIST);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, "", 0);
        }

        /// <summary>
        /// Starts a 15-second one-hit-kill timer. RunTimed holds health at 1 and EndTimed restores
        /// the saved value. It cannot run together with "invin".
        /// </summary>
        public static CrowdControl.CrowdResponse OHKO(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            if (GetTimed("ohko") != null || GetTimed("invin") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);
            var timer = StartTimed(req, 15000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);
            // Health is recorded only after the timer has started, so a rejected start leaves
            // oldhealth untouched.
            oldhealth = Game.Player.Character.Health;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Starts a 30-second invincibility timer. It is refused if invincibility is already set
        /// from any source, or if an "ohko"/"invin" timer exists.
        /// </summary>
        public static CrowdControl.CrowdResponse Invin(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            if (GetTimed("ohko") != null || GetTimed("invin") != null || Game.Player.Invincible)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);


            var timer = StartTimed(req, 30000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);
            Game.Player.Invincible = true;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Freezes the player in place for 5 seconds; not allowed in a vehicle. RunTimed re-freezes
        /// on every tick and EndTimed unfreezes.
        /// </summary>
        public static CrowdControl.CrowdResponse Freeze(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            if (Game.Player.Character.CurrentVehicle != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);


            var timer = StartTimed(req, 5000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }

            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);
            Native.ENTITY.FREEZE_ENTITY_POSITION(Game.Player.Character, true);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Starts a 30-second drunk effect: woozy post-effect, the "DRUNK_SHAKE" camera shake, a
        /// config flag and animation-related natives. EndTimed's "drunk" case makes the matching
        /// reverse calls.
        /// </summary>
        public static CrowdControl.CrowdResponse Drunk(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            if (Game.Player.Character.CurrentVehicle != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);


            var timer = StartTimed(req, 30000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);

            Ped ped = Game.Player.Character;
            Native.Function.Call(Hash.FORCE_DRUNK_WOOZY_POSTFX, Game.Player.Character.Handle, true);
            Native.Function.Call(Hash.PED_SHAKE_CAM, "DRUNK_SHAKE",1.0f);
            ped.SetConfigFlag(ePedScriptConfigFlags.TreatDowningAsDeathInFirstPerson, true);
            Native.Function.Call(Hash.PLAY_STRIPPER_LAP_DANCE_IDLE, "PlayerDrunk01");
            Native.Function.Call(Hash.SET_ANIM_RATE, Game.Player.Character.Handle, true,1f);
            Native.Function.Call(Hash.SET_ANIM_RATE, Game.Player.Character.Handle, "very_drunk");

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }
        
        /// <summary>
        /// Starts a 15-second spin. RunTimed adds 1 degree of heading per tick: at 60 FPS that is
        /// 60 degrees per second, or 900 degrees over the effect.
        /// </summary>
        public static CrowdControl.CrowdResponse Spin(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            var timer = StartTimed(req, 15000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }
        
         /// <summary>
         /// Starts a 15-second camera shake at strength 2.0. It is refused while "drunk" runs,
         /// which has its own camera shake.
         /// </summary>
         public static CrowdControl.CrowdResponse Shake(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            if (GetTimed("drunk") != null)
                return new CrowdControl.CrowdResponse(req.GetReqID(), CrowdControl.CrowdResponse.Status.STATUS_RETRY, message, 0);

            var timer = StartTimed(req, 15000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            Native.Function.Call(Hash.PED_SHAKE_CAM, "REINFORCED_LASSO_STRUGGLE_SHAKE", 2.0f);
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Starts 30 seconds of infinite ammo, seeding oldammo from the held weapon (0 if none) so
        /// that RunTimed has a baseline.
        /// </summary>
        public static CrowdControl.CrowdResponse InfAmmo(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            var timer = StartTimed(req, 30000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);


            if (Game.Player.Character.Weapons.Current != null)
                oldammo = Game.Player.Character.Weapons.Current.Ammo;
            else
                oldammo = 0;

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }
        
         /// <summary>
         /// Starts 30 seconds during which RunTimed sets stamina to 100 on every tick. The stamina
         /// and core handlers return retry meanwhile.
         /// </summary>
         public static CrowdControl.CrowdResponse InfStam(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            var timer = StartTimed(req, 30000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);

            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Starts 30 seconds during which RunTimed recharges dead eye on every tick.
        /// </summary>
        public static CrowdControl.CrowdResponse InfDead(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            var timer = StartTimed(req, 30000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);


            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Starts 30 seconds during which RunTimed forces a reload whenever the clip holds more
        /// than one round.
        /// </summary>
        public static CrowdControl.CrowdResponse Reload(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";

            var timer = StartTimed(req, 30000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);


            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }
        
         /// <summary>
         /// Starts 15 seconds during which RunTimed disables firing on every tick.
         /// </summary>
         public static CrowdControl.CrowdResponse Pacifist(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";


            var timer = StartTimed(req, 15000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);


            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        /// <summary>
        /// Starts 15 seconds during which RunTimed grants super jump on every tick.
        /// </summary>
        public static CrowdControl.CrowdResponse SuperJump(CrowdControl.ControlClient client, CrowdControl.CrowdRequest req)
        {
            var status = CrowdControl.CrowdResponse.Status.STATUS_RUNNING;
            string message = "";


            var timer = StartTimed(req, 15000);
            if (timer == null)
            {
                status = CrowdControl.CrowdResponse.Status.STATUS_RETRY;
                return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, 0);
            }
            new CrowdControl.CrowdResponse(req.id, CrowdControl.CrowdResponse.Status.STATUS_SUCCESS, "", (int)(timer.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);


            return new CrowdControl.CrowdResponse(req.GetReqID(), status, message, (int)(timer.dur * 1000 / Game.FPS));
        }

        #region Cool Timer Shit

        /// <summary>
        /// Advances all timers by one tick while the game is ready and freezes them otherwise. The
        /// server is told once on each pause and once on each resume, with the remaining
        /// milliseconds.
        /// </summary>
        public static void ProcessTimed()
        {
            bool isready = isReady();
            // Finished entries are gathered here and removed after the loop, because removing from
            // timers during the foreach would invalidate the enumerator.
            var array = new List<TimerEntry>();
            foreach (TimerEntry t in timers)
            {
                if (isready)
                {
                    if (t.paused)
                    {
                        new CrowdControl.CrowdResponse(t.id, CrowdControl.CrowdResponse.Status.STATUS_RESUMED, "", (int)(t.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);
                        t.paused = false;
                    }
                    // One tick is consumed per ready tick. A timer that reaches 0 ends on that
                    // tick without a final RunTimed, so an entry of 900 ticks runs its effect 899
                    // times.
                    t.dur--;
                    if (t.dur <= 0)
                    {
                        EndTimed(t);
                        array.Add(t);
                    }
                    else
                    {
                        RunTimed(t.code);
                    }
                }
                else
                {
                    // The paused flag ensures that only one PAUSED message is sent per not-ready
                    // stretch, however many ticks it lasts.
                    if (!t.paused)
                    {
                        new CrowdControl.CrowdResponse(t.id, CrowdControl.CrowdResponse.Status.STATUS_PAUSED, "", (int)(t.dur * 1000 / Game.FPS)).Send(ControlClient.Socket);
                        t.paused = true;
                    }
                }
            }

            foreach (TimerEntry r in array)
            {
                timers.Remove(r);
            }
        }

        /// <summary>
        /// Returns the active timer with exactly this code, or null. Handlers use it to block
        /// conflicting effects.
        /// </summary>
        public static TimerEntry GetTimed(string code)
        {
            foreach (TimerEntry t in timers)
            {
                if (t.code == code)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Returns the first timer whose code starts with the prefix, so "model_" matches all three
        /// model codes.
        /// </summary>
        public static TimerEntry GetTimedPrefix(string code)
        {
            foreach (TimerEntry t in timers)
            {
                if (t.code.StartsWith(code))
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Registers a timer for the request and returns it, or returns null, which makes the
        /// caller answer retry.
        /// </summary>
        public static TimerEntry StartTimed(CrowdControl.CrowdRequest req, int dur)
        {
            // Below 15 FPS the millisecond-to-tick conversion is refused.
            if (Game.FPS < 15)
                return null;

            // A second timer with the same code is rejected while the first is active.
            foreach (TimerEntry t in timers)
            {
                if (t.code == req.code)
                {
                    return null;
                }
            }

            // A non-zero duration in the request, in milliseconds, replaces the handler's default.
            if (req.duration != 0)
                dur = req.duration;

            // Converts milliseconds to ticks at the frame rate current at that moment: 30000 ms at
            // 30 FPS gives 900 ticks. The countdown is in ticks, so its real length follows later
            // frame rates.
            var newTimer = new TimerEntry(req.id, req.code, (int)(dur * Game.FPS / 1000f));
            timers.Add(newTimer);
            return newTimer;
        }

        /// <summary>
        /// Per-tick work for a running timer code. Codes with no case here, such as invin, drunk
        /// and shake, do nothing between start and end.
        /// </summary>
        public static unsafe void RunTimed(string code)
        {
            switch (code)
            {
                case "pacifist":
                    Game.Player.DisableFiringThisFrame(true);
                    break;
                case "superjump":
                    Game.Player.SetSuperJumpThisFrame();
                    break;
                // Health is pushed back down to 1 whenever it rises above 1, so healing during the
                // effect is undone on the next tick.
                case "ohko":
                    if (Game.Player.Character.Health > 1)
                    {
                        Game.Player.Character.Health = 1;
                    }
                    break;
                // Freezing is reapplied each tick so that anything that unfreezes the player is
                // overridden until EndTimed.
                case "freeze":
                    Native.ENTITY.FREEZE_ENTITY_POSITION(Game.Player.Character, true);
                    break;

                case "spin":
                    float f = Native.Function.Call<float>(Hash.GET_ENTITY_HEADING, Game.Player.Character.Handle);
                    f++;
                    Native.Function.Call(Hash.SET_ENTITY_HEADING, Game.Player.Character.Handle, f);
                    break;
                // Reads the clip of the held weapon. Only if the read succeeds and more than one
                // round is left is a reload forced.
                case "reload":
                    if (Game.Player.Character.Weapons.Current != null)
                    {
                        int ammoInClip = 0;
                        if (Native.Function.Call<bool>(Hash.GET_AMMO_IN_CLIP, Game.Player.Character.Handle, &ammoInClip, (uint)Game.Player.Character.Weapons.Current.Hash))
                            if(ammoInClip>1)
                                Native.Function.Call(Hash.MAKE_PED_RELOAD, Game.Player.Character.Handle, (uint)Game.Player.Character.Weapons.Current.Hash, 1);
                    }
                    break;

                // Keeps ammo at the baseline for small losses. A rise, such as picking up ammo,
                // becomes the new baseline.
                case "infammo":
                    if (Game.Player.Character.Weapons.Current != null)
                    {
                        if (Game.Player.Character.Weapons.Current.Ammo > oldammo)
                        {
                            oldammo = Game.Player.Character.Weapons.Current.Ammo;
                        }
                        else if((oldammo-Game.Player.Character.Weapons.Current.Ammo)<3)
                        {
                            // A loss of 1 or 2 since the last tick counts as firing and is
                            // refilled: baseline 12 and live count 11 write 12 back.
                            Game.Player.Character.Weapons.Current.Ammo = oldammo;
                        }
                        else
                        {
                            // A larger change, for example after switching to a weapon holding 5
                            // when the baseline is 12, becomes the new baseline. A count of 0 is
                            // raised to 1.
                            oldammo = Game.Player.Character.Weapons.Current.Ammo;
                            if (oldammo == 0)
                            {
                                oldammo = 1;
                                Game.Player.Character.Weapons.Current.Ammo = oldammo;
                            }
                        }
                    }
                    break;

                case "infstam":
                    Native.Function.Call(Hash._SET_PED_STAMINA, Game.Player.Character.Handle, 100.0f);
                    break;
                case "infdead":
                    Native.Function.Call(Hash.SPECIAL_ABILITY_RECHARGE, Game.Player.Handle, 100.0f, 0, 0, 1);
                    break;

            }
        }

        public static void EndTimed(TimerEntry entry)
        {
            // FINISHED is sent before any cleanup, for every code.
            new CrowdControl.CrowdResponse(entry.id, CrowdControl.CrowdResponse.Status.STATUS_FINISHED, "", 0).Send(ControlClient.Socket);


            // Ending any model_ timer queues playermodel and requests it. OnTick then swaps back
            // once the model has loaded and the player is on foot.
            if (entry.code.StartsWith("model_"))
            {
                targetmodel = playermodel;
                modelchange = false;
                targetanimal = false;

                Native.Function.Call(Hash.REQUEST_MODEL, (uint)playermodel.Hash, true);
            }

            // Undo actions for effects that left state behind at start. Other codes need nothing
            // here.
            switch (entry.code)
            {
                case "ohko":
                    Game.Player.Character.Health = oldhealth;
                    break;
                case "invin":
                    Game.Player.Invincible = false;
                    break;
                case "freeze":
                    Native.ENTITY.FREEZE_ENTITY_POSITION(Game.Player.Character, false);
                    break;
                case "shake":
                    Native.Function.Call(Hash.TASK_SCRIPTED_ANIMATION_DO_ALL_BREAKOUTS, true);
                    break;
                // Reverses the drunk start: post-effect off, config flag reset and the paired stop
                // call, followed by native calls with fixed arguments.
                case "drunk":
                    Native.Function.Call(Hash.FORCE_DRUNK_WOOZY_POSTFX, Game.Player.Character.Handle, false);
                    Native.Function.Call(Hash.TASK_SCRIPTED_ANIMATION_DO_ALL_BREAKOUTS, true);
                    Game.Player.Character.SetConfigFlag(ePedScriptConfigFlags.TreatDowningAsDeathInFirstPerson, false);

                    Native.Function.Call(Hash.STOP_STRIPPER_LAP_DANCE_IDLE, "PlayerDrunk01");

                    Native.Function.Call(Hash.SET_ANIM_RATE, Game.Player.Character.Handle, false, 0.0f);
                    Native.Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character.Handle, "arthur_healthy");
                    Native.Function.Call(Hash._RESET_PED_MOTION_STATE, Game.Player.Character.Handle, "default");
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Tracks a spawned vehicle. At the cap (32, or 5 during a mission) it first deletes the
        /// oldest tracked vehicle the player is not sitting in.
        /// </summary>
        public static void AddSpawn(Vehicle veh)
        {
            int maxspawn = 32;
            if (Game.InMission || Game.IsMissionActive)
                maxspawn = 5;
            if (vspawns.Count >= maxspawn)
            {
                // Each call evicts at most one vehicle. After the cap drops to 5, a longer list
                // keeps its length instead of shrinking.
                for (var i = 0; i < vspawns.Count; i++)
                {
                    Vehicle rveh = vspawns[i];
                    // The player's current vehicle is skipped, so it stays tracked and is not
                    // deleted.
                    if (rveh == Game.Player.Character.CurrentVehicle)
                        continue;
                    vspawns.Remove(rveh);
                    try
                    {
                        // Deletion errors, for example for a vehicle that no longer exists, are
                        // ignored. The entry has already been removed from the list.
                        rveh.Delete();
                    }
                    catch
                    {
                    }
                    break;
                }
            }
            vspawns.Add(veh);
        }

        /// <summary>
        /// Tracks a spawned ped. At 48 entries the oldest is removed and deleted first, with
        /// deletion errors ignored.
        /// </summary>
        public static void AddSpawn(Ped ped)
        {
            if (nspawns.Count >= 48)
            {
                Ped rveh = nspawns[0];
                nspawns.Remove(rveh);
                try
                {
                    rveh.Delete();
                }
                catch
                {
                }
            }
            nspawns.Add(ped);
        }
        
        /// <summary>
        /// Reports NOTREADY for teleport and model codes during a mission and READY otherwise, one
        /// status message per code.
        /// </summary>
        private void UpdateMissionEffects()
        {
            CrowdControl.CrowdStatus.Status status;
            if (ismission)
                status = CrowdControl.CrowdStatus.Status.STATUS_NOTREADY;
            else
                status = CrowdControl.CrowdStatus.Status.STATUS_READY;
            // Nothing is sent without a socket. Because OnTick has already cleared forceupdate,
            // the next send waits for the mission state to change.
            if (ControlClient.Socket == null)
                return;
            var codes = new string[]{
                "tele_valentine",
                "tele_wallace",
                "tele_strawberry",
                "tele_denis",
                "tele_emerald",
                "tele_rhoads",
                "tele_vanhorn",
                "tele_annesburg",
                "tele_polter",
                "tele_blackwater",
                "tele_armadillo",
                "model_animal",
                "model_stranger",
                "model_gang"
            };
            // One status object is reused: only its code changes between sends.
            var sts = new CrowdControl.CrowdStatus(0, "", status, "");
            foreach (string c in codes)
            {
                sts.code = c;
                sts.Send(ControlClient.Socket);
            }
        }

        #region More Bad Old Code

        /// <summary>
        /// Snapshots the player model's outfit preset, three attribute point values, dead eye level
        /// and component list, so RestorePlayerAttributes can reapply them after a swap back.
        /// </summary>
        private static unsafe void SavePlayerAttributes()
        {
            Ped player = Game.Player.Character;
            Player p = Game.Player;

            playerOutfit = Native.Function.Call<uint>(Hash.GET_META_PED_OUTFIT_PRESET, player.Handle);

            for (int i = 0; i < 3; i++)
            {
                playerAttributesRanks[i] = Native.Function.Call<int>(Hash.GET_ATTRIBUTE_POINTS, player.Handle, i);
            }

            // The dead eye level comes from this native and is later passed to
            // UNLOCK_SPECIAL_ABILITY_WITH_TUTORIAL.
            playerDeadEyeLevel = Native.Function.Call<int>(Hash.GET_SPECIAL_ABILITY_UNLOCKED_TUTORIAL, p.Handle);

            int count;

            // The list is cleared first, so each snapshot replaces the previous one instead of
            // adding to it.
            playerOldClothes.Clear();
            count = Native.Function.Call<int>(Hash.GET_NUM_COMPONENTS_IN_PED, player.Handle);
            for (int i = 0; i < count; i++)
            {
                ComponentsStruct invalidArgument = new ComponentsStruct(0);
                ComponentsStruct outComponents = new ComponentsStruct(0);
                // Both buffers are zeroed 4-byte structs passed by address. Only non-zero return
                // values are kept as component hashes.
                uint result = Native.Function.Call<uint>(Hash.GET_PED_COMPONENT_AT_INDEX, player.Handle, i, true, (int*)&invalidArgument, (int*)&outComponents);
                if (result != 0)
                {
                    playerOldClothes.Add(result);
                }
            }
        }

        /// <summary>
        /// Reapplies the snapshot from SavePlayerAttributes, called by OnTick after a swap back to
        /// a player hash.
        /// </summary>
        private static void RestorePlayerAttributes()
        {
            Ped player = Game.Player.Character;
            Player p = Game.Player;

            // A stored preset of 0 is skipped.
            if (playerOutfit != 0)
                Native.PED._EQUIP_META_PED_OUTFIT_PRESET(Game.Player.Character, (int)playerOutfit, false);

            for (int i = 0; i < 3; i++)
            {
                Native.Function.Call(Hash.SET_ATTRIBUTE_POINTS,player.Handle,i, playerAttributesRanks[i]);
            }

            Native.Function.Call(Hash.UNLOCK_SPECIAL_ABILITY_WITH_TUTORIAL, p.Handle, playerDeadEyeLevel);

            foreach (uint v in playerOldClothes)
            {
                // Each saved component hash is applied through a native called by its raw hash,
                // with three flag arguments of 1.
                Native.Function.Call((Hash)15251352194024488921, player.Handle, v, 1, 1, 1);
            }
        }

        /// <summary>
        /// Records every owned weapon except one excluded value, along with its ammo. The held
        /// weapon also records its clip. All errors are logged and swallowed.
        /// </summary>
        private static void SaveWeapons()
        {
            Log("Saving Weapons");
            try
            {
                Log(String.Format("Player {0}", Game.Player));
                Log(String.Format("Character {0}", Game.Player.Character));
                Log(String.Format("Weapons {0}", Game.Player.Character.Weapons));
                Log(String.Format("Current {0}", Game.Player.Character.Weapons.Current));
                // Checks every value of the eWeapon enum, so the cost grows with the enum's size.
                foreach (eWeapon w in System.Enum.GetValues(typeof(eWeapon)))
                {
                    
                    if (Game.Player.Character.Weapons.HasWeapon((uint)w)&&(int)w!=-1569615261)
                    {
                        // Only the held weapon exposes its clip here, so only its entry stores a
                        // clip count. All others store 0.
                        if(Game.Player.Character.Weapons.Current != null && Game.Player.Character.Weapons.Current.Hash==w)
                        {
                            Weapon we = Game.Player.Character.Weapons.Current;
                            Log(String.Format("Saving Weapon: {0} {1} {2}", w.ToString("X"), we, we.Ammo));
                            weapons.Add(new WeaponEntry(w, we.Ammo, we.AmmoInClip, true));
                        }
                        else
                        {
                            // Non-held weapons have their ammo read through a native on the ped,
                            // with no clip recorded.
                            int ammo = Native.Function.Call<int>(Hash.GET_AMMO_IN_PED_WEAPON, Game.Player.Character.Handle, (uint)w);
                            Log(String.Format("Saving Weapon: {0} {1}", w.ToString("X"), ammo));
                            weapons.Add(new WeaponEntry(w, ammo, 0, false));
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
            Log("Done Saving Weapons");
        }

        /// <summary>
        /// Gives back each saved weapon the player now lacks, with its ammo and clip, then empties
        /// the saved list. Weapons already owned are left as they are and only logged.
        /// </summary>
        private static void RestoreWeapons()
        {
            Log("Restoring Weapons");
            try
            {
                foreach (WeaponEntry w in weapons)
                {
                    if (!Game.Player.Character.Weapons.HasWeapon((uint)w.hash))
                    {
                        Log("Restoring Weapon: " + w.hash.ToString("X"));
                        Game.Player.Character.Weapons.Give((uint)w.hash, w.ammo);
                        // The clip is set after Give, because the indexer needs the weapon to be
                        // present.
                        Game.Player.Character.Weapons[(uint)w.hash].AmmoInClip = w.clip;
                    }
                    else
                    {
                        Log("Already Had Weapon: " + w.hash.ToString("X"));
                    }
                        
                }
                // Clearing happens only when the loop finishes. An exception skips it, so those
                // entries are still in the list at the next save.
                weapons.Clear();
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
            Log("Done Restoring Weapons");
        }
        #endregion
    }
}
