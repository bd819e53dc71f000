/*
 * Drives the mod through a shared harness and checks how it answers requests and what each one
 * does to the game. A test either sends a request with Send, which returns an id, and ticks until
 * Replies or Statuses for that id show the state it wants, or it calls Request, which returns one
 * status. Game flags such as IsPaused, IsLoading, InMission and FPS, and entries in
 * Function.Results, put the game into the states that should make a request retry. Calls shows
 * which natives were invoked, and Main's spawn lists show the caps on spawned peds and vehicles.
 */
using System.Linq;
using System.Text;
using ControlValley;
using RDR2;
using RDR2.Math;
using RDR2.Native;
using RDR2.UI;
using Xunit;
using static ControlValley.CrowdResponse.Status;

namespace ExampleScript.Tests
{
    /// <summary>
    /// How requests are taken, answered or refused, whatever the effect.
    /// </summary>
    public class RequestRuleTests : GameTest
    {
        /// <summary>
        /// Hands the harness to GameTest, and the tests reach it through App.
        /// </summary>
        public RequestRuleTests(AppHarness app) : base(app)
        {
        }

        [Fact]
        public void A_code_missing_from_the_table_fails()
        {
            int id = App.Send("nosuchcode");
            App.TickUntil(() => App.Replies(id).Count > 0);
            // An unknown code gets exactly one reply, a failure, and its message quotes the code
            // that was sent.
            Assert.Equal(STATUS_FAILURE, App.Statuses(id).Single());
            Assert.Equal("Request error for 'nosuchcode'", (string)App.Replies(id)[0]["message"]);
        }

        [Fact]
        public void A_game_that_is_not_ready_gets_retry_and_the_request_is_dropped()
        {
            // Money starts at zero, so the check after the four refusals shows that none of them
            // paid out.
            Game.Player.Money = 0;
            Game.IsPaused = true;
            Assert.Equal(STATUS_RETRY, App.Request("givemoney"));
            Game.IsPaused = false;
            Game.IsLoading = true;
            Assert.Equal(STATUS_RETRY, App.Request("givemoney"));
            Game.IsLoading = false;
            // Zero health is one of the not-ready states, and health goes back to 600 before the
            // next case.
            Player.Health = 0;
            Assert.Equal(STATUS_RETRY, App.Request("givemoney"));
            Player.Health = 600;
            Game.Player.IsControlOn = false;
            Assert.Equal(STATUS_RETRY, App.Request("givemoney"));
            // Thirty more ticks with nothing paid show that a retried request is dropped, not
            // queued to run later.
            App.Tick(30);
            Assert.Equal(0, Game.Player.Money);
            // Control off counts as ready in a vehicle.
            Player.CurrentVehicle = World.CreateVehicle(VehicleHash.Surrey01, new Vector3(), 0f);
            Assert.Equal(STATUS_SUCCESS, App.Request("givemoney"));
        }

        [Fact]
        public void Requests_split_or_joined_on_the_wire_are_each_answered_and_their_message_shown()
        {
            Game.Player.Money = 0;
            // Each message on the wire ends with a NUL byte, and this one carries a message text
            // that should appear as a subtitle.
            string one = "{\"id\":901,\"code\":\"givemoney\",\"type\":1,\"message\":\"from a viewer\"}\0";
            // This chunk holds a whole request, then a type 255 message with no id or code, then
            // the first half of request 903, which the later send completes.
            string two = "{\"id\":902,\"code\":\"givemoney\",\"type\":1}\0{\"type\":255}\0{\"id\":903,\"code\":\"giv";
            App.SendRaw(Encoding.UTF8.GetBytes(one + two));
            App.Tick(20);
            App.SendRaw(Encoding.UTF8.GetBytes("emoney\",\"type\":1}\0"));
            App.TickUntil(() => App.Replies(903).Count > 0);
            Assert.Equal(STATUS_SUCCESS, App.Statuses(901).Single());
            Assert.Equal(STATUS_SUCCESS, App.Statuses(902).Single());
            // Three givemoney requests starting from zero reach 30000, so each paid 10000 and the
            // type 255 message paid nothing.
            Assert.Equal(30000, Game.Player.Money);
            Assert.Contains("from a viewer", Screen.Subtitles);
        }

