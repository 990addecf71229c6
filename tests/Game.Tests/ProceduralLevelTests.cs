/*
 * Builds small generated-level scenes around a level generator, hangs placement and terrain
 * elements under it, runs one generation and checks what each element created. LoadGenerator sets
 * the generator field that Generate starts and waits on, so it has to run first. Template keeps
 * prefab assets under one shared prefab root, and Element gives an element a range and a single
 * density. The last test instead loads the real first level and checks that its seed yields the
 * same terrain, asteroids and swarms, and that firing carves the terrain.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using PritaRel.Basics;
using Sollevik.CrystalGenerator;
using Sollevik.Metaball;
using Sollevik.Utility;
using Sollevik.VoxelGen;
using Sollevik.VoxelGen.Modify;
using Sollevik.VoxelGen.Visualisation;
using Sollevik.VoxelGen.World;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProceduralLevelTests : EngineTest
    {
        ProceduralLevelGenerator generator;

        // A level generator (with the modifier engine and the balancer its run needs) and the scene's own parts.
        T LoadGenerator<T>(System.Func<ProceduralLevelGenerator, T> build)
        {
            // The callback fills this local. The elements only come back if LoadScene has run the
            // callback by the time it returns.
            T built = default;
            LoadScene("Generated", () =>
            {
                Add<ModifierEngine>("ModifierEngine");
                Add<ProceduralGameBalancer>("Balancer");
                generator = Add<ProceduralLevelGenerator>("LevelGenerator");
                // The seed is fixed, so the counts and positions asserted below come from the same
                // generation in each run.
                generator.Seed = "Test";
                built = build(generator);
            });
            return built;
        }

        void Generate()
        {
            generator.GenerateLevel();
            // Generation spans frames, and the Wait element alone holds it for half a second. The
            // loop is stepped until GenerationFinished, giving up after 30 seconds of game time.
            RunUntil(() => generator.GenerationFinished, 30f);
        }

        GameObject prefabs;

        // A prefab asset: it belongs to no scene and does not run.
        GameObject Template(string name, params System.Type[] components)
        {
            // Created on the first call and reused afterwards, so every template in a test sits
            // under the same root.
            if (!prefabs) prefabs = EngineLoop.CreatePrefabRoot("Prefabs");
            return Add<Transform>(name, prefabs.transform, components).gameObject;
        }

        static T Element<T>(ProceduralLevelGenerator parent, float rangeMin, float rangeMax, float density) where T : HODLLevelElement
        {
            // Density min and max get the same value, so the density has no spread to draw from.
            var element = Add<T>(typeof(T).Name, parent.transform);
            (element.RangeMin, element.RangeMax, element.DensityMin, element.DensityMax) = (rangeMin, rangeMax, density, density);
            return element;
        }

        [Fact]
        public void Placement_elements_set_objects_on_surfaces_in_steps_by_other_elements_positions_and_only_at_their_difficulty()
        {
            // Counted by the rock template's OnCreated listener. Three are expected, matching the
            // surface element's density of 3.
            int created = 0;
            var (surface, linear, hard, crystals, onLinear, swarm) = LoadGenerator(g =>
            {
                var floor = Add<BoxCollider>("Floor");
                (floor.size, floor.transform.position) = (new Vector3(100, 2, 10), new Vector3(0, -1, 0));
                Add<ProceduralLevelElement_Wait>("Wait", g.transform).Seconds = 0.5f;
                var rock = Template("Rock", typeof(ProceduralLevelObject_Event));
                rock.GetComponent<ProceduralLevelObject_Event>().OnCreated.AddListener(() => created++);
                var onSurface = Element<ProceduralLevelElement_SurfaceObjects>(g, 0, 10, 3);
                (onSurface.Prefabs, onSurface.RaycastMask, onSurface.SurfaceOffsetMin, onSurface.SurfaceOffsetMax) = (new List<GameObject> { rock }, 1, 0.5f, 0.5f);
                onSurface.RaycastDirectionMin = onSurface.RaycastDirectionMax = Vector3.down;
                onSurface.transform.position = new Vector3(0, 5, 0);
                // Range 0 to 6 with a fixed step of 2: the posts are expected at x 0, 2, 4 and 6.
                var steps = Element<ProceduralLevelElement_Objects_Linear>(g, 0, 6, 10);
                (steps.Prefabs, steps.Increment_Min, steps.Increment_Max) = (new List<GameObject> { Template("Post") }, 2, 2);
                var difficulty = Add<ProceduralLevelElement_Difficulty>("Hard", g.transform);
                difficulty.RequiredDifficulty = 5;
                var skipped = Element<ProceduralLevelElement_Objects_Linear>(g, 0, 6, 10);
                // Moved under the difficulty element that requires 5. This run is expected not to
                // reach 5, so this copy of the post element creates nothing.
                skipped.transform.SetParent(difficulty.transform);
                (skipped.Prefabs, skipped.Increment_Min, skipped.Increment_Max) = (steps.Prefabs, 2, 2);
                // Range 2 to 4 at density 1 is expected to yield exactly one crystal, grown
                // between 2 and 3.
                var crystal = Element<HODLLevelElement_CrystalGenerator>(g, 2, 4, 1);
                (crystal.Prefabs, crystal.CrystalGrowthMinMax) = (new List<CrystalGenerator> { Template("Crystal", typeof(CrystalGenerator)).GetComponent<CrystalGenerator>() }, new Vector2Int(2, 3));
                var balls = Element<HODLLevelElement_MetaObjects>(g, 0, 0, 6);
                balls.Generator = Add<MetaballGenerator>("Metaballs");
                balls.MetaObjects_Root = balls.Generator.transform;
                balls.Prefabs = new List<MetaBall_GameObject> { Template("Ball", typeof(MetaBall_GameObject)).GetComponent<MetaBall_GameObject>() };
                balls.PositioningAlgorithm = Add<HODLLevelElementPositioning_Existing>("OnPosts");
                ((HODLLevelElementPositioning_Existing)balls.PositioningAlgorithm).dependentElement = steps;
                var zone = Add<SwarmSpawner>("Zone"); // the swarm's spawner placed in the scene: the swarm deactivates it
                Add<SpawnModule>("Drones", zone.transform);
                var swarms = Element<ProceduralLevelElement_Swarm>(g, 0, 0, 1);
                swarms.SwarmSpawnerPrefabs = new List<SwarmSpawner> { zone };
                swarms.SwarmObjects.Add(Template("Drone", typeof(GameobjectData)).GetComponent<GameobjectData>());
                return (onSurface, steps, skipped, crystal, balls, swarms);
            });

            Generate();

            Assert.Equal(3, created);
            Assert.All(surface.CreatedObjects, o => Assert.Equal(0.5f, o.transform.position.y, 4));
            Assert.Equal(new[] { 0f, 2f, 4f, 6f }, linear.CreatedObjects.Select(o => o.transform.position.x));
            Assert.Empty(hard.CreatedObjects);
            Assert.Equal(2 * 8, Assert.Single(crystals.CreatedObjects).GetComponent<MeshFilter>().sharedMesh.vertexCount); // two shards
            // Compared in order, so each metaball must match the post at the same index, not just
            // the same set.
            Assert.Equal(linear.CreatedObjects.Select(o => o.transform.position), onLinear.CreatedObjects.Select(o => o.transform.position));
            // The chunk root is read only after one more frame, and it should hold one child per
            // metaball: four.
            EngineLoop.Step(Frame);
            Assert.Equal(4, onLinear.Generator.GetComponentInChildren<MetaGenerator_ChunkRoot>().transform.childCount);
            // The single created zone should carry the one Drone from SwarmObjects in its spawn
            // module's list.
            Assert.Single(Assert.Single(swarm.CreatedObjects).GetComponentInChildren<SpawnModule>().ObjectsToSpawn);
        }

        [Fact]
        public void Terrain_elements_fill_voxels_from_world_seeds_metaballs_and_wall_brushes_and_the_terrain_killer_carves_them()
        {
            // Three voxel targets: a ground generator with its own world generator, a two-part
            // multiblock, and a block that the metaball terrain converts into.
            var (world, block, walls, field) = LoadGenerator(g =>
            {
                var ground = Add<VoxelGenerator>("Ground");
                ground.worldgenerator = ground.gameObject.AddComponent<WorldGenerator>();
                var multi = Add<VoxelGeneratorMultiblock>("Multiblock");
                // The two parts sit 16 apart along x, each with its own hull, so the hull check
                // below covers both parts.
                foreach (var x in new[] { 0f, 16f })
                {
                    var part = Add<VoxelGenerator>("Part", multi.transform, typeof(WorldGenerator));
                    part.transform.localPosition = new Vector3(x, 0, 0);
                    Add<BasicNativeVisualHull>("Hull", part.transform);
                }
                var voxelWorld = Add<ProceduralLevelElement_VoxelWorld>("World", g.transform);
                voxelWorld.Engines.Add(ground);
                voxelWorld.MultiBlocks.Add(multi);

                var terrain = Add<MetaToVoxelica>("Terrain");
                var metaballs = Add<MetaballGenerator>("Metaballs", terrain.transform);
                metaballs.MetaObjectsRoot = metaballs.transform;
                var voxels = Add<VoxelGenerator>("Voxels", terrain.transform);
                // Ties the metaball generator to the voxel block through one conversion, which the
                // conversion element below runs during generation.
                terrain.Conversions.Add(new MetaToVoxelica.ConversionManifest { Voxelica = voxels, MetaGenerator = metaballs, Width = 4, Cell_Subdivision = 4, Depth = 4 });
                // Range 16 at density 4, starting at (0, 4, 8). Five metaballs are expected from
                // it.
                var wall = Element<HODLLevelElement_MetaWall>(g, 16, 16, 4);
                wall.transform.position = new Vector3(0, 4, 8);
                (wall.Generator, wall.MetaObjects_Root) = (metaballs, metaballs.transform);
                wall.Prefabs = new List<MetaBall_GameObject> { Template("Ball", typeof(MetaBall_GameObject)).GetComponent<MetaBall_GameObject>() };
                // Set on the template itself, so every ball cloned from it has radius 3.
                wall.Prefabs[0].Radius = 3;
                var conversion = Add<ProceduralLevelElement_MetaConverter>("Conversion", g.transform);
                conversion.Engines.Add(voxels);
                conversion.MetaConverter = terrain;
                var brush = Template("Brush", typeof(VoxelModifier_V2)).GetComponent<VoxelModifier_V2>();
                (brush.Value, brush.ShapeModule.VoxelShape) = (255, ScriptableObject.CreateInstance<VoxelShape_Sphere>());
                brush.TargetingModule.AlwaysModify.Add(voxels);
                // The brushes sit 8 above the metaball wall. The first brush's position should
                // read the full 255.
                var brushes = Element<HODLLevelElement_VoxelWall>(g, 16, 16, 4);
                brushes.transform.position = new Vector3(0, 12, 8);
                brushes.Prefabs = new List<VoxelModifier_V2> { brush };
                return (ground, voxels, brushes, metaballs);
            });

            Generate();
            EngineLoop.Step(Frame);

            int Filled(VoxelGenerator v) => Scenes.FilledVoxels(v);
            // The ground should be neither nearly empty nor nearly full: at least 256 voxels
            // filled and at least 256 empty out of 4096.
            Assert.InRange(Filled(world), 256, 4096 - 256);
            Assert.All(Object.FindObjectsOfType<VoxelGeneratorMultiblock>()[0].GetComponentsInChildren<BasicNativeVisualHull>(), h => Assert.True(h.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0));
            Assert.Equal(5, field.transform.childCount - 1); // the wall's metaballs beside the chunk root
            // The first child is one of the wall's metaballs. At its centre the block should read
            // between 200 and 255.
            Assert.InRange(block._GetVoxel(field.transform.GetChild(0).localPosition, 0), 200, 255); // near a metaball's centre
            Assert.Equal(255, block._GetVoxel(walls.CreatedObjects[0].transform.position, 0));
            // This point should stay 0, so neither the wall nor the brushes fill the whole block.
            Assert.Equal(0, block._GetVoxel(new Vector3(8, 15.5f, 0.5f), 0));

            var killer = Add<TerrainKiller>("TerrainKiller");
            // The converted block's parent is the MetaToVoxelica object, which holds both the
            // metaball generator and the voxel block.
            killer.TerrainRoot = block.transform.parent;
            killer.MetaballDestroyer = Template("Destroyer", typeof(MetaBall_GameObject)).GetComponent<MetaBall_GameObject>();
            killer.VoxelDestroyer = Add<VoxelModifier_V2>("VoxelDestroyer");
            killer.VoxelDestroyer.ShapeModule.VoxelShape = ScriptableObject.CreateInstance<VoxelShape_Sphere>();
            var blast = Add<TerrainKillerEffect>("Blast");
            (blast.transform.position, blast.Radius, blast.Power) = (walls.CreatedObjects[0].transform.position, 1.5f, 1f);
            // The killer and effect were added after generation, so they get one frame before
            // ApplyDestruction is called.
            EngineLoop.Step(Frame);
            blast.ApplyDestruction();
            Assert.Equal(0, block._GetVoxel(blast.transform.position, 0));
            // The blast is expected to leave one destroyer metaball next to the wall's five.
            Assert.Equal(6, field.GetComponentsInChildren<MetaBall_GameObject>().Length);
        }

        [Fact]
        public void The_first_level_generates_the_same_terrain_asteroids_and_swarms_from_its_seed_in_every_run_and_the_bullets_carve_the_terrain()
        {
            StartInFirstLevel();
            // Found rather than built, so the field is set here before waiting on it.
            generator = Object.FindObjectOfType<ProceduralLevelGenerator>();
            RunUntil(() => generator.GenerationFinished, 30f);
            EngineLoop.Step(Frame);
            var voxels = Object.FindObjectOfType<VoxelGenerator>();
            int filled = Scenes.FilledVoxels(voxels);

            // What the seed "Level_01" gives, in this run as in every other.
            var asteroids = generator.GetComponentInChildren<ProceduralLevelElement_Objects>().CreatedObjects;
            // Exact counts, not ranges, compared as one tuple so that a failure shows both.
            Assert.Equal((5, 528), (asteroids.Count, filled));
            Assert.All(asteroids, a => Assert.Equal((40f, 40f), (a.GetComponent<GameobjectData>().MaxHealth, a.GetComponent<GameobjectData>().Health)));
            var hull = Object.FindObjectOfType<BasicNativeVisualHull>();
            Assert.Equal("TerrainRock", hull.GetComponent<MeshRenderer>().sharedMaterial.name);
            Assert.Contains(hull.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_DiffuseMap0").name, new[] { "Basalt", "Granite" });
            Assert.InRange(Object.FindObjectOfType<Light>().intensity, 0.6f, 1.4f);
            // A fresh display lists the modifiers chosen for this seed. The text must match
            // character for character, newlines included.
            Assert.Equal("Modifiers: \n\nIncreased health of SmallShip by 20.00% to 40.00%\nEnemy health regeneration is increased by 0.03 to 0.09 units per second.",
                Add<ActiveModifierDisplay>("Modifiers", null, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text);

            var target = GameObject.Find("Target");
            // Bullets have been fired by then. After input is removed and one more second runs,
            // the filled count must fall below the count taken after generation.
            RunUntil(() => !target.activeSelf);
            Object.DestroyImmediate(Object.FindObjectOfType<HostPlayerInput>()); // the test plays on: it fires on and does not leave
            EngineLoop.Run(1f);
            Assert.True(Scenes.FilledVoxels(voxels) < filled);

            // The player flies into a swarm zone: drones appear at its spawn points.
            var zone = generator.GetComponentInChildren<ProceduralLevelElement_Swarm>().CreatedObjects[0].GetComponent<SwarmSpawner>();
            GameObject.Find("Player").transform.position = zone.transform.position;
            // Waits until spawning has stopped and at least one GameobjectData sits under the
            // zone.
            RunUntil(() => !zone.IsSpawning && zone.GetComponentsInChildren<GameobjectData>().Length > 0);
            Assert.Contains(Log, l => l.text == "Start Spawning");
            // Each drone is a clone of the Drone prefab and lies on the z 0 plane.
            Assert.All(zone.GetComponentsInChildren<GameobjectData>(), d => Assert.Equal(("Drone(Clone)", 0f), (d.name, d.transform.position.z)));
        }
    }
}
