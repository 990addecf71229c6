/*
 * Drives the game's visual and motion effect components and checks their results: particle forces
 * and scaling; swinging, floating, pulsing and mirroring transforms; colour and light fades; a
 * lightning line with its edge collider; a cloak, random sprites and skybox swaps; a typewriter
 * text effect; mouse dragging; and a chandelier hung on a rope. Most scenes are built inside the
 * Scene helper, so the components start with the values set here. The tests then call public
 * methods as buttons or events would, and advance time by fixed steps or until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MotionEffectTests : EngineTest
    {
        // Loads a scene built by build and gives back what it made.
        static T Scene<T>(Func<T> build)
        {
            // The callback assigns made when LoadScene runs it, and the value is read only after
            // LoadScene returns.
            T made = default;
            LoadScene("Effects", () => made = build());
            return made;
        }

        // A scene object at (x, y).
        static T At<T>(float x, float y, params Type[] components) where T : Component
        {
            // The object is named after the component type, and any extra component types are
            // passed on to Add.
            var c = Add<T>(typeof(T).Name, null, components);
            c.transform.position = new Vector3(x, y, 0);
            return c;
        }

        /// <summary>
        /// Advances time by exactly n × fixedDeltaTime, one fixed step at a time.
        /// </summary>
        static void FixedSteps(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(Time.fixedDeltaTime); }

        /// <summary>
        /// Float results are not exact, so vectors are compared within 0.001, and both values are
        /// printed if the check fails.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

        [Fact]
        public void Particles_are_swirled_round_or_pushed_out_and_follow_the_objects_scale_and_the_emission_percentage()
        {
            var (orbit, vortex, scaled) = Scene(() =>
            {
                var o = At<ParticlesOrbit>(5, 0);
                (o.RotationForce_Min, o.RotationForce_Max) = (100, 100);
                var v = At<ParticlesVortex>(0, 0);
                (v.Force_Min, v.Force_Max, v.AsForce, v.Offset) = (50, 50, true, Vector3.down);
                var s = At<ParticleScaler>(0, 0);
                (s.ParticleSize, s.Lifetime, s.StartSpeed, s.GrowFactor_Size) = (true, true, true, 2);
                s.transform.localScale = 3 * Vector3.one;
                s.gameObject.AddComponent<ScreenEffect>().Emmision_Max = 200;
                return (o.GetComponent<ParticleSystem>(), v.GetComponent<ParticleSystem>(), s.GetComponent<ParticleSystem>());
            });
            // World simulation space keeps the emitted particle where it was born when the emitter
            // moves next.
            orbit.simulationSpace = ParticleSystemSimulationSpace.World;
            orbit.Emit(1);
            vortex.Emit(1);
            orbit.transform.position = new Vector3(4, 0, 0); // leaves its particle one unit out
            scaled.GetComponent<ScreenEffect>().Set(50);
            FixedSteps(1);

            ParticleSystem.Particle First(ParticleSystem ps) { var p = new ParticleSystem.Particle[1]; ps.GetParticles(p); return p[0]; }
            // In one step, the orbit force moves the particle, which sits one unit out from the
            // emitter's new centre, sideways to (5, 1, 0).
            Near(new Vector3(5, 1, 0), First(orbit).position);
            Near(new Vector3(0, 0.5f, 5), First(vortex).velocity);
            // Unity's default start size 1, lifetime 5 and speed 5 are multiplied by the object's
            // scale of 3, and the size again by GrowFactor_Size 2: 1 × 3 × 2 = 6 and 5 × 3 = 15.
            Assert.Equal((6f, 15f, 15f), (scaled.startSize, scaled.startLifetime, scaled.startSpeed));
            // Set(50) is a percentage of Emmision_Max 200, which gives a rate of 100.
            Assert.Equal(100, scaled.emission.rateOverTime.constantMax);
        }

        [Fact]
        public void Motion_effects_swing_float_pulse_and_mirror_while_colour_and_light_move_along_their_ranges()
        {
            var events = new List<string>();
            var (pendulum, floating, grow, mirror, fader, light) = Scene(() =>
            {
                var p = At<Pendulum>(0, 0);
                (p.RandomAdditor, p.transform.localEulerAngles) = (false, new Vector3(0, 30, 0)); // swings about its own turn
                var f = At<Floating>(0, 2);
                (f.Density, f.a, f.b) = (100, 1000, 1);
                var g = At<ScaleGrow>(0, 0);
                (g.StartScale, g.EndScale, g.GrowSpeed, g.Pulse) = (Vector3.one, 3 * Vector3.one, 0.5f, true);
                g.OnMin.AddListener(() => events.Add("min"));
                g.OnMax.AddListener(() => events.Add("max"));
                var c = At<ColorFader>(0, 0, typeof(SpriteRenderer));
                (c.Speed, c.ColorGradient.colorKeys) = (10, new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) });
                var l = At<lighteffects>(0, 0);
                (l.initialRange, l.growSpeed) = (2, 1);
                return (p.transform, f.transform, g, At<ScaleBasedOnRotation>(0, 0).transform, c, l);
            });
            // These are called after the scene has loaded, so each effect starts from its
            // configured values.
            grow.Grow(); // as buttons and events call them
            fader.SetTargetvalue(50);
            light.Activate();
            mirror.rotation = Quaternion.Euler(0, 0, 135);
            FixedSteps(4);

            // Four fixed steps of 0.02 s make 0.08 s, the time in the pendulum's sine, with a
            // swing amplitude of 15.
            Assert.Equal(15 * Mathf.Sin(0.08f), pendulum.localEulerAngles.z, 2);
            // The swing changes only z, so the 30° turn about y set at start is kept.
            Assert.Equal(30f, pendulum.localEulerAngles.y, 2);
            float r = 3 * Mathf.Cos(400); // 4 steps of 100
            Near(new Vector3(r * Mathf.Cos(400), 2 + r * Mathf.Sin(400), 0), floating.position);
            // With Pulse on, growing reaches the end scale and fires OnMax, then turns back and
            // fires OnMin, each once within the four steps.
            Assert.Equal(new[] { "max", "min" }, events);
            Near(2 * Vector3.one, grow.transform.localScale);
            // A rotation of 135° about z flips the object's x scale to -1 and leaves y and z at 1.
            Near(new Vector3(-1, 1, 1), mirror.localScale);
            Assert.Equal(0.4f, fader.GetComponent<SpriteRenderer>().color.g, 3);
            Assert.Equal(6, light.GetComponent<Light>().range); // from 2 toward its range of 10
        }

        [Fact]
        public void The_lightning_trails_the_object_the_cloak_hides_the_ship_and_sprite_and_skybox_are_swapped()
        {
            var (bolt, cloak, hull, random, sky) = Scene(() =>
            {
                var b = At<LigthningGenerator>(0, 0, typeof(LineRenderer), typeof(EdgeCollider2D));
                (b.PositionSetRate, b.MaxPositions, b.Amplitude, b.edgecollider) = (1, 3, 0.5f, b.GetComponent<EdgeCollider2D>());
                var ship = At<ShipController>(0, 0).transform;
                var c = Add<MeshEffect_Invisibility>("Cloak", ship);
                (c.IncludeColliders, c.StartInvisible) = (true, true);
                var r = At<RandomSprite>(0, 0, typeof(SpriteRenderer));
                (r.sprites, r.spriterenderer) = (new List<Sprite> { new Sprite(), new Sprite() }, r.GetComponent<SpriteRenderer>());
                var s = At<SwapEnvironment>(0, 0);
                s.skyboxMaterials = new List<Material> { new Material(), new Material() };
                return (b, c, Add<BoxCollider>("Hull", ship, typeof(MeshRenderer)), r, s);
            });
            // Six steps with the bolt at x = 0 to 5. Only the newest three positions remain in the
            // line.
            for (int x = 0; x < 6; x++)
            {
                bolt.transform.position = new Vector3(x, 0, 0);
                FixedSteps(1);
            }
            var line = bolt.LineDrawer;
            var points = Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray();
            Assert.Equal(new[] { 3f, 4, 5 }, points.Select(p => p.x)); // MaxPositions
            Assert.All(points, p => Assert.InRange(Math.Abs(p.y), 1e-6f, 0.5f)); // jittered
            // The collider points are the line's positions made local to the bolt, which ends at
            // (5, 0, 0).
            Assert.Equal(points.Select(p => (Vector2)(p - bolt.transform.position)), bolt.edgecollider.points);

            var mesh = hull.GetComponent<MeshRenderer>();
            // StartInvisible with IncludeColliders has hidden both the renderer and the collider
            // of the hull, a sibling of the cloak under the ship.
            Assert.False(mesh.enabled || hull.enabled);
            cloak.MakeVisible();
            // One step is allowed for MakeVisible to take effect.
            FixedSteps(1);
            Assert.True(mesh.enabled && hull.enabled);

            Assert.Contains(random.spriterenderer.sprite, random.sprites);
            sky.ApplyCubemap(1);
            // Index 2 is past the end of the two materials, so it logs "Invalid cubemap index" and
            // the skybox stays the one set from index 1.
            sky.ApplyCubemap(2);
            Assert.Same(sky.skyboxMaterials[1], RenderSettings.skybox);
            Assert.Contains(Log, l => l.type == LogType.Error && l.text == "Invalid cubemap index");
        }

        [Fact]
        public void The_typewriter_types_a_few_characters_per_interval_and_can_show_the_whole_text_at_once()
        {
            var writer = Scene(() =>
            {
                var w = Add<TextWriterEffect>("Writer", null, typeof(TextMeshProUGUI));
                (w.textField = w.GetComponent<TMP_Text>()).text = "Ave";
                (w.charactersPerSecond, w.charactersPerInterval, w.ApplyTextOnEnable) = (10, 2, true);
                return w;
            });
            var text = writer.textField;
            // ApplyTextOnEnable starts writing as soon as the scene loads, and the first interval
            // already shows two characters.
            Assert.Equal((true, "Av"), (writer.IsWriting, text.text));
            RunUntil(() => !writer.IsWriting);
            Assert.Equal(("Ave", 0.2), (text.text, Math.Round(Time.time, 1))); // two intervals of 0.1 s

            writer.WriteText("Gloria Patri");
            // ShowFullText replaces the text being written with the whole of "Amen" and ends the
            // writing.
            writer.ShowFullText("Amen");
            EngineLoop.Run(1);
            Assert.Equal((false, "Amen"), (writer.IsWriting, text.text));
        }

        [Fact]
        public void A_clicked_object_is_dragged_to_the_cursor_without_gravity_and_the_chandelier_hangs_on_its_rope()
        {
            var (crate, chandelier) = Scene(() =>
            {
                var camera = At<Camera>(0, 0);
                (camera.tag, camera.transform.position) = ("MainCamera", new Vector3(0, 0, -10));
                var c = At<Physics_Chandelier>(0, 4, typeof(Rigidbody));
                (c.anchor = At<Rigidbody>(0, 10)).isKinematic = true;
                // The rope length is measured at start: from y = 4 up to the anchor at y = 10,
                // which is 6.
                c.calculateRopeLengthAtStart = true;
                return (At<Physics_ObjectDrag>(0, 0, typeof(BoxCollider)), c);
            });
            // The screen centre at depth 10 from the camera at z = -10 maps to the world origin,
            // where the crate stands, so the press lands on it.
            var cursor = new Vector3(Screen.width / 2f, Screen.height / 2f, 10);
            Input.SetMousePosition(cursor);
            Input.SetMouseButton(0, true);
            EngineLoop.Step(Frame);
            Input.SetMousePosition(cursor += new Vector3(Screen.width / 4f, 0));
            // The cursor, moved a quarter of the screen width to the right, taken as a world point
            // at depth 10: this is where the crate must end up.
            cursor = Camera.main.ScreenToWorldPoint(cursor);
            // The crate gets up to 2 s to arrive within 0.01 of the cursor.
            RunUntil(() => Vector3.Distance(crate.transform.position, cursor) < 0.01f, 2);
            Assert.False(crate.rb.useGravity);
            Input.SetMouseButton(0, false);
            EngineLoop.Step(Frame);
            // Releasing the button restores gravity and leaves the crate at rest.
            Assert.Equal((true, Vector3.zero), (crate.rb.useGravity, crate.rb.velocity));

            var joint = chandelier.GetComponent<ConfigurableJoint>();
            Assert.Same(chandelier.anchor, joint.connectedBody);
            // The rope is a linear limit of 6, with motion along y limited.
            Assert.Equal((6f, ConfigurableJointMotion.Limited), (joint.linearLimit.limit, joint.yMotion));
        }
    }
}
