/*
 * Covers procedural content: meshes generated once per key and shared by copies, callers, a
 * fracturing modifier and a hull effect; seeded random generation; a data randomiser; and a scaler
 * with its attachment. Objects are built in code, often inside scene-load callbacks. The tests
 * step the engine loop, or wait until the generated parts exist, before checking them.
 */
using System.Collections.Generic;
using System.Linq;
using Sollevik.Core.LMS;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class ProceduralContentTests : EngineTest
    {
        /// <summary>
        /// Creates a unit cube renderer with the given material at a local position under the
        /// parent: the building block of the test ship.
        /// </summary>
        static MeshRenderer Piece(string name, Transform parent, Material material, Vector3 position)
        {
            var piece = Add<MeshRenderer>(name, parent, typeof(MeshFilter));
            Mesh mesh = null;
            MeshGenerators.GenerateCube(ref mesh, 1, 1, 1);
            (piece.GetComponent<MeshFilter>().sharedMesh, piece.sharedMaterial, piece.transform.localPosition) = (mesh, material, position);
            return piece;
        }

        [Fact]
        public void Contents_of_one_key_are_generated_once_and_share_the_meshes_with_their_overrides_modifiers_callers_and_hull_effects()
        {
            Material steel = new Material(), glass = new Material(), gold = new Material(), glow = new Material();
            ProceduralContent original = null, copy = null;
            ProceduralContentCaller caller = null;
            FractureController fracture = null;
            ProceduralHullEffect hull = null;
            LoadScene("Hangar", () =>
            {
                Add<ProceduralDatabaseLoader>("Loader");
                copy = Add<ProceduralContent>("Wreck");
                (copy.Key, copy.MaterialOverride) = ("Fighter", new List<Material> { gold });
                fracture = Add<FractureController>("Debris", copy.transform, typeof(Fracture), typeof(MeshPieceAttachment_GameObjectData));
                fracture.frakturer = fracture.GetComponent<Fracture>();
                // Every fragment body must receive this constraint, as checked below.
                fracture.Constraints = RigidbodyConstraints.FreezePositionZ;
                var fracturing = Add<ProceduralContentModifier_Fracturing>("Fracturing", copy.transform);
                fracturing.FractureControl = fracture;
                copy.Modifiers = new List<ProceduralContentModifier> { fracturing };
                caller = Add<ProceduralContentCaller>("Hologram");
                caller.Key = "Fighter";
                // The content that generates the key's meshes: the last one loaded (the database's stack is last in, first out).
                original = Add<ProceduralContent>("Ship", null, typeof(ShipController));
                original.Key = "Fighter";
                Piece("Body", original.transform, steel, Vector3.zero);
                Piece("Wing", original.transform, steel, new Vector3(2, 0, 0));
                var canopy = Piece("Canopy", original.transform, glass, new Vector3(0, 1, 0)).transform;
                (canopy.localRotation, canopy.localScale) = (Quaternion.Euler(0, 0, 90), new Vector3(1, 3, 1)); // lies along x
                hull = Add<ProceduralHullEffect>("Shield", original.transform);
                hull.EffectMaterial = glow;
            });

            // Waits until the original, the copy and the caller each have a generated root under
            // them.
            RunUntil(() => new Component[] { original, copy, caller }.All(c => c.GetComponentInChildren<ProceduralContentRoot>()));

            // Searches inside the generated root, including inactive children, so that hidden
            // pieces are counted too.
            MeshFilter[] Meshes(Component content) => content.GetComponentInChildren<ProceduralContentRoot>(true).GetComponentsInChildren<MeshFilter>(true);
            var meshes = Meshes(original);
            Assert.Equal(2, meshes.Length); // one mesh a material
            // The steel mesh merges the Body and Wing cubes, 2 × 24 = 48 vertices. The glass mesh
            // is the canopy alone, with 24.
            Assert.Equal((48, 24), (meshes[0].sharedMesh.vertexCount, meshes[1].sharedMesh.vertexCount));
            // The canopy, scaled to (1, 3, 1) and turned 90° about z, lies along x, so its bounds
            // measure 3 × 1 × 1.
            Assert.True(Vector3.Distance(new Vector3(3, 1, 1), meshes[1].sharedMesh.bounds.size) < 1e-4f);
            // These are the same mesh objects, not copies: the key's meshes are generated once.
            Assert.Equal(meshes.Select(m => m.sharedMesh), Meshes(copy).Select(m => m.sharedMesh));
            Assert.Equal(meshes.Select(m => m.sharedMesh), Meshes(caller).Select(m => m.sharedMesh));
            // The override replaces only the first material, and the second keeps glass.
            Assert.Equal(new[] { gold, glass }, Meshes(copy).Select(m => m.GetComponent<MeshRenderer>().sharedMaterial));

            // The fracturing modifier hides the first piece and breaks its mesh into fragments that get the controller's attachments.
            Assert.False(Meshes(copy)[0].GetComponent<MeshRenderer>().enabled);
            // The fracture controller receives the hidden piece's mesh, the steel one.
            Assert.Same(meshes[0].sharedMesh, fracture.GetComponent<MeshFilter>().sharedMesh);
            var fragments = fracture.frakturer.fragmentRoot;
            // Before Die, the controller is shown and its fragment root is hidden.
            Assert.True(fracture.gameObject.activeSelf && !fragments.activeSelf);
            // Eight fragments, each carrying the GameobjectData attachment.
            Assert.Equal(8, fragments.GetComponentsInChildren<GameobjectData>(true).Length);
            Assert.All(fragments.GetComponentsInChildren<Rigidbody>(true), b => Assert.Equal(RigidbodyConstraints.FreezePositionZ, b.constraints));
            fracture.Die();
            // Die swaps them: the controller hides and the fragments appear.
            Assert.True(!fracture.gameObject.activeSelf && fragments.activeSelf);

            // The ship's hull effect: a hidden copy of the ship's mesh in its effect material, shown on demand.
            var effect = original.transform.Find("PROCEDURALROOT");
            // The hull effect's copy of the ship mesh is generated hidden.
            Assert.False(effect.gameObject.activeSelf);
            hull.Activate();
            Assert.True(effect.gameObject.activeSelf);
            Assert.Same(glow, effect.GetComponentInChildren<MeshRenderer>().sharedMaterial);
        }

        [Fact]
        public void A_seeded_object_gives_the_same_random_values_each_time_and_leaves_the_games_random_state_and_a_random_node_randomises_its_children()
        {
            var values = new List<float>();
            var seeded = Add<ProceduralObject>("Asteroid");
            seeded.Seed = "Pebble";
            seeded.GenerateSequences.Add(new UnityEvent());
            // Each Generate call runs this listener once and records one random value.
            seeded.GenerateSequences[0].AddListener(() => values.Add(Random.value));
            Random.InitState(3);
            // The state right after seeding with 3 is saved to check that generating leaves it
            // untouched.
            var state = Random.state;

            seeded.Generate();
            seeded.Generate();

            // Both runs use the seed "Pebble", so they draw the same value.
            Assert.Equal(values[0], values[1]);
            // Generating neither advances nor replaces the game's own random state.
            Assert.Equal(state, Random.state);
            Assert.Equal(0.9625435f, values[0]); // "Pebble" gives this in every run

            var node = Add<RandomNode>("Node");
            var spin = Add<RandomRotation>("Spin", node.transform);
            (spin.RotationMin, spin.RotationMax) = (new Vector3(0, 0, 10), new Vector3(0, 0, 80));
            node.Apply();
            // Apply picks the child's z angle between 10 and 80.
            Assert.InRange(spin.transform.localEulerAngles.z, 10f, 80f);
            node.CleanUp();
            // CleanUp sets the midpoint, (10 + 80) / 2 = 45.
            Assert.Equal(45f, spin.transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void The_data_randomiser_sets_fields_and_transforms_of_its_target_within_their_ranges()
        {
            var target = Add<ProceduralDataScaler>("Crystal");
            var randomizer = Add<ProceduralDataRandomizer>("Randomizer");
            randomizer.Target = target.gameObject;
            // Entries name their fields by string. "GrowSpeed" is drawn from 2 to 3, and "Value"
            // is picked from the two allowed values.
            randomizer.Entries = new[]
            {
                new ProceduralDataRandomizer.DataRandomizerEntry { FieldKey = "GrowSpeed", RandomMinMax = new Vector2(2, 3) },
                new ProceduralDataRandomizer.DataRandomizerEntry { FieldKey = "Value", AllowedValues = new List<float> { 0.25f, 0.75f } }
            };
            randomizer.VectorEntries = new[] { new ProceduralDataRandomizer.DataRandomizerEntry_Vector3 { FieldKey = "EndScale", RandomMin = Vector3.one, RandomMax = Vector3.one * 2 } };
            // Transform entries set a Transform property by name, here localPosition between 0 and
            // 1 on each axis.
            randomizer.TransformEntries = new[] { new ProceduralDataRandomizer.DataRandomizerEntry_Vector3 { FieldKey = "localPosition", RandomMin = Vector3.zero, RandomMax = Vector3.one } };
            bool randomized = false;
            randomizer.OnRandomized.AddListener(() => randomized = true);

            randomizer._RandomizeData();

            Assert.InRange(target.GrowSpeed, 2f, 3f);
            Assert.Contains(target.Value, new[] { 0.25f, 0.75f });
            Assert.InRange(target.EndScale.y, 1f, 2f);
            Assert.InRange(target.transform.localPosition.x, 0f, 1f);
            // OnRandomized fires once the fields have been set.
            Assert.True(randomized);
        }

        [Fact]
        public void A_scaler_grows_and_shrinks_its_object_and_entries_and_an_attachment_follows_its_attachment_point()
        {
            ProceduralDataScaler shield = null;
            Light glow = null;
            GameObject spark = null;
            LoadScene("Scaler", () =>
            {
                shield = Add<ProceduralDataScaler>("Shield");
                (shield.EndScale, shield.GrowSpeed) = (Vector3.one * 2, 0.25f);
                glow = Add<Light>("Glow", shield.transform);
                shield.LightEntries = new[] { new ProceduralDataScaler.LightScaleEntry { Target = glow, RangeMinMax = new Vector2(0, 8), IntensityMinMax = new Vector2(0, 2) } };
                spark = new GameObject("Spark");
                // The spark is enabled only while the scaler's value is between 0.4 and 0.6.
                shield.ObjectEntries = new[] { new ProceduralDataScaler.ObjectScaleEntry { ObjectToControl = spark, RequiredForEnableMinMax = new Vector2(0.4f, 0.6f) } };
            });
            var events = new List<string>();
            shield.OnMax.AddListener(() => events.Add("max"));
            shield.OnMin.AddListener(() => events.Add("min"));
            var marker = Add<ProceduralDataScaler>("Marker"); // its StartScale follows the entry's own range
            // The vector entry moves the marker's StartScale toward ScaleMax (0, 0, 4), which it
            // reaches at value 1.
            shield.VectorEntries = new[] { new ProceduralDataScaler.DataScaleEntry_Vector3 { Target = marker, FieldKey = "StartScale", ScaleMax = new Vector3(0, 0, 4) } };

            shield.Grow();
            // Two and a half fixed steps bring the value to 0.5, inside the spark's window.
            EngineLoop.Step(Time.fixedDeltaTime * 2.5f);
            Assert.True(spark.activeSelf); // at 0.5
            EngineLoop.Run(0.2f);
            // At value 1, the light entry is at the top of both of its ranges: range 8 and
            // intensity 2.
            Assert.Equal((1f, 8f, 2f), (shield.Value, glow.range, glow.intensity));
            Assert.Equal((Vector3.one * 2, new Vector3(0, 0, 4)), (shield.transform.localScale, marker.StartScale));
            // A value of 1 is outside 0.4 to 0.6, so the spark is off again.
            Assert.False(spark.activeSelf);
            shield.Shrink();
            EngineLoop.Run(0.2f);
            // Shrinking takes the scale back to zero and fires OnMin.
            Assert.Equal(Vector3.zero, shield.transform.localScale);
            Assert.Equal(new[] { "max", "min" }, events);
            shield.Pulse = true;
            shield.Grow();
            EngineLoop.Run(0.1f); // pulsing: up to its top
            // With Pulse set, growing fires OnMax a second time.
            Assert.Equal(new[] { "max", "min", "max" }, events);

            // An attachment: a copy of a scaler that grows at an attachment point of its owner and follows it.
            var ship = Add<GameobjectData>("Ship");
            var point = Add<AttachmentPoint>("Nose", ship.transform);
            (point.AttachmentID, point.transform.localPosition) = ("Nose", new Vector3(3, 0, 0));
            var beam = new GameObject("Beam");
            // The beam is inactive when the attachment is added, so Unity runs the component's
            // Awake and OnEnable only at SetActive(true), after its fields are set.
            beam.SetActive(false);
            beam.transform.SetParent(ship.transform, false);
            var attachment = beam.AddComponent<ProceduralDataScalerAttachment>();
            (attachment.AttachmentPrefab, attachment.UseAttachmentPoint, attachment.AttachmentID) = (shield, true, "Nose");
            beam.SetActive(true);
            // Activation creates the copy of the scaler but keeps it hidden until
            // EnableAttachment.
            Assert.False(attachment.currentAttachment.gameObject.activeSelf);
            attachment.EnableAttachment();
            EngineLoop.Run(0.2f);
            // The copy sits at the nose, (3, 0, 0) from the ship at the origin, and has grown to
            // the prefab's end scale of 2.
            Assert.Equal((new Vector3(3, 0, 0), Vector3.one * 2), (attachment.currentAttachment.transform.position, attachment.currentAttachment.transform.localScale));
        }
    }
}
