/*
 * Exercises world gameplay components by advancing the engine clock and reading back their state
 * or the order of their events. The components are a lightning trail, clock-based schedules, a
 * screenshot key, gates, an element switch with logic relays, a carrier's docked fleet, waypoint
 * path finding and NPC dialogue. Objects are added straight into the running scene and configured
 * field by field before EngineLoop.Step or Run advances time. UnityEvents built by Note append a
 * label to the events list, so one sequence assertion shows both which events fired and in what
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class WorldMechanicsTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with an empty
        /// list.
        /// </summary>
        readonly List<string> events = new List<string>();

        /// <summary>
        /// Returns a fresh UnityEvent whose first listener records text; any listeners added later
        /// run after it.
        /// </summary>
        UnityEvent Note(string text) { var e = new UnityEvent(); e.AddListener(() => events.Add(text)); return e; }

        [Fact]
        public void A_lightning_trail_samples_its_moving_source_into_a_line_with_a_2D_hit_edge_and_forgets_them_when_disabled()
        {
            // MaxPositions caps the kept samples at three, and the expectations below match a
            // sample taken every second fixed step, in line with PositionSetRate 2.
            var bolt = Add<LigthningGenerator_new>("Bolt", null, typeof(EdgeCollider2D));
            (bolt.MaxPositions, bolt.PositionSetRate, bolt.edgecollider) = (3, 2, bolt.GetComponent<EdgeCollider2D>());
            // The source moves one unit per fixed step, through x = 0 to 9.
            for (int x = 0; x < 10; x++)
            {
                bolt.transform.position = new Vector3(x, 0, 0);
                EngineLoop.Step(Time.fixedDeltaTime);
            }

            // Samples are taken at x = 0, 2, 4, 6 and 8, and only the newest three remain: 4, 6
            // and 8.
            Assert.Equal(new[] { 4f, 6f, 8f }, bolt.PositionsArray.Select(p => p.x));
            // The y values are expected to be jittered, but to stay within one unit of the path.
            Assert.All(bolt.PositionsArray, p => Assert.InRange(p.y, -1, 1));
            // The collider's x values are the samples shifted by -8 (4 - 8 = -4), so its points
            // are relative to where the newest sample was taken.
            Assert.Equal(new[] { -4f, -2f, 0f }, bolt.edgecollider.points.Select(p => p.x));
            // Disabling clears the samples and switches the edge collider off.
            bolt.enabled = false;
            Assert.Equal((0, false), (bolt.PositionsArray.Length, bolt.edgecollider.enabled));
        }

        [Fact]
        public void Scheduled_events_fire_as_the_clock_enters_and_leaves_their_windows_also_a_window_running_past_midnight()
        {
            // Every window is built as hour offsets from the current wall-clock time, at the
            // current minute.
            var now = DateTime.Now;
            SheduledEvent Window(string name, int fromHours, int toHours) => new SheduledEvent
            {
                StartHour = now.AddHours(fromHours).Hour, StartMinute = now.Minute, EndHour = now.AddHours(toHours).Hour, EndMinute = now.Minute,
                OnInside = Note(name + " in"), OnOutside = Note(name + " out")
            };
            // The hour window runs from now to an hour ahead. The night window starts two hours
            // ahead and ends one hour ahead, so it wraps through midnight and covers every time
            // except the hour in between, including now.
            var (hour, night, days) = (Window("hour", 0, 1), Window("night", 2, 1), Window("days", 0, 1)); // overnight, begun yesterday
            (days.DurationDays, days.UseDayOfWeek, days.DayOfWeek) = (2, true, now.AddDays(-1).DayOfWeek); // begun yesterday, ends tomorrow
            // One frame evaluates all three windows, and each reports entering in list order.
            var clock = Add<ScheduleSystem>("Clock");
            clock.EvaluateIntervalSeconds = 1;
            clock.TimedEvents.AddRange(new[] { hour, night, days });
            EngineLoop.Step(Frame);
            Assert.Equal(new[] { "hour in", "night in", "days in" }, events);

            (hour.UseDayOfWeek, hour.DayOfWeek) = (true, now.AddDays(1).DayOfWeek); // now only tomorrow
            // With hour now restricted to tomorrow's weekday, the next evaluation after the 1 s
            // interval reports it leaving. Night and days are still inside and fire nothing more,
            // so events mark transitions only.
            EngineLoop.Run(1.1f);
            Assert.Equal(new[] { "hour in", "night in", "days in", "hour out" }, events);
        }

        [Fact]
        public void The_space_key_saves_one_screenshot_under_the_first_free_number_in_the_set_folder_and_logs_the_folder()
        {
            // An empty Shot_0.png already exists, so the first free number is 1.
            var folder = Path.Combine(Application.persistentDataPath, "Shots");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Shot_0.png"), "");
            var camera = Add<ScreenWithSpace>("Camera");
            (camera.Path, camera.FileName) = (folder, "Shot");
            // Space is held across three frames. The assertions then check that Shot_1.png has
            // content and that the log line joins the prefix and the folder with no space between
            // them.
            Input.SetKey(KeyCode.Space, true);
            EngineLoop.Run(3 * Frame);

            Assert.True(new FileInfo(Path.Combine(folder, "Shot_1.png")).Length > 0);
            Assert.Contains(("Screenshot saved to:" + folder, LogType.Log), Log);
        }

        [Fact]
        public void Gates_ramp_open_with_their_sounds_close_again_by_themselves_and_move_bars_leaves_and_shards_between_their_positions()
        {
            // The bars are expected to close again by themselves after OpenDuration 0.5 s, and
            // Killer is the object that is active only while they are closed.
            var bars = Add<SimpleGate>("Bars");
            (bars.OpenDuration, bars.OnOpen, bars.OnClose) = (0.5f, Note("open"), Note("close"));
            (bars.OpenPosition = new GameObject("Up").transform).localPosition = 4 * Vector3.up;
            (bars.ClosePosition, bars.Killer) = (new GameObject("Down").transform, new GameObject("Spikes"));
            // Each audio source gets a clip, because AudioSource cannot play without one. The
            // three sources are the begin, moving and end sounds, in that order.
            var sounds = new[] { "Begin", "Moving", "End" }.Select(name => Add<AudioSource>(name)).ToArray();
            foreach (var sound in sounds) sound.clip = new AudioClip(sound.name, 10);
            var audio = bars.gateAudio;
            (audio.Pitch_MinMax, audio.BeginSound, audio.MovingSound, audio.EndSound) = (new Vector2(0.8f, 1.2f), sounds[0], sounds[1], sounds[2]);
            var leaf = Add<DrehGate>("Leaf");
            (leaf.Objects, leaf.OpenAngle, leaf.CloseAngle) = (new List<Transform> { leaf.transform }, new List<float> { 90 }, new List<float> { 0 });
            var shards = Add<SchnipselGate>("Shards");
            // There is a single shard at x = 1, scattered upward by 5 to 6 units relative to its
            // start.
            Add<MeshRenderer>("Shard", shards.transform).transform.position = Vector3.right;
            (shards.Relative, shards.Displacement_Min, shards.Displacement_Max) = (true, new Vector3(0, 5, 0), new Vector3(0, 6, 0));
            shards.RecalcStartPos = true; // the editor's button
            // The private gizmo method is invoked by reflection with RecalcStartPos set. This
            // records the shard's positions and scatters it, and the next assertion expects a y
            // between 5 and 6.
            typeof(SchnipselGate).GetMethod("OnDrawGizmosSelected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shards, null);
            Assert.All(shards.Schnipsel, s => Assert.InRange(s.position.y, 5, 6)); // scattered while closed
            var gates = new BaseGate[] { bars, leaf, shards };

            // All three gates open at a changespeed of 0.25.
            foreach (var gate in gates) { gate.changespeed = 0.25f; gate.Open(); }
            // After 0.04 s the begin and moving sounds are playing; after 0.08 s every gate
            // reports CurrentState 1 and only the end sound plays.
            EngineLoop.Run(0.04f, Time.fixedDeltaTime);
            Assert.Equal(new[] { true, true, false }, sounds.Select(s => s.isPlaying));
            EngineLoop.Run(0.04f, Time.fixedDeltaTime);
            Assert.Equal(new[] { 1f, 1f, 1f }, gates.Select(g => g.CurrentState));
            Assert.Equal(new[] { false, false, true }, sounds.Select(s => s.isPlaying));
            // Each source's pitch is expected to be drawn from Pitch_MinMax.
            Assert.All(sounds, s => Assert.InRange(s.pitch, 0.8f, 1.2f));
            Assert.Equal((4f, 90f, false), (bars.transform.localPosition.y, leaf.transform.eulerAngles.z, bars.Killer.activeSelf));
            // Once open, the shards sit exactly at their recorded OpenPosition entries.
            Assert.Equal(shards.OpenPosition, shards.Schnipsel.Select(s => s.position));

            // A further 0.6 s goes past the bars' 0.5 s OpenDuration. Only the bars have closed,
            // back to the origin with the spikes active, while the leaf and the shards stay open.
            EngineLoop.Run(0.6f);
            Assert.Equal(new[] { "open", "close" }, events);
            Assert.Equal(new[] { 0f, 1f, 1f }, gates.Select(g => g.CurrentState));
            Assert.True(bars.Killer.activeSelf && bars.transform.localPosition == Vector3.zero);
        }

        [Fact]
        public void A_switch_lit_by_a_bullet_of_its_element_satisfies_a_requirement_relay_until_it_goes_out_and_an_activator_fans_out_its_set_states()
        {
            BulletPool();
            var shot = BulletPrefab<StandardBullet2D>(typeof(Rigidbody2D), typeof(CircleCollider2D));
            // Both the body and the collider are set at once: the bullet is kinematic with a
            // trigger collider, so it meets the torch through trigger callbacks and not through a
            // physics collision.
            shot.GetComponent<Rigidbody2D>().isKinematic = shot.GetComponent<CircleCollider2D>().isTrigger = true;
            // The torch at x = 3 is expected to be lit only by Fire bullets and to stay lit for
            // its Duration of 0.5 s, playing its effect and sound.
            var torch = Add<Schalter>("Torch", null, typeof(BoxCollider2D), typeof(AudioSource));
            var audio = torch.GetComponent<AudioSource>();
            (torch.transform.position, torch.Type, torch.Duration, torch.effect, audio.clip) = (new Vector3(3, 0, 0), ElementType.Fire, 0.5f, Add<ParticleSystem>("Flame"), new AudioClip("Whoosh", 5));
            var relay = new GameObject("Requirement");
            // The relay is built inactive and switched on only after its fields are set.
            // Components added to an inactive object get Awake and OnEnable when it activates, so
            // they start with these settings.
            relay.SetActive(false);
            var need = relay.AddComponent<Logic_Requirement>();
            (need.DoAutoCheck, need.CheckIntervall, need.ConditionRequirement_0, need.OnCorrectEvent) = (true, 0.1f, true, Note("correct"));
            relay.SetActive(true);
            (torch.OnActivate, torch.OnDeactivate) = (Note("lit"), Note("out"));
            // Lighting and putting out the torch set and clear condition 0, which the relay's auto
            // check reads every 0.1 s.
            torch.OnActivate.AddListener(() => need.EnableState(0));
            torch.OnDeactivate.AddListener(() => need.DisableState(0));
            // Spawns a pooled bullet at the origin, sets its element, then runs 0.2 s of engine
            // time.
            void Fire(ElementType type) { BulletPoolmanager.getSingleton.GenerateBullet(shot, Vector3.zero, Quaternion.identity).Type = type; EngineLoop.Run(0.2f); }

            // A Dark bullet must leave the torch unlit, so no event fires.
            Fire(ElementType.Dark);
            Assert.Empty(events);
            Fire(ElementType.Fire);
            Assert.True(torch.State && torch.effect.isPlaying && audio.isPlaying);
            // One second outlasts the 0.5 s Duration, so the torch goes out and condition 0 is
            // cleared.
            EngineLoop.Run(1f);
            var fan = Add<Logic_Activator>("Activator");
            (fan.Activator_0, fan.Activator_4) = (Note("0"), Note("4"));
            // Only state 4 is enabled, so TriggerIt is expected to raise Activator_4 and not
            // Activator_0.
            fan.EnableState(4);
            fan.TriggerIt();
            // Distinct is used because the relay may raise "correct" again on each 0.1 s check
            // while the torch is lit.
            Assert.Equal(new[] { "lit", "correct", "out", "4" }, events.Distinct());
            Assert.Equal(new[] { "out", "4" }, events.TakeLast(2)); // no check is met once it is out
        }

        [Fact]
        public void A_carrier_holds_its_docked_fleet_in_place_without_collisions_until_it_releases_it_into_the_set_root()
        {
            // The fighter starts as a child of the carrier with ACTIV false, which is the setup
            // the test treats as docked.
            var carrier = Add<Carrier>("Carrier");
            carrier.root = new GameObject("Squadron").transform;
            var fighter = Add<EnemyAI>("Fighter", carrier.transform, typeof(GameobjectData), typeof(CircleCollider2D), typeof(Rigidbody2D));
            (fighter.transform.position, fighter.ACTIV) = (new Vector3(-2, 0, 0), false);
            var (body, hull) = (fighter.GetComponent<Rigidbody2D>(), fighter.GetComponent<Collider2D>());
            // One frame is enough for the carrier to make the docked body kinematic and to disable
            // its collider.
            EngineLoop.Step(Frame);
            Assert.True(body.isKinematic && !hull.enabled);
            fighter.transform.position = new Vector3(-2, 3, 0); // knocked while docking
            // Within 0.15 s the fighter is put back at its docked spot (-2, 0, 0).
            EngineLoop.Run(0.15f);
            Assert.Equal(new Vector3(-2, 0, 0), fighter.transform.position);

            // Releasing reverses each docking change and moves the fighter under root.
            carrier.ReleaseFleet();
            Assert.True(fighter.ACTIV && hull.enabled && !body.isKinematic && fighter.transform.parent == carrier.root);
        }

        [Fact]
        public void A_path_query_walks_the_waypoint_graph_from_the_node_nearest_the_seeker_to_the_one_nearest_its_target_or_stays_at_the_start()
        {
            var graph = Add<NavigationGraph>("Graph");
            graph.transform.position = new Vector3(10, 0, 0);
            Node At(float x, float y, params int[] links) => new Node { pos = new Vector2(x, y), Neighbours = links.ToList() };
            // The expected paths only fit if node positions are offset by the graph's x = 10. That
            // puts node 0 at world (10, 0), node 1 at (15, 0), node 2 at (20, 0), node 3 at (10,
            // 5) and node 4 at (40, 40). Links are one-way lists of indices.
            graph.Nodes = new List<Node> { At(0, 0, 1, 3), At(5, 0, 0, 2), At(10, 0, 1), At(0, 5, 0), At(30, 30) };
            // The seeker at (10, 1) is 1 unit from node 0, its nearest node.
            var seeker = Add<UseAStar>("Seeker");
            (seeker.graph, seeker.target, seeker.transform.position) = (graph, new GameObject("Goal"), new Vector3(10, 1, 0));

            // The target at (21, 0) is nearest node 2 at (20, 0), which is reached through node 1.
            seeker.target.transform.position = new Vector3(21, 0, 0);
            seeker.UseASTAR();
            Assert.Equal(new[] { 0, 1, 2 }, seeker.Path.Select(n => graph.Nodes.IndexOf(n)));
            // When the goal node is unreachable, the path holds only the start node.
            seeker.target.transform.position = new Vector3(40, 40, 0); // its nearest node is linked to nothing
            seeker.UseASTAR();
            Assert.Equal(new[] { 0 }, seeker.Path.Select(n => graph.Nodes.IndexOf(n)));

            // Node 5 lands at world (19, 3), about 3.6 from the goal, and links only back to node
            // 0, yet the path is still expected to be 0, 1, 2.
            graph.Nodes[0].Neighbours.Add(graph.Nodes.Count);
            graph.Nodes.Add(At(9, 3, 0)); // a dead end nearer the goal than the way on
            seeker.target.transform.position = new Vector3(21, 0, 0);
            seeker.UseASTAR();
            Assert.Equal(new[] { 0, 1, 2 }, seeker.Path.Select(n => graph.Nodes.IndexOf(n)));
        }

        [Fact]
        public void An_NPC_in_range_offers_a_talk_shows_its_lines_one_per_action_press_facing_the_player_and_ends_with_its_event()
        {
            // The assertions read the HUD's two texts: DialogText for the current line and
            // InfoText for the prompt.
            var hud = Add<HUD>("HUD");
            (hud.InfoText, hud.DialogText) = (Add<TextMeshProUGUI>("Info"), Add<TextMeshProUGUI>("Line"));
            var hero = Add<Player>("Hero", null, typeof(GameobjectData));
            hero.enabled = false; // only marks the player
            var elder = Add<NPC_Dialog>("Elder");
            elder.Range = 5;
            elder.DialogMessage = new List<DialogeMessage> { new DialogeMessage { Dialog = new List<string> { "Hallo", "Lebwohl" }, EventAfterDialogEnd = Note("done") } };
            (string, string) Shown() => (hud.DialogText.text, hud.InfoText.text);
            // Holds the action button for one frame and releases it for one frame, so each call
            // counts as a single press.
            void Press() { Input.SetButton("Aktion", true); EngineLoop.Step(Frame); Input.SetButton("Aktion", false); EngineLoop.Step(Frame); }

            // At (0, 3) the hero is within Range 5 of the elder at the origin, so the talk prompt
            // appears and no line is shown.
            hero.transform.position = new Vector3(0, 3, 0);
            EngineLoop.Step(Frame);
            Assert.Equal(("", "Mit NPC sprechen (F)"), Shown());
            Press();
            Assert.Equal(("Hallo", "Dialog fortsetzen (F)"), Shown());
            Press();
            Assert.Equal(("Lebwohl", "Dialog beenden (F)"), Shown());
            // While talking, the elder turns toward the hero; the test only bounds its z rotation
            // to between 10 and 89 degrees.
            Assert.InRange(elder.transform.eulerAngles.z, 10, 89);
            // A press after the last line ends the dialog, raises EventAfterDialogEnd and clears
            // the line.
            Press();
            Assert.Equal(new[] { "done" }, events);
            Assert.Equal("", Shown().Item1);
            // At y = 20 the hero is beyond range, so the prompt is cleared as well.
            hero.transform.position = new Vector3(0, 20, 0);
            EngineLoop.Step(Frame);
            Assert.Equal(("", ""), Shown());
        }
    }
}
