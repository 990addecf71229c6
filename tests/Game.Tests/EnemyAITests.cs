/*
 * Checks the enemy AI brain and its modules on enemies and ships placed into a loaded level. Enemy
 * builds a physics enemy on layer 9 that hunts layer 8 and attaches one module with a required
 * priority. Ship places a target or ally on a given layer. Each test sets positions and module
 * fields, then steps fixed updates or runs time, and asserts targets, priorities, health states,
 * transforms, velocities or fired events. Priority, range and health decide which modules are
 * active at a given moment.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    // Enemies join the loaded level as a spawner places them.
    public class EnemyAITests : EngineTest
    {
        // An enemy built as the host's drone (a 3D brain hunting layer 8) with one module.
        static T Enemy<T>(float x, float y, AI_Priority priority = AI_Priority.Permanent) where T : AI_Base
        {
            var data = Add<GameobjectData>("Enemy", null, typeof(SphereCollider), typeof(Rigidbody));
            (data.gameObject.layer, data.transform.position, data.GetComponent<Rigidbody>().useGravity) = (9, new Vector3(x, y), false);
            var ai = data.gameObject.AddComponent<EnemyAI>();
            (ai.UsePhysics3D, ai.DetectionRange, ai.FireRange, ai.Speed, ai.TargetFilter) = (true, 30, 15, 5, 1 << 8);
            var module = data.gameObject.AddComponent<T>();
            module.RequiredPriority = priority;
            return module;
        }

        /// <summary>
        /// Targets default to layer 8, which Enemy's filter accepts.
        /// </summary>
        static GameobjectData Ship(float x, float y, int layer = 8)
        {
            var ship = Add<GameobjectData>("Ship", null, typeof(SphereCollider), typeof(ShipController));
            (ship.gameObject.layer, ship.transform.position) = (layer, new Vector3(x, y));
            return ship;
        }

        /// <summary>
        /// Advances exactly n physics steps.
        /// </summary>
        static void FixedSteps(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(Time.fixedDeltaTime); }

        [Fact]
        public void The_brain_takes_a_ship_of_another_layer_in_range_as_target_and_runs_its_modules_by_priority_range_and_health()
        {
            LoadScene("Brain", () => { });
            var wingman = Ship(0, 3, 9); // of the enemy's own layer
            // The ship lies 25 units away, within the detection range of 30.
            var ship = Ship(-25, 0); // behind it
            var pursue = Enemy<AI_Pursue>(0, 0, AI_Priority.Searching);
            var hold = pursue.gameObject.AddComponent<AI_HoldPosition>(); // Idle by default
            var ai = pursue.GetComponent<EnemyAI>();
            (ai.TargetFilter, ai.IgnoreOwnLayer) = (~0, true);
            int deaths = 0;
            ai.OnDeathEvent.AddListener(() => deaths++);

            FixedSteps(2);
            Assert.Equal((ship, AI_Priority.Searching, true), (ai._Target, ai._Priority, hold.IsActive));
            // Pursuit closes in to firing range; in the Attacking state both the Searching and the
            // Idle module switch off.
            RunUntil(() => ai._Priority == AI_Priority.Attacking);
            FixedSteps(1);
            Assert.Equal((false, false), (pursue.IsActive, hold.IsActive));
            ship.transform.position -= new Vector3(50, 0); // beyond release range
            RunUntil(() => ai._Target == null && ai._Priority == AI_Priority.Idle, 2);

            // Damage from the wingman makes it the target at once and puts the brain back into
            // Searching.
            ai._GameobjectData.DoDamage(60, wingman);
            Assert.Equal((wingman, AI_Priority.Searching), (ai._Target, ai._Priority));
            EngineLoop.Step(Frame);
            Assert.Equal(AI_HPState.LowLife, ai._HealthStatus);
            ai.enabled = false; // alive: no death event
            ai.enabled = true;
            // A further 50 damage after the first 60 kills the enemy: it is deactivated and the
            // death event fires once.
            ai._GameobjectData.DoDamage(50, wingman);
            EngineLoop.Step(Frame);
            Assert.Equal((false, 1), (ai.gameObject.activeSelf, deaths));
        }

        [Fact]
        public void Each_movement_module_moves_its_enemy_as_its_rule_says()
        {
            LoadScene("Moves", () => Ship(0, 0));
            var wander = Enemy<AI_RandomMove>(0, -20);
            (wander.MaxDistance, wander.PointDurationMinMax) = (4, new Vector2Int(1000, 1001));
            var sinus = Enemy<AI_SinusMovement>(-20, 0);
            (sinus.amplitude, sinus.frequency, sinus.Y) = (2, 5, true);
            var orbit = Enemy<AI_MoveAroundTarget>(0, 20);
            (orbit.DistanceToTarget, orbit.RotationSpeed) = (5, 90);
            var straight = Enemy<AI_MoveStraight>(10, 10);
            // Rotated 90 degrees, so straight movement runs along +y.
            straight.transform.rotation = Quaternion.Euler(0, 0, 90);
            var hold = Enemy<AI_HoldPosition>(-10, -10);
            hold.ActivationDistance = 3;
            var wheels = Enemy<AI_Move_Wheels>(10, -10);
            (wheels.Wheels, wheels.TargetSpeed) = (new[] { Add<HingeJoint>("Wheel", wheels.transform) }, 100);
            var drifter = Enemy<AI_Pursue>(20, -20); // kinematic: moved by position, within its speed
            (drifter.NoRotation, drifter.GetComponent<Rigidbody>().isKinematic) = (true, true);

            EngineLoop.Run(1);
            // The x stays at -20 while y follows 2·sin(5·t) of the fixed time.
            Assert.Equal(new Vector2(-20, 2 * Mathf.Sin(Time.fixedTime * 5)), (Vector2)sinus.transform.position);
            var around = orbit.transform.position;
            Assert.Equal(5, around.magnitude, 3);
            Assert.Equal(0, Vector3.Angle(straight.GetComponent<Rigidbody>().velocity, Vector3.up), 2);
            // A target speed of 100 shows up as a motor target velocity of -100, with the motor
            // on.
            Assert.Equal((-100f, true), (wheels.Wheels[0].motor.targetVelocity, wheels.Wheels[0].useMotor));
            Assert.InRange(Vector3.Distance(drifter.transform.position, new Vector3(20, -20)), 0.1f, 0.25f); // 5 * 0.001 a step
            EngineLoop.Run(0.5f);
            // Half a second of orbiting at 90 degrees a second is 45 degrees.
            Assert.Equal(45, Vector3.Angle(around, orbit.transform.position), 0);
            // Pushed 6 units from its post, beyond its activation distance of 3, the enemy moves
            // back within 2 units.
            hold.transform.position += new Vector3(6, 0);
            RunUntil(() => Vector3.Distance(hold.transform.position, new Vector3(-10, -10)) < 2, 3);
            var point = wander.CurrentPoint;
            RunUntil(() => wander.CurrentPoint != point);
            // The wanderer is within 1.2 units of a point before it picks the next one.
            Assert.InRange(Vector3.Distance(wander.transform.position, point), 0, 1.2f);
        }

        [Fact]
        public void A_patrol_walks_its_path_in_order_and_loops_and_a_commanded_enemy_goes_to_the_node_it_is_sent_to()
        {
            LoadScene("Paths", () => { });
            PathNetwork Path(AI_Base enemy, params Vector3[] nodes)
            {
                // Path nodes are relative to the path, which is a child of its enemy.
                var path = Add<PathNetwork>("Path", enemy.transform);
                path.Positions.AddRange(nodes);
                return path;
            }
            var patrol = Enemy<AI_FollowPath>(0, 0);
            (patrol.Path = Path(patrol, new Vector3(6, 0), new Vector3(6, 6), new Vector3(0, 6))).loop = true;
            var runner = Enemy<AI_MoveToPath>(0, 50);
            runner.Path = Path(runner, Vector3.zero, new Vector3(8, 0), new Vector3(8, 8));

            foreach (int next in new[] { 1, 2, 3, 1 })
            {
                RunUntil(() => patrol.currentPos == next);
                Assert.InRange(Vector3.Distance(patrol.transform.position, patrol.Path.GetNodePosition(next - 1)), 0, 1);
            }
            // With three nodes, 5 wraps round to node 2 (8, 8), which lies at (8, 58) relative to
            // a runner at (0, 50).
            runner.MoveToPosition(5); // node 2, counted round the path
            RunUntil(() => runner.currentPosition == 2);
            Assert.InRange(Vector3.Distance(runner.transform.position, new Vector3(8, 58)), 0, 1);

            var paths = new[] { patrol.Path.gameObject, runner.Path.gameObject };
            // The paths are children of their enemies and go with them; Unity's equality reports
            // destroyed objects as null.
            Object.Destroy(patrol.gameObject);
            Object.Destroy(runner.gameObject);
            FixedSteps(2);
            Assert.All(paths, path => Assert.True(path == null));
        }

        [Fact]
        public void Facing_modules_turn_to_the_target_or_the_movement_and_keep_within_their_angle_limit()
        {
            LoadScene("Facing", () => Ship(0, 0));
            // Below the ship it turns to 90 degrees; above it the target lies at -90, which the
            // limit cuts to -45.
            var facing = Enemy<AI_RotateToTarget>(0, -10);
            var limited = Enemy<AI_RotateToTarget>(0, 10);
            (limited.ApplyLimit, limited.AngleLimit) = (true, 45);
            var spinner = Enemy<AI_RotateSimple>(10, 0);
            (spinner.ApplyLimit, spinner.AngleLimit, spinner.SpeedMultiplicator) = (true, 30, 90);
            var mover = Enemy<AI_RotateToMovement>(20, 20);
            var pursue = mover.gameObject.AddComponent<AI_Pursue>();
            (pursue.NoRotation, pursue.RequiredPriority) = (true, AI_Priority.Permanent); // moves without turning

            EngineLoop.Run(1.5f);
            float Angle(Component enemy) => Mathf.Round(Mathf.DeltaAngle(0, enemy.transform.eulerAngles.z));
            Assert.Equal((90, -45, 30, -135), (Angle(facing), Angle(limited), Angle(spinner), Angle(mover)));
        }

        [Fact]
        public void The_defense_casts_its_spell_for_a_shot_on_course_for_the_spells_time_and_counters_hits_only_while_raised()
        {
            LoadScene("Defense", () => { });
            var defense = Enemy<AI_Defense>(0, 0);
            defense.gameObject.AddComponent<ShipController>();
            // Each spell pattern casts the named spell for exactly 0.5 seconds.
            AI_SpellElementPattern Spell(string name) => new AI_SpellElementPattern { Duration_MinMax = new Vector2(0.5f, 0.5f),
                SpellToActivate = { new AI_SpellElementPattern.AI_SpellElementPatternEntry { Spell = name, Probability = 100, IsDefense = true } } };
            (defense.DefenseSpell, defense.CounterSpell, defense.DefenseAttacks) = (Spell("Shield"), Spell("Counter"), new AI_AttackElementPattern());
            (defense.DefenseRate, defense.DetectorRange, defense.BulletMask) = (100, 20, 1 << 10);
            (defense.UseCounterAttack, defense.RequiresRaisedDefense, defense.HitsUntilCounter) = (true, true, 1);
            FixedSteps(2);
            defense.GetComponent<GameobjectData>().DoDamage(1, null);
            FixedSteps(2);
            Assert.False(defense.CounterSpell.IsActivated); // not defending

            var shot = Add<BulletScript>("Shot", null, typeof(SphereCollider));
            (shot.gameObject.layer, shot.transform.position) = (10, new Vector3(-10, 0)); // flying along x at the enemy
            FixedSteps(1);
            Assert.True(defense.DefenseSpell.IsActivated);
            // After 0.7 seconds the 0.5-second defense has ended, and the hit taken while it was
            // raised has started the counter.
            EngineLoop.Run(0.7f);
            Assert.Equal((false, true), (defense.DefenseSpell.IsActivated, defense.CounterSpell.IsActivated));
        }

        [Fact]
        public void An_attacker_fires_its_patterns_in_order_through_its_cannon_at_a_target_that_dodges()
        {
            Random.InitState(1); // the side each dodge takes
            LoadScene("Combat", BulletPool);
            var shot = BulletPrefab<StandardBullet3D>(typeof(Rigidbody), typeof(SphereCollider));
            shot.GetComponent<Rigidbody>().isKinematic = true;
            var attack = Enemy<AI_Attack>(0, 0, AI_Priority.Attacking);
            var gun = Add<BulletLauncherController>("Gun", Add<ItemSlot>("Slot", attack.transform).transform);
            (gun.GetComponentInParent<ItemSlot>().Identifier, gun.cooldown) = ("MainCore", 0);
            (gun.Launcher = gun.gameObject.AddComponent<BulletLauncher>()).Bullet = shot;
            attack.gameObject.AddComponent<ShipController>();
            string fired = "";
            foreach (int n in new[] { 0, 1, 2 })
            {
                // Pattern 1 waits 2 before the next pattern, the others 1.
                var pattern = new Pattern { TimeForNextSequence = n == 1 ? 2 : 1, OnAttack = new UnityEvent() };
                pattern.OnAttack.AddListener(() => fired += n);
                attack.AttackPattern.Attacks.Add(pattern);
            }
            // Only pattern 0 uses the gun, so two full cycles give two shots.
            attack.AttackPattern.Attacks[0].AbilitiesToActivate.Add("MainCore");
            var dodger = Enemy<AI_Evasion>(12, 0);
            (dodger.gameObject.layer, dodger.DodgeRate, dodger.DetectorRange, dodger.BulletMask) = (8, 1, 10, 1 << 9);
            dodger.gameObject.AddComponent<ShipController>();
            int Shots() => Object.FindObjectsOfType<StandardBullet3D>().Length;

            RunUntil(() => fired != "");
            // From pattern 0's first firing, the turns come at steps 0, 1, 3, 4, 5 and 7, so seven
            // more steps complete "012012".
            FixedSteps(7); // pattern 1 waits two steps
            Assert.Equal((2, "012012"), (Shots(), fired));
            var dodge = dodger.GetComponent<Rigidbody>().velocity;
            Assert.True(dodge.magnitude > 1 && Mathf.Abs(dodge.x) < 0.01f); // across the shots' line
            attack.AttackPattern = new AttackPatterns { Attacks = attack.AttackPattern.Attacks, Sequence = AttackPatterns.SequenceMode.OSCILATING };
            fired = "";
            RunUntil(() => fired.Length == 8);
            // Oscillating order runs up to the last pattern and back down without repeating either
            // end.
            Assert.Equal("12101210", fired);
        }

        [Fact]
        public void Event_hooks_fire_once_later_and_per_step_and_start_or_abort_sequences_as_their_module_turns_on_and_off()
        {
            GameobjectData ship = null;
            LoadScene("Hooks", () => ship = Ship(20, 0));
            var caster = Enemy<AI_EventCaster>(0, 0, AI_Priority.Searching);
            int once = 0, follow = 0, steps = 0;
            // Fire once on activation, once more after a 0.5-second delay, and again every step
            // while active.
            caster.DelayTime = 0.5f;
            caster.OneTimeEvent.AddListener(() => once++);
            caster.FollowEvent.AddListener(() => follow++);
            caster.PermaCastEvent.AddListener(() => steps++);
            var hook = caster.gameObject.AddComponent<AI_Sequence>();
            var (on, off) = (Add<EventSequence>("On"), Add<EventSequence>("Off"));
            // Both sequences wait 9 seconds after their only event, so they are still running when
            // checked.
            on.TimedEvents = off.TimedEvents = new[] { new TimedEvent { Event = new UnityEvent(), TImeUntilNextEvent = 9 } };
            (hook.RequiredPriority, hook.OnActiveSequence, hook.OnInactiveSequence) = (AI_Priority.Searching, on, off);

            RunUntil(() => caster.IsActive);
            // Activation fires the one-time event and the first per-step event, and starts the On
            // sequence.
            Assert.Equal((1, 0, 1, true, false), (once, follow, steps, on.IsRunning, off.IsRunning));
            EngineLoop.Run(0.55f);
            Assert.Equal((1, 1), (once, follow));
            // Without a target the Searching module turns off; the per-step count freezes and the
            // Off sequence starts.
            ship.gameObject.SetActive(false);
            RunUntil(() => !caster.IsActive);
            int active = steps;
            EngineLoop.Run(0.5f);
            Assert.Equal((active, false, true), (steps, on.IsRunning, off.IsRunning));
            Assert.InRange(active, 25, 32);
        }
    }
}
