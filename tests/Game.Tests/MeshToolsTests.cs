/*
 * Checks the engine's mesh tools on objects built in code: item meshes combined per item key, a
 * ribbon mesh along a curve, OBJ export under a comma-decimal locale, and the movement helpers
 * that turn toward a target and push 2D and 3D bodies. Each test creates its own objects with the
 * EngineTest helpers, acts once or a few times, and then checks the resulting meshes, transforms
 * or physics state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MeshToolsTests : EngineTest
    {
        /// <summary>
        /// Builds one item from two objects under the target: a renderer on a unit cube, and a
        /// separate "ItemAttachment" child at the given local position. The model itself stays at
        /// the target's origin, so only the attachment position can move the cube within the
        /// combined mesh.
        /// </summary>
        static ItemAttachmentInfo Model(string name, Transform target, Vector3 position, Material material)
        {
            var model = Add<MeshRenderer>(name, target, typeof(MeshFilter));
            model.sharedMaterial = material;
            Mesh mesh = null;
            // Passing a null mesh by ref lets the generator create it, and the assertions below
            // count 24 vertices for each of these cubes.
            MeshGenerators.GenerateCube(ref mesh, 1, 1, 1);
            model.GetComponent<MeshFilter>().sharedMesh = mesh;
            var attachment = new GameObject("ItemAttachment").transform;
            attachment.SetParent(target, false);
            attachment.localPosition = position;
            return new ItemAttachmentInfo(name, target, model.GetComponent<MeshFilter>(), model, attachment);
        }

        [Fact]
        public void Item_meshes_are_batched_into_parts_of_the_vertex_limit_with_the_first_items_material()
        {
            var ship = Add<ItemMeshGenerator>("Ship");
            Material metal = new Material { name = "Metal" }, glass = new Material();
            var left = Model("Left", ship.transform, new Vector3(-2, 0, 0), metal);
            var right = Model("Right", ship.transform, new Vector3(2, 0, 0), glass);
            ship.AddItem("Cannon", left);
            ship.AddItem("Cannon", right);

            ship.UpdateItemMesh("Cannon");

            var combiner = ship.combiners["Cannon"];
            Assert.Equal("_ITEMMESH/_Cannon", combiner.transform.parent.name + "/" + combiner.name);
            // Once the items are combined, their own renderers are switched off.
            Assert.False(left.renderer.enabled || right.renderer.enabled);
            var part = combiner.GetComponentInChildren<MeshFilter>();
            // Two cubes of 24 vertices fit in one part of 48. The part takes metal from the first
            // item, even though the second item uses glass.
            Assert.Equal((48, metal), (part.sharedMesh.vertexCount, part.GetComponent<MeshRenderer>().sharedMaterial));
            // Each cube sits at its attachment point, at x = -2 and x = 2, so the unit cubes span
            // -2.5 to 2.5: a width of 5, centred on the origin.
            Assert.Equal(new Bounds(Vector3.zero, new Vector3(5, 1, 1)), part.sharedMesh.bounds);

            // A limit of 30 is below the 48 vertices of both cubes together, so the next update
            // has to split them into one part per cube.
            combiner.MaxVertex = 30;
            ship.UpdateItemMesh("Cannon");
            Assert.Equal(new[] { 24, 24 }, combiner.GetComponentsInChildren<MeshFilter>().Select(f => f.sharedMesh.vertexCount));

            ship.RemoveItem("Cannon", left);
            ship.RemoveItem("Cannon", right);
            ship.UpdateItemMesh("Cannon");
            // With every item removed, the update leaves the combiner with no parts at all.
            Assert.Empty(combiner.GetComponentsInChildren<MeshFilter>());
        }

        [Fact]
        public void A_curve_is_a_ribbon_of_two_vertices_a_point_and_two_triangles_a_segment()
        {
            Mesh mesh = null;
            var points = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 1, 0), new Vector3(3, 1, 0) };

            MeshGenerators.GenerateCurve(ref mesh, points, 0.5f, Add<Transform>("Bolt"));

            // Four points give 2 × 4 = 8 vertices. Three segments of two triangles give 3 × 2 × 3
            // = 18 indices.
            Assert.Equal((8, 18), (mesh.vertexCount, mesh.triangles.Length));
            var vertices = mesh.vertices;
            for (int i = 0; i < points.Length; i++)
                Assert.Equal(points[i], (vertices[2 * i] + vertices[2 * i + 1]) / 2);
            // The pair at the bend point (1, 0, 0) is 1 apart, twice the 0.5 passed in.
            Assert.Equal(1f, Vector3.Distance(vertices[2], vertices[3]), 3);

            MeshGenerators.GenerateCurve(ref mesh, points.Take(2).ToArray(), 0.5f, Add<Transform>("Spark")); // one segment
            // With a single segment, both pairs are still spaced 1 apart. The distances are
            // rounded to three decimals to absorb float error.
            Assert.Equal(new[] { 1f, 1f }, new[] { 0, 2 }.Select(i => Mathf.Round(Vector3.Distance(mesh.vertices[i], mesh.vertices[i + 1]) * 1000) / 1000));
        }

        [Fact]
        public void A_mesh_exported_as_OBJ_writes_its_numbers_with_a_decimal_point_whatever_the_locale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting writes 0.5 as "0,5", but the exported file must still use a point.
            // The finally block restores the thread's culture so that later code is not affected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var mesh = Sollevik.AdvancedGemShader.Inclusion.MeshGenerator.CreateTriangle(Vector3.zero, new Vector3(0.5f, 0, 0), Vector3.up);
                Sollevik.AdvancedGemShader.Inclusion.MeshGenerator.MeshToFile(mesh, new[] { new Material { name = "Glass" } }, "shard.obj", Application.persistentDataPath + "/");
                Assert.Contains("v 0.5 0 0", System.IO.File.ReadAllText(Application.persistentDataPath + "/shard.obj"));
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void Movement_turns_toward_a_target_and_pushes_bodies_in_2D_and_3D()
        {
            var seeker = new GameObject("Seeker");
            var target = new GameObject("Target");
            target.transform.position = new Vector3(0, 5, 0);
            Movement.RotateTowardsObject(seeker, target, 1f);
            // The target lies straight up the y axis from the seeker at the origin, which is a
            // turn of 90° about z.
            Assert.Equal(90f, seeker.transform.eulerAngles.z, 3);

            var drone = Add<Rigidbody2D>("Drone");
            // Gravity is off so that the drone's velocity comes only from the pushed force.
            Physics2D.gravity = Vector2.zero;
            Movement.MoveNoRotation(drone, new Vector2(3, 4), 10);
            var ship = Add<Rigidbody>("Ship");
            // A kinematic body is moved by position rather than by forces, so the push shows up as
            // a change of position.
            ship.isKinematic = true;
            Movement.MoveNoRotation(ship, new Vector3(0, 0, 2), 100);
            EngineLoop.Step(Time.fixedDeltaTime);

            // The force (6, 8) is the direction (3, 4) normalised to (0.6, 0.8) and scaled by 10.
            // One fixed step adds force × dt / mass to the velocity.
            Assert.Equal(new Vector2(6, 8) * Time.fixedDeltaTime / drone.mass, drone.velocity);
            Assert.Equal(new Vector3(0, 0, 1), ship.position);

            var glider = Add<ConstantForce2D>("Glider");
            Movement.MoveTowardsObject(glider.gameObject, target, 50);
            Movement.Stop(glider.gameObject);
            // After Stop, no relative force may be left on the ConstantForce2D, whatever
            // MoveTowardsObject had set.
            Assert.Equal(Vector2.zero, glider.relativeForce);
        }
    }
}
