/*
 * These tests drive the script end to end through AppHarness. Each request goes over the loopback
 * socket, the harness ticks the script until a reply comes back, and the test then checks the
 * reply's status, the stub game's state, or the native calls the stubs recorded. Every test starts
 * from Reset: the player is alone at the origin on foot at full health with no weapons, and the
 * lists of calls, explosions and subtitles are empty. So Single(), Last() and index 0 refer only
 * to what that test caused. Timed effects are run until they finish, so none of them is still
 * running when the next test starts.
 */
using System.Linq;
using System.Runtime.InteropServices;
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
    /// One test a job of shared/jobs.md, in its order: the request goes over TCP as the app sends
    /// it, the script is ticked as the host ticks it, and the reply and the game come back.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// The base constructor runs Reset before each test, so no test depends on what the test
        /// before it did to the shared script.
        /// </summary>
        public JobTests(AppHarness app) : base(app)
        {
        }

        /// <summary>
        /// Puts a ped on the X axis at distance x from the origin, where Reset leaves the player,
        /// so a test can place peds at known distances from the player (5 units by default).
        /// </summary>
        private static Ped Spawn(PedHash model, float x = 5f)
        {
            return World.CreatePed(model, new Vector3(x, 0f, 0f), 0f);
        }

        [Fact]
        public void Connection_is_shown_lost_and_found_again_and_answers_carry_the_request_id()
        {
            // Closing the app's socket makes the script show the disconnect subtitle on a later
            // tick. Accept then waits for the script to connect again and show its connected
            // subtitle before anything is sent.
            App.Drop();
            App.TickUntil(() => Screen.Subtitles.Contains("Disconnected from Crowd Control"));
            App.Accept();
            int id = App.Send("givemoney");
            App.TickUntil(() => App.Replies(id).Count > 0);
            // Single fails on zero or on two replies, so the request sent after the reconnect must
            // be answered exactly once and under its own id.
            Assert.Equal(STATUS_SUCCESS, App.Statuses(id).Single());
        }

        [Fact]
        public void Mission_state_marks_teleports_and_model_changes_not_ready_and_ready_again()
        {
            int before = App.Messages.Count;
            // This is a lazy query over Messages, so each Count() sees the type 1 messages that
            // arrived after `before`. Replies to requests carry type 0 and are left out.
            var statuses = App.Messages.Skip(before).Where(m => (int)m["type"] == 1);
            Game.InMission = true;
            // Setting InMission must make the script send 14 status messages, and clearing it must
            // send 14 more.
            App.TickUntil(() => statuses.Count() == 14);
            Game.InMission = false;
            App.TickUntil(() => statuses.Count() == 28);
            // TickUntil stops as soon as the count reaches 28. This assert also fails if a single
            // read brought in more messages than that.
            Assert.Equal(28, statuses.Count());
            Assert.All(statuses.Take(14), m => Assert.Equal(0x83, (int)m["status"]));
            Assert.All(statuses.Skip(14), m => Assert.Equal(0x82, (int)m["status"]));
            Assert.Contains(statuses, m => (string)m["code"] == "tele_armadillo");
            Assert.Contains(statuses, m => (string)m["code"] == "model_gang");
        }

        [Fact]
        public void Money_is_given_and_taken()
        {
            // The money is only checked after two requests each time. So the test fixes givemoney
            // plus five givexmoney at 10500, and three takexmoney plus takemoney at 10300, not
            // each amount alone.
            Game.Player.Money = 0;
            Assert.Equal(STATUS_SUCCESS, App.Request("givemoney"));
            Assert.Equal(STATUS_SUCCESS, App.Request("givexmoney", 5));
            Assert.Equal(10500, Game.Player.Money);
            Assert.Equal(STATUS_SUCCESS, App.Request("takexmoney", 3));
            Assert.Equal(STATUS_SUCCESS, App.Request("takemoney"));
            Assert.Equal(200, Game.Player.Money);
        }

        [Fact]
        public void Health_is_healed_damaged_filled_and_hit()
        {
            // Each step starts from the health the step before left, so the order matters: 300
            // healed to 360, damaged back to 300, filled to 600 (the MaxHealth Reset restores),
            // then 100 after killplayer.
            Player.Health = 300;
            Assert.Equal(STATUS_SUCCESS, App.Request("healplayer"));
            Assert.Equal(360, Player.Health);
            Assert.Equal(STATUS_SUCCESS, App.Request("damageplayer"));
            Assert.Equal(300, Player.Health);
            Assert.Equal(STATUS_SUCCESS, App.Request("fullhealplayer"));
            Assert.Equal(600, Player.Health);
            Assert.Equal(STATUS_SUCCESS, App.Request("killplayer"));
            Assert.Equal(100, Player.Health);
        }

        [Fact]
        public void Cores_stamina_and_dead_eye_reach_their_natives()
        {
            // The pairs in the expected list follow this order, which shows the health core as
            // index 0, stamina as 1 and dead eye as 2.
            string[] codes = { "fillhealthcore", "emptyhealthcore", "fillstaminacore", "emptystaminacore", "filldeadeyecore", "emptydeadeyecore", "fillstamina", "emptystamina", "filldeadeye", "emptydeadeye" };
            foreach (string code in codes)
                Assert.Equal(STATUS_SUCCESS, App.Request(code));
            // Arguments[0] is the ped handle, so each entry reads "core=value" from the second and
            // third arguments. The calls Reset made with 50 are gone because Reset cleared
            // Function.Calls after making them.
            var cores = App.Calls(Hash.SET_ATTRIBUTE_CORE_VALUE).Select(c => c.Arguments[1] + "=" + c.Arguments[2]).ToArray();
            // The two bar drains put their core back as it was: 0 after the cores were emptied.
            Assert.Equal(new[] { "0=100", "0=0", "1=100", "1=0", "2=100", "2=0", "1=0", "2=0" }, cores);
            Assert.Equal(100f, App.Calls(Hash._SET_PED_STAMINA).Single().Arguments[1]);
            Assert.Equal(-100f, App.Calls(Hash._CHANGE_PED_STAMINA).Single().Arguments[1]);
            Assert.Single(App.Calls(Hash.SPECIAL_ABILITY_RECHARGE));
            Assert.Single(App.Calls(Hash._SPECIAL_ABILITY_DRAIN));
        }

        [Fact]
        public void Player_is_launched_up()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("launchplayer"));
            Assert.Equal(35f, Player.Velocity.Z);
            // Zeroing the velocity between the two launches keeps the second check at 100 whether
            // the script sets the velocity or adds to it. Adding would otherwise give 135.
            Player.Velocity = new Vector3();
            Assert.Equal(STATUS_SUCCESS, App.Request("megalaunchplayer"));
            Assert.Equal(100f, Player.Velocity.Z);
        }

        [Fact]
        public void Wanted_level_goes_up_and_down()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("wantedup"));
            // The expected arguments are boxed ints, and the arrays are compared element by
            // element, so a float or uint argument of the same value would fail.
            Assert.Equal(new object[] { 0, 5000 }, App.Calls(Hash.SET_WANTED_LEVEL_MULTIPLIER).Single().Arguments);
            Assert.Equal(STATUS_SUCCESS, App.Request("wanteddown"));
            Assert.Equal(new object[] { 0, 5000 }, App.Calls(Hash.SET_WANTED_LEVEL_AT_MAX).Single().Arguments);
        }

        [Fact]
        public void Honor_is_set_good_neutral_and_bad()
        {
            foreach (var pair in new[] { ("honorgood", 240), ("honorneutral", 40), ("honorbad", -240) })
            {
                // The global is set to 7 first, so reading 0 afterwards shows this request wrote
                // it. Marshal reads the raw int at MemoryAddress, so the check sees what went into
                // memory.
                Game.Globals[11170].SetInt(7);
                Assert.Equal(STATUS_SUCCESS, App.Request(pair.Item1));
                Assert.Equal(0, Marshal.ReadInt32(Game.Globals[11170].MemoryAddress));
                Assert.Equal(pair.Item2, Marshal.ReadInt32(Game.Globals[1347633].MemoryAddress));
            }
        }

        [Fact]
        public void Clothes_and_hat_are_changed()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("randclothes"));
            Assert.Equal(Player.Handle, App.Calls(Hash._EQUIP_META_PED_OUTFIT_PRESET).Single().Arguments[0]);
            Assert.Equal(STATUS_SUCCESS, App.Request("randhat"));
            // Function.Calls keeps growing across both requests, so Single here also shows that
            // randclothes made neither of these calls.
            Assert.Single(App.Calls(Hash._EQUIP_META_PED_OUTFIT));
            Assert.Single(App.Calls(Hash._UPDATE_PED_VARIATION));
        }

        [Fact]
        public void Explosions_go_off_ahead_of_and_at_the_player()
        {
            // With heading 0 and the player at the origin, a point 15 units ahead lands at Y = 15.
            // The last argument of Assert.Equal is the number of decimal places compared.
            Player.Heading = 0f;
            Assert.Equal(STATUS_SUCCESS, App.Request("explode"));
            Assert.Equal(STATUS_SUCCESS, App.Request("explodeplayer"));
            Assert.Equal(15f, World.Explosions[0].Item1.Y, 3);
            Assert.Equal(0f, World.Explosions[1].Item1.DistanceTo(Player.Position), 3);
        }

        [Fact]
        public void People_are_spawned_and_attackers_fight_the_player()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("spawnnpc"));
            // GetAllPeds keeps the order of creation with the player first, so Last() is the ped
            // that spawnnpc just created.
            Assert.Equal("wander", World.GetAllPeds().Last().Task.Current);
            Assert.Equal(STATUS_SUCCESS, App.Request("spawncrowd"));
            Assert.Equal(STATUS_SUCCESS, App.Request("ambush"));
            Assert.Equal(STATUS_SUCCESS, App.Request("animalambush"));
            var peds = World.GetAllPeds().Where(p => !p.IsPlayer).ToList();
            // Of the 25 peds, the first 9 come from spawnnpc and spawncrowd together, the next 8
            // from ambush (Skip(9).Take(8)), and the last 8 from animalambush (Skip(17)).
            Assert.Equal(25, peds.Count);
            Assert.All(peds.Skip(9).Take(8), p => Assert.Equal("combat " + Player, p.Task.Current));
            Assert.All(peds.Skip(17), p => Assert.True(!p.IsHuman && p.Task.Current == "fight hated targets"));
        }

        [Fact]
        public void Nearby_people_fight_die_fly_and_revive()
        {
            // With no other peds in the world, the request is answered with a retry.
            Assert.Equal(STATUS_RETRY, App.Request("fightnpc"));
            // The peds are placed at 5, 10 and 40 units. The single-target codes must pick only
            // the nearest one, and the plural codes must reach 10 units but not 40.
            Ped near = Spawn(PedHash.Farmer01), other = Spawn(PedHash.Boatman01, 10f), far = Spawn(PedHash.Moonshiner01, 40f);
            foreach (string code in new[] { "fightnpc", "launchnpc", "killnpc" })
                Assert.Equal(STATUS_SUCCESS, App.Request(code));
            Assert.True(near.IsDead && near.Velocity.Z == 40f && near.Task.Current.StartsWith("combat"));
            Assert.True(!other.IsDead && other.Velocity.Z == 0f && other.Task.Current == "");
            // Reviving brings back near, so the IsDead check after killnpcs shows that it was
            // killed again.
            Assert.Equal(STATUS_SUCCESS, App.Request("revivenpcs"));
            Assert.False(near.IsDead);
            foreach (string code in new[] { "fightnpcs", "launchnpcs", "killnpcs" })
                Assert.Equal(STATUS_SUCCESS, App.Request(code));
            Assert.True(near.IsDead && other.IsDead && other.Velocity.Z == 40f && other.Task.Current.StartsWith("combat"));
            Assert.True(!far.IsDead && far.Velocity.Z == 0f && far.Task.Current == "");
        }

        [Fact]
        public void Weapons_are_given_once_and_the_current_one_taken()
        {
            // Each tuple holds the request code, the weapon it must give and the ammo it must come
            // with. Reset removed every weapon, so the first request for each one succeeds and the
            // second is refused because the player already has it.
            var weapons = new[] { ("givehatchet", WeaponHash.Hatchet01, 0), ("givepistol", WeaponHash.SemiAutoPistol, 36), ("giverevolver", WeaponHash.Revolver, 36), ("giverepeater", WeaponHash.Repeater, 36), ("giveshotgun", WeaponHash.SawedOffShotgun, 24), ("givesniper", WeaponHash.BowVarmint01, 24), ("giverifle", WeaponHash.Rifle_Improved, 36), ("givedynamite", WeaponHash.Dynamite, 2) };
            foreach (var w in weapons)
            {
                Assert.Equal(STATUS_SUCCESS, App.Request(w.Item1));
                Assert.Equal(w.Item3, Player.Weapons[(uint)w.Item2].Ammo);
                Assert.Equal(STATUS_RETRY, App.Request(w.Item1));
            }
            // WeaponCollection.Give makes the last weapon given the current one, so takeweapon
            // must remove the dynamite and leave the rifle.
            Assert.Equal(STATUS_SUCCESS, App.Request("takeweapon"));
            Assert.False(Player.Weapons.HasWeapon(WeaponHash.Dynamite));
            Assert.True(Player.Weapons.HasWeapon(WeaponHash.Rifle_Improved));
        }

        [Fact]
        public void Ammo_is_given_filled_taken_and_emptied_by_the_type_cap()
        {
            // The shotgun is given directly, not by request, so it is the current weapon. Its ammo
            // type comes from the stub's table.
            Player.Weapons.Give(WeaponHash.SawedOffShotgun, 24);
            Weapon shotgun = Player.Weapons.Current;
            Assert.Equal(STATUS_SUCCESS, App.Request("giveammo"));
            // The steps build on each other: 24 plus 20 is 44, fill raises it to 200, take brings
            // it to 180, and empty to 0.
            Assert.Equal(44, shotgun.Ammo);
            Assert.Equal(STATUS_SUCCESS, App.Request("fillammo"));
            Assert.Equal(200, shotgun.Ammo);
            Assert.Equal(STATUS_SUCCESS, App.Request("takeammo"));
            Assert.Equal(180, shotgun.Ammo);
            Assert.Equal(STATUS_SUCCESS, App.Request("emptyammo"));
            Assert.Equal(0, shotgun.Ammo);
        }

        [Fact]
        public void Vehicles_are_spawned_exploded_launched_repaired_and_left()
        {
            foreach (string code in new[] { "spawncar", "spawnballoon", "spawntrain" })
                Assert.Equal(STATUS_SUCCESS, App.Request(code));
            Vehicle[] spawned = World.GetAllVehicles();
            Assert.Equal(3, spawned.Length);
            // Reset removed every vehicle, so the three spawned ones come back in order. The car
            // must stand 3 units from the player at the origin.
            Assert.Equal(3f, spawned[0].Position.DistanceTo(Player.Position), 3);
            Vehicle own = World.CreateVehicle(VehicleHash.Surrey01, new Vector3(), 0f), away = World.CreateVehicle(VehicleHash.T20, new Vector3(10f, 0f, 0f), 0f);
            Player.CurrentVehicle = own;
            // Away starts at health 0, so seeing it alive at the end shows that a repair reached a
            // vehicle that is not the player's. Own starts at 500, so its 1000 at the end shows it
            // was repaired.
            away.Health = 0;
            own.Health = 500;
            foreach (string code in new[] { "killpcar", "killcars", "launchcars", "repaircars", "launchcar", "killcar", "repairpcar", "bailcar" })
                Assert.Equal(STATUS_SUCCESS, App.Request(code));
            // killcars sets off one explosion at each vehicle 4 units away or more, the balloon and the train.
            Assert.Equal(new[] { own.Position, spawned[1].Position, spawned[2].Position }, World.Explosions.Take(3).Select(e => e.Item1));
            // There are four explosions in all, and the fourth also lies at least 4 units from the
            // player's vehicle, as the next line checks.
            Assert.Equal(4, World.Explosions.Count);
            Assert.All(World.Explosions.Skip(1), e => Assert.True(e.Item1.DistanceTo(own.Position) >= 4f));
            Assert.Equal(1000, own.Health);
            Assert.Equal(20f, away.Velocity.Z);
            Assert.False(away.IsDead);
            // Own's Z velocity staying 0 shows that neither launch code moved the player's
            // vehicle. Away's 20 shows that a launch did move away.
            Assert.Equal(0f, own.Velocity.Z);
            Assert.Null(Player.CurrentVehicle);
        }

        [Fact]
        public void Horses_are_spawned_hit_and_left_but_never_the_players_own()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("spawnhorse"));
            // This is the first spawned horse. The second spawnhorse later in the list creates
            // another one that the test does not check.
            Ped spawned = World.GetAllPeds().Last();
            Ped mount = Spawn(PedHash.Horse_A_01, 0f);
            Player.CurrentMount = mount;
            foreach (string code in new[] { "agitate", "launchhorses", "killhorses", "revivehorses", "launchhorse", "killhorse", "spawnhorse", "bailhorse" })
                Assert.Equal(STATUS_SUCCESS, App.Request(code));
            Assert.Equal(mount.Handle, App.Calls(Hash._HORSE_AGITATE).Single().Arguments[0]);
            // The spawned horse was launched and ends dead. The mount, made the player's own,
            // stays alive and unmoved, and only it receives the agitate call.
            Assert.Equal(100f, spawned.Velocity.Z);
            Assert.True(spawned.IsDead);
            Assert.False(mount.IsDead);
            Assert.Equal(0f, mount.Velocity.Z);
            Assert.Null(Player.CurrentMount);
        }

        [Fact]
        public void Teleports_move_the_player_or_the_mount()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("tele_valentine"));
            // Vector3 has no Equals of its own here, so the comparison is of the three floats
            // exactly, and the script must write these exact values.
            Assert.Equal(new Vector3(-301f, 790f, 119f), Player.Position);
            Ped mount = Spawn(PedHash.Horse_A_01);
            Player.CurrentMount = mount;
            Assert.Equal(STATUS_SUCCESS, App.Request("tele_armadillo"));
            // With a mount set, the teleport moves the mount to the coordinates.
            Assert.Equal(new Vector3(-3640.664f, -2610.364f, -13.74456f), mount.Position);
        }

        [Fact]
        public void Timed_effects_run_a_frame_at_a_time_and_end()
        {
            foreach (string code in new[] { "invin", "freeze", "drunk", "shake", "infammo", "reload", "infstam", "infdead", "pacifist", "superjump" })
                Assert.Equal(new[] { STATUS_SUCCESS, STATUS_RUNNING, STATUS_FINISHED }, App.RunToEnd(code, 200).ToArray());
            Assert.False(Game.Player.Invincible);
            // The last freeze call carries false, so the player was unfrozen when the effect
            // ended.
            Assert.Equal(false, App.Calls(Hash.FREEZE_ENTITY_POSITION).Last().Arguments[1]);
            Assert.True(Game.Player.FiringDisabledFrames > 0 && Game.Player.SuperJumpFrames > 0);

            // Starting at 400 rather than the full 600 shows that ohko brings back the earlier
            // health instead of filling it.
            Player.Health = 400;
            int id = App.Send("ohko", 1, 500);
            App.TickUntil(() => App.Replies(id).Count > 0);
            Assert.Equal(500, (int)App.Replies(id)[0]["timeRemaining"]);
            // One more tick after the first reply is needed before the effect has set the health
            // to 1.
            App.Tick();
            Assert.Equal(1, Player.Health);
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            Assert.Equal(400, Player.Health);
        }

        [Fact]
        public void Spin_turns_the_player_one_degree_each_frame()
        {
            // Starting at 90 keeps the five steps well away from any wrap at 360, so the exact sum
            // holds.
            Player.Heading = 90f;
            int id = App.Send("spin", 1, 1000);
            App.TickUntil(() => App.Replies(id).Count > 0);
            float heading = Player.Heading;
            App.Tick(5);
            Assert.Equal(heading + 5f, Player.Heading);
            Assert.Equal(Player.Handle, App.Calls(Hash.SET_ENTITY_HEADING).Last().Arguments[0]);
            // Waiting for the finish keeps the spin from running on into the next test.
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
        }

        [Fact]
        public void Weather_is_changed_and_lightning_strikes()
        {
            // The status of this request is not checked. It only makes sure the weather is not
            // already sunny, so the next request can succeed.
            App.Request("cloudy");
            Assert.Equal(STATUS_SUCCESS, App.Request("sunny"));
            Assert.Equal(1632247697u, App.Calls(Hash.SET_WEATHER_TYPE_OVERTIME_PERSIST).Last().Arguments[0]);
            Assert.Equal(1632247697u, World.Weather);
            // Asking for the weather that is already set is answered with a retry.
            Assert.Equal(STATUS_RETRY, App.Request("sunny"));
            Assert.Equal(STATUS_SUCCESS, App.Request("lightning"));
            Assert.Single(App.Calls(Hash.START_SCALED_PTFX_NON_LOOPED_ON_ENTITY));
        }

        [Fact]
        public void Model_change_swaps_the_player_and_swaps_back_when_the_timer_ends()
        {
            int id = App.Send("model_gang", 1, 2000);
            App.TickUntil(() => App.Replies(id).Count > 0);
            // The model swap shows only after one tick past the first reply.
            App.Tick();
            Assert.NotEqual((int)PedHash.Player_Zero, Player.Model.Hash);
            // While the swap lasts, another model change and a change of clothes are both refused
            // with a retry.
            Assert.Equal(STATUS_RETRY, App.Request("model_stranger"));
            Assert.Equal(STATUS_RETRY, App.Request("randclothes"));
            App.TickUntil(() => App.Statuses(id).Contains(STATUS_FINISHED));
            // The swap back likewise needs one tick after the finished status.
            App.Tick();
            Assert.Equal((int)PedHash.Player_Zero, Player.Model.Hash);
        }

        [Fact]
        public void Ragdoll_drops_the_player()
        {
            Assert.Equal(STATUS_SUCCESS, App.Request("ragdoll"));
            Assert.Equal(Player.Handle, App.Calls(Hash.SET_PED_TO_RAGDOLL).Single().Arguments[0]);
        }

        [Fact]
        public void Position_is_shown_and_the_voice_is_played()
        {
            Player.Position = new Vector3(1f, 2f, 3f);
            Assert.Equal(STATUS_SUCCESS, App.Request("test"));
            // The subtitle's format shows whole numbers without decimals for a position of (1, 2,
            // 3).
            Assert.Contains("X: 1 Y: 2 Z: 3", Screen.Subtitles);
            Assert.Equal(STATUS_SUCCESS, App.Request("voice"));
            Assert.Single(App.Calls(Hash.ADD_PED_SCRIPTED_SPEECH));
            Assert.Equal("ALERT_POSSIBLE_SUSPECT_MALE_01 0405_U_M_M_RhdSheriff_01", Player.Speech);
        }
    }
}