        [Fact]
        public void Aborted_closes_the_connection()
        {
            // Raising Aborted must close the socket the script opened, and StartScript runs the
            // script again after the check.
            App.Script.RaiseAborted();
            Assert.True(App.AppSocketClosedByScript());
            App.StartScript();
        }
    }

    /// <summary>
    /// Timed effects: how they start, hold while the game is not ready, and end.
    /// </summary>
    public class TimerRuleTests : GameTest
    {
        public TimerRuleTests(AppHarness app) : base(app)
        {
        }

        [Fact]
        public void A_second_timer_of_a_code_and_a_frame_rate_below_15_are_refused()
        {
            // While a one second pacifist timer runs, a second pacifist request is refused with
            // retry.
            int id = App.Send("pacifist", 1, 1000);
            Assert.Equal(STATUS_RETRY, App.Request("pacifist"));
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            // Once that timer has finished, 14 FPS is refused and exactly 15 FPS is accepted, so
            // 15 is the lowest rate that passes.
            Game.FPS = 14f;
            Assert.Equal(STATUS_RETRY, App.Request("pacifist"));
            Game.FPS = 15f;
            Assert.Equal(STATUS_SUCCESS, App.Request("pacifist", 1, 100));
        }

        [Fact]
        public void A_timer_pauses_while_the_game_is_not_ready_and_resumes_then_finishes()
        {
            int id = App.Send("spin", 1, 1000);
            App.TickUntil(() => App.Replies(id).Count > 0);
            Game.IsPaused = true;
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_PAUSED));
            // The heading is read after the paused status arrives, and it is unchanged 100 ticks
            // later, so the spin does nothing while paused.
            float heading = Player.Heading;
            App.Tick(100);
            Assert.Equal(heading, Player.Heading);
            Game.IsPaused = false;
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            // This is the full status order of one timed request: the accepted reply, then
            // running, paused, resumed and finished.
            Assert.Equal(new[] { STATUS_SUCCESS, STATUS_RUNNING, STATUS_PAUSED, STATUS_RESUMED, STATUS_FINISHED }, App.Statuses(id).ToArray());
            // The fourth reply, the resumed one, still reports time left, so the timer did not run
            // out while the game was paused.
            Assert.True((int)App.Replies(id)[3]["timeRemaining"] > 0);
        }

        [Fact]
        public void Infinite_ammo_undoes_small_drops_and_takes_rises_and_large_drops_as_the_new_baseline()
        {
            Player.Weapons.Give(WeaponHash.Revolver, 30);
            Weapon revolver = Player.Weapons.Current;
            int id = App.Send("infammo", 1, 2000);
            App.TickUntil(() => App.Replies(id).Count > 0);
            // A drop from 30 to 28 is put back to 30 on the next tick.
            revolver.Ammo = 28;
            App.Tick();
            Assert.Equal(30, revolver.Ammo);
            // A drop from 30 to 12 is kept as the new baseline, and the later drop from 12 to 10
            // is put back to 12.
            revolver.Ammo = 12;
            App.Tick();
            revolver.Ammo = 10;
            App.Tick();
            Assert.Equal(12, revolver.Ammo);
            // The rise to 40 is kept, and the drop from 40 to 0 that follows ends at 1 after a
            // tick.
            revolver.Ammo = 40;
            App.Tick();
            revolver.Ammo = 0;
            App.Tick();
            Assert.Equal(1, revolver.Ammo);
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
        }

        [Fact]
        public void Health_requests_wait_while_invincibility_runs()
        {
            Player.Health = 300;
            int id = App.Send("invin", 1, 5000);
            App.TickUntil(() => App.Replies(id).Count > 0);
            Assert.True(Game.Player.Invincible);
            // Every healing or damaging code, and a second invincibility, retries while
            // invincibility runs, and health stays at 300.
            foreach (string code in new[] { "healplayer", "damageplayer", "fullhealplayer", "killplayer", "ohko", "invin" })
                Assert.Equal(STATUS_RETRY, App.Request(code));
            Assert.Equal(300, Player.Health);
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            // Invincibility is switched off again once the timer finishes.
            Assert.False(Game.Player.Invincible);
        }

        [Fact]
        public void Cores_wait_while_infinite_stamina_runs_and_dead_eye_while_infinite_dead_eye_runs()
        {
            // Both timers start at once, and the test waits for the dead eye reply, the later of
            // the two sends.
            int stamina = App.Send("infstam", 1, 5000), deadeye = App.Send("infdead", 1, 5000);
            App.TickUntil(() => App.Replies(deadeye).Count > 0);
            foreach (string code in new[] { "fillhealthcore", "emptystamina", "filldeadeyecore", "filldeadeye", "emptydeadeye" })
                Assert.Equal(STATUS_RETRY, App.Request(code));
            App.TickUntil(() => App.Statuses(stamina).Contains(STATUS_FINISHED) && App.Statuses(deadeye).Contains(STATUS_FINISHED));
            // No SET_ATTRIBUTE_CORE_VALUE call is recorded while both timers ran, so none of the
            // refused core requests reached the game.
            Assert.Empty(App.Calls(Hash.SET_ATTRIBUTE_CORE_VALUE));
        }
    }

    /// <summary>
    /// The limits of the single effects: caps, edges and the cases where they retry.
    /// </summary>
    public class EffectRuleTests : GameTest
    {
        public EffectRuleTests(AppHarness app) : base(app)
        {
        }

        [Fact]
        public void Spawned_peds_are_capped_at_48_oldest_first()
        {
            // Adding 49 peds through AddSpawn removes the first from the world, and nspawns keeps
            // the other 48 in the order they were added.
            var peds = Enumerable.Range(0, 49).Select(i => World.CreatePed(PedHash.Farmer01, new Vector3(), 0f)).ToList();
            peds.ForEach(Main.AddSpawn);
            Assert.DoesNotContain(peds[0], World.GetAllPeds());
            Assert.Equal(peds.Skip(1), Main.nspawns);
        }

        [Fact]
        public void Spawned_vehicles_are_capped_at_32_or_5_in_a_mission_never_evicting_the_players_own()
        {
            // The player sits in the first of 33 cars, so the eviction that keeps 32 vehicles
            // takes the second car instead of the player's own.
            var cars = Enumerable.Range(0, 33).Select(i => World.CreateVehicle(VehicleHash.Surrey01, new Vector3(), 0f)).ToList();
            Player.CurrentVehicle = cars[0];
            cars.ForEach(Main.AddSpawn);
            Assert.Equal(32, World.GetAllVehicles().Length);
            Assert.DoesNotContain(cars[1], World.GetAllVehicles());

            // The list is cleared so the mission cap of 5 is counted from empty, and the sixth T20
            // evicts the first.
            Main.vspawns.Clear();
            Game.InMission = true;
            cars = Enumerable.Range(0, 6).Select(i => World.CreateVehicle(VehicleHash.T20, new Vector3(), 0f)).ToList();
            cars.ForEach(Main.AddSpawn);
            Assert.DoesNotContain(cars[0], World.GetAllVehicles());
            Assert.Equal(5, Main.vspawns.Count);
        }

        [Fact]
        public void Money_by_quantity_retries_for_nothing_or_more_than_is_held()
        {
            Game.Player.Money = 9000;
            Assert.Equal(STATUS_RETRY, App.Request("givexmoney", 0));
            Assert.Equal(STATUS_RETRY, App.Request("takexmoney", 0));
            // With 9000 held, taking 91 retries while taking 90 leaves 0, so each unit of quantity
            // is 100 money.
            Assert.Equal(STATUS_RETRY, App.Request("takexmoney", 91));
            // With 9000 held, the fixed takemoney request also retries.
            Assert.Equal(STATUS_RETRY, App.Request("takemoney"));
            Assert.Equal(STATUS_SUCCESS, App.Request("takexmoney", 90));
            Assert.Equal(0, Game.Player.Money);
        }

        [Fact]
        public void Healing_stops_at_max_health_and_damage_at_a_tenth_of_it()
        {
            // Healing from 580 stops at 600, after which healplayer and fullhealplayer both retry.
            Player.Health = 580;
            Assert.Equal(STATUS_SUCCESS, App.Request("healplayer"));
            Assert.Equal(600, Player.Health);
            Assert.Equal(STATUS_RETRY, App.Request("healplayer"));
            Assert.Equal(STATUS_RETRY, App.Request("fullhealplayer"));
            // Damage takes 60, a tenth of 600, so 61 goes to 1, and at 60 the request retries
            // because the hit would leave nothing.
            Player.Health = 61;
            Assert.Equal(STATUS_SUCCESS, App.Request("damageplayer"));
            Assert.Equal(1, Player.Health);
            Player.Health = 60;
            Assert.Equal(STATUS_RETRY, App.Request("damageplayer"));
        }

        [Fact]
        public void Cores_retry_when_already_full_or_empty()
        {
            // Each core request works once and then retries, because the core is already full or
            // already empty.
            Assert.Equal(STATUS_SUCCESS, App.Request("fillstaminacore"));
            Assert.Equal(STATUS_RETRY, App.Request("fillstaminacore"));
            Assert.Equal(STATUS_SUCCESS, App.Request("emptydeadeyecore"));
            Assert.Equal(STATUS_RETRY, App.Request("emptydeadeyecore"));
        }

        [Fact]
        public void Ammo_retries_unarmed_at_the_cap_and_for_unlisted_ammo()
        {
            // Unarmed, both giveammo and takeweapon retry.
            Assert.Equal(STATUS_RETRY, App.Request("giveammo"));
            Assert.Equal(STATUS_RETRY, App.Request("takeweapon"));
            Player.Weapons.Give(WeaponHash.Revolver, 10);
            // With a revolver holding 10 rounds, fillammo retries.
            Assert.Equal(STATUS_RETRY, App.Request("fillammo"));
            // Dynamite is the current weapon here: giveammo retries for it, and takeammo removes
            // one stick, leaving 7.
            Player.Weapons.Give(WeaponHash.Dynamite, 8);
            Assert.Equal(STATUS_RETRY, App.Request("giveammo"));
            Assert.Equal(STATUS_SUCCESS, App.Request("takeammo"));
            Assert.Equal(7, Player.Weapons.Current.Ammo);
        }

        [Fact]
        public void Launches_retry_in_a_vehicle_mounted_frozen_or_already_rising()
        {
            // An upward speed of 6 counts as already rising, so the launch retries.
            Player.Velocity = new Vector3(0f, 0f, 6f);
            Assert.Equal(STATUS_RETRY, App.Request("launchplayer"));
            Player.Velocity = new Vector3();
            Player.CurrentMount = World.CreatePed(PedHash.Horse_A_01, new Vector3(), 0f);
            Assert.Equal(STATUS_RETRY, App.Request("megalaunchplayer"));
            Player.CurrentMount = null;
            Player.CurrentVehicle = World.CreateVehicle(VehicleHash.Surrey01, new Vector3(), 0f);
            Assert.Equal(STATUS_RETRY, App.Request("launchplayer"));
            Player.CurrentVehicle = null;
            // While freeze runs, launches retry, and once it ends the player has no vertical
            // speed.
            int id = App.Send("freeze", 1, 1000);
            App.TickUntil(() => App.Replies(id).Count > 0);
            Assert.Equal(STATUS_RETRY, App.Request("launchplayer"));
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            Assert.Equal(0f, Player.Velocity.Z);
        }

        [Fact]
        public void Teleport_ragdoll_and_model_changes_retry_in_a_mission_mounted()
        {
            // In a mission while mounted, the teleport, ragdoll, model and NPC codes all retry,
            // and the player stays at the origin.
            Game.InMission = true;
            Player.CurrentMount = World.CreatePed(PedHash.Horse_A_01, new Vector3(), 0f);
            foreach (string code in new[] { "tele_valentine", "ragdoll", "model_gang", "killnpc" })
                Assert.Equal(STATUS_RETRY, App.Request(code));
            Assert.Equal(new Vector3(), Player.Position);
        }
    }

    /// <summary>
    /// The player's model, its weapons, and the ways back to the player's own model.
    /// </summary>
    public class ModelRuleTests : GameTest
    {
        public ModelRuleTests(AppHarness app) : base(app)
        {
        }

        /// <summary>
        /// Starts an animal model timer of the given length, waits for its first reply and one more
        /// tick, checks that the player is no longer human, and returns the request id.
        /// </summary>
        private int StartAnimal(int duration = 3000)
        {
            int id = App.Send("model_animal", 1, duration);
            App.TickUntil(() => App.Replies(id).Count > 0);
            App.Tick();
            Assert.False(Player.IsHuman);
            return id;
        }

        [Fact]
        public void Weapons_are_saved_in_animal_form_and_given_back()
        {
            Player.Weapons.Give(WeaponHash.Revolver, 30);
            Player.Weapons.Give(WeaponHash.SawedOffShotgun, 12);
            // The sawed-off, given last, is the current weapon, so it is the one left with 2
            // rounds in the clip.
            Player.Weapons.Current.AmmoInClip = 2;
            int id = StartAnimal();
            Assert.False(Player.Weapons.HasWeapon(WeaponHash.Revolver));
            // In animal form, money and hat requests retry.
            Assert.Equal(STATUS_RETRY, App.Request("givexmoney", 0));
            Assert.Equal(STATUS_RETRY, App.Request("randhat"));
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            // One tick after the finished status, the revolver ammo, the shotgun clip, the
            // player's own model and 600 health are all back.
            App.Tick();
            Assert.Equal(30, Player.Weapons[(uint)WeaponHash.Revolver].Ammo);
            Assert.Equal(2, Player.Weapons[(uint)WeaponHash.SawedOffShotgun].AmmoInClip);
            Assert.Equal((int)PedHash.Player_Zero, Player.Model.Hash);
            Assert.Equal(600, Player.Health);
        }

        [Fact]
        public void An_animal_is_refused_off_the_road()
        {
            // With IS_POINT_ON_ROAD forced false, the animal request retries and the model does
            // not change even after a tick.
            Function.Results[Hash.IS_POINT_ON_ROAD] = false;
            Assert.Equal(STATUS_RETRY, App.Request("model_animal"));
            App.Tick();
            Assert.Equal((int)PedHash.Player_Zero, Player.Model.Hash);
        }

        [Fact]
        public void The_player_model_comes_back_after_an_arrest()
        {
            int id = StartAnimal();
            // While an arrest is reported for 131 ticks, the player's own model comes back, yet
            // the timer still runs on to finish.
            Function.Results[Hash.IS_PLAYER_BEING_ARRESTED] = true;
            App.Tick(131);
            Function.Results.Remove(Hash.IS_PLAYER_BEING_ARRESTED);
            Assert.Equal((int)PedHash.Player_Zero, Player.Model.Hash);
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
        }

        [Fact]
        public void The_player_model_comes_back_when_the_app_goes_away_and_the_weapons_when_the_timer_ends()
        {
            Player.Weapons.Give(WeaponHash.Revolver, 30);
            StartAnimal(60000);
            // Dropping the app brings the human model back at once, but the revolver stays away
            // until the timer ends.
            App.Drop();
            App.TickUntil(() => Player.IsHuman);
            Assert.False(Player.Weapons.HasWeapon(WeaponHash.Revolver));
            // Ticking 3600 more times lets the 60000 ms timer end, and the revolver comes back
            // with its 30 rounds.
            App.Tick(3600);
            Assert.Equal(30, Player.Weapons[(uint)WeaponHash.Revolver].Ammo);
        }
    }
}
