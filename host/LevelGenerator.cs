// The host's part of the first level's generated content: the level generator and its elements as the level's scene holds
// them (Unity would read them from the scene file and the prefabs). The templates (prefabs) sit under an inactive root.
using System.Collections.Generic;
using System.Linq;
using PritaRel.Basics;
using Sollevik.Metaball;
using Sollevik.Utility;
using Sollevik.VoxelGen;
using Sollevik.VoxelGen.Modify;
using Sollevik.VoxelGen.Visualisation;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The terrain block: metaballs converted into voxels, in front of which the target floats.</summary>
        public static readonly Vector3 TerrainOrigin = new Vector3(16, -4, -8);

        /// <summary>
        /// Adds T to a child of the templates root that also carries the listed components, and
        /// returns T so callers can set its fields directly.
        /// </summary>
        static T Template<T>(GameObject templates, string name, params System.Type[] components) where T : Component =>
            Child(templates, name, components).AddComponent<T>();

        /// <summary>
        /// Builds one level's scene: difficulty modifiers, game balancer and database loader, the
        /// terrain, and the generator with its elements, all using the shared templates. The level
        /// name becomes the generator's Seed, so different level names give different seeds.
        /// </summary>
        static ProceduralLevelGenerator BuildLevelGenerator(string level)
        {
            // The difficulty's modifiers, each certain at the default difficulty: the drones come tougher and heal over time.
            var modifiers = new GameObject("ModifierEngine").AddComponent<ModifierEngine>();
            // Only objects classified SmallShip qualify, which is the drone template's classifier;
            // the increase lies between 20 and 40.
            var tougher = Child(modifiers.gameObject, "TougherDrones").AddComponent<DifficultyModifier_Health>();
            (tougher.Classifiers, tougher.HealthIncrease_Min, tougher.HealthIncrease_Max) = (new List<GameobjectData.ObjectClassifier> { GameobjectData.ObjectClassifier.SmallShip }, 20, 40);
            // The regeneration modifier keeps its own default settings; only its probability is
            // changed below.
            Child(modifiers.gameObject, "RegeneratingDrones").AddComponent<DifficultyModifier_HealthRegen>();
            // Must run after both modifiers are added: it sets BaseMapProbability to 1 on each
            // component under the engine that derives from DefaultObjectModifier.
            foreach (var modifier in modifiers.GetComponentsInChildren<DefaultObjectModifier>()) modifier.BaseMapProbability = 1;
            new GameObject("DynamicObjects").AddComponent<DynamicGameObjectsRoot>();
            // The manifest's only entry gives SmallPlattform objects a health of 40; the asteroid
            // template has that classifier and a ProceduralGameBalancerTarget.
            var manifest = ScriptableObject.CreateInstance<ProceduralGameBalancerManifest>();
            manifest.BalanceEntries = new List<ProceduralGameBalancerManifest.ProceduralGameBalancerEntry>
            {
                new ProceduralGameBalancerManifest.ProceduralGameBalancerEntry { Classifier = GameobjectData.ObjectClassifier.SmallPlattform, NewHealth = 40 }
            };
            SetField(new GameObject("GameBalancer").AddComponent<ProceduralGameBalancer>(), "BalancingManifest", manifest);
            new GameObject("ProceduralDatabase").AddComponent<ProceduralDatabaseLoader>();
            // levelPrefabs starts with a null Ball, and Unity's bool conversion is false for a
            // null or destroyed object, so the templates are built on the first level build and
            // reused by later ones.
            if (!levelPrefabs.Ball) levelPrefabs = BuildLevelPrefabs();
            var (ball, asteroid, drone, spawner) = levelPrefabs;

            // The terrain: a metaball field and a voxel block at one origin, the field converted into the block.
            var terrain = new GameObject("Terrain");
            // Metaballs and voxels are children of this object, so both share TerrainOrigin.
            terrain.transform.position = TerrainOrigin;
            var metaballs = Child(terrain, "Metaballs").AddComponent<MetaballGenerator>();
            // The same transform becomes the meta-objects element's MetaObjects_Root below, so
            // generated balls and the field share one root.
            metaballs.MetaObjectsRoot = Child(metaballs.gameObject, "MetaObjects").transform;
            var voxels = Child(terrain, "Voxels").AddComponent<VoxelGenerator>();
            var rock = new Material { name = "TerrainRock" };
            // This rock Material instance is also the ReferenceMaterial of the material engine's
            // entry further down, which ties the hull to the rock tag.
            Child(voxels.gameObject, "Hull", typeof(BoxCollider)).AddComponent<BasicNativeVisualHull>().GetComponent<MeshRenderer>().sharedMaterial = rock;
            var converter = terrain.AddComponent<MetaToVoxelica>();
            // One conversion entry pairs this field with this voxel block; the generator's
            // meta-converter element below uses the same converter.
            converter.Conversions.Add(new MetaToVoxelica.ConversionManifest { Voxelica = voxels, MetaGenerator = metaballs, Width = 4, Cell_Subdivision = 4, Depth = 4 });
            var killer = new GameObject("TerrainKiller").AddComponent<TerrainKiller>();
            killer.TerrainRoot = terrain.transform;
            // Terrain destruction goes through a voxel modifier whose shape module uses a sphere
            // shape.
            killer.VoxelDestroyer = new GameObject("VoxelDestroyer").AddComponent<VoxelModifier_V2>();
            killer.VoxelDestroyer.ShapeModule.VoxelShape = ScriptableObject.CreateInstance<VoxelShape_Sphere>();

            var generator = new GameObject("LevelGenerator").AddComponent<ProceduralLevelGenerator>();
            generator.Seed = level;
            // The report sits on the generator's own object because it finds the generator with
            // GetComponent and the elements among that object's children.
            generator.gameObject.AddComponent<HostLevelReport>().Voxels = voxels;

            var sun = new GameObject("Sun").AddComponent<Light>();
            var environment = Child(generator.gameObject, "Environment").AddComponent<ProceduralLevelElement_Environment>();
            // The sun's intensity range is 0.6 to 1.4; its colour gradient is a new default
            // Gradient.
            environment.LightEntries = new[] { new ProceduralLevelElement_Environment.LightEntry { AffectedLight = sun, ColorGradient = new Gradient(), IntensityMinMax = new Vector2(0.6f, 1.4f) } };
            // Fog colour runs from a dark blue at key 0 to a purple at key 1.
            environment.FogGradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.1f, 0.1f, 0.2f), 0), new GradientColorKey(new Color(0.3f, 0.1f, 0.3f), 1) } };
            environment.FogBackgroundMaterial = new Material { name = "FogBackground" };
            environment.EnvironmentProbe = new GameObject("ReflectionProbe").AddComponent<ReflectionProbe>();
            environment.ReflectionIntensityMinMax = new Vector2(0.5f, 1f);

            var materials = Child(generator.gameObject, "Materials").AddComponent<HODLMaterialEngine>();
            var rockTag = ScriptableObject.CreateInstance<MaterialTag>();
            rockTag.Tag = "Rock";
            var library = ScriptableObject.CreateInstance<MaterialLibrary>();
            // Each surface material gets a 1x1 texture of its own name as _MainTex.
            Material Surface(string name) { var m = new Material { name = name }; m.SetTexture("_MainTex", new Texture2D(1, 1) { name = name }); return m; }
            library.MaterialContainers = new List<MaterialContainer> { new MaterialContainer { Tags = new[] { rockTag }, Materials = new[] { Surface("Basalt"), Surface("Granite") } } };
            materials.Libraries = new[] { library };
            // All four tag slots name the one rock tag, and only one container carries that tag,
            // so the rock material maps to the Basalt and Granite surfaces.
            materials.MaterialEntries = new[] { new MaterialEntry { ReferenceMaterial = rock, MaterialTag_0 = rockTag, MaterialTag_1 = rockTag, MaterialTag_2 = rockTag, MaterialTag_3 = rockTag } };
            materials.WhiteDefaultTexture = new Texture2D(1, 1);

            var metaObjects = Child(generator.gameObject, "MetaObjects").AddComponent<HODLLevelElement_MetaObjects>();
            // Eight units in z ahead of the terrain origin, which puts it at (16, -4, 0).
            metaObjects.transform.position = TerrainOrigin + new Vector3(0, 0, 8);
            metaObjects.Generator = metaballs;
            metaObjects.MetaObjects_Root = metaballs.MetaObjectsRoot;
            // The metaball template is the only prefab, so every generated meta object is a
            // radius-4 ball.
            metaObjects.Prefabs = new List<MetaBall_GameObject> { ball };
            (metaObjects.RangeMin, metaObjects.RangeMax, metaObjects.VerticalMin, metaObjects.VerticalMax, metaObjects.DensityMin, metaObjects.DensityMax) = (1, 15, 2, 10, 14, 18);
            var conversion = Child(generator.gameObject, "VoxelTerrain").AddComponent<ProceduralLevelElement_MetaConverter>();
            // The voxel block is the engine this element drives, through the same converter that
            // the terrain holds.
            conversion.Engines.Add(voxels);
            conversion.MetaConverter = converter;

            var scatter = Child(generator.gameObject, "Asteroids").AddComponent<ProceduralLevelElement_Objects>();
            scatter.transform.position = new Vector3(20, 9, 0);
            // The scatter uses the asteroid template's GameObject, placed around (20, 9, 0).
            scatter.Prefabs = new List<GameObject> { asteroid.gameObject };
            (scatter.RangeMin, scatter.RangeMax, scatter.VerticalMin, scatter.VerticalMax, scatter.DensityMin, scatter.DensityMax) = (0, 40, 0, 6, 4, 8);

            var swarm = Child(generator.gameObject, "Swarms").AddComponent<ProceduralLevelElement_Swarm>();
            swarm.gameObject.layer = 2; // its zones too: the spawn points' clear-space test looks at the default layer only
            swarm.transform.position = new Vector3(40, 0, 0);
            // Swarm zones come from the one zone template, and the drone template is the swarm's
            // only object.
            swarm.SwarmSpawnerPrefabs = new List<SwarmSpawner> { spawner };
            swarm.SwarmObjects.Add(drone);
            (swarm.RangeMin, swarm.RangeMax, swarm.DensityMin, swarm.DensityMax) = (0, 30, 2, 4);

            // The level's music: its music engine starts the first song once the dimension generates.
            var music = new GameObject("Music").AddComponent<SimpleAudioManager.Manager>();
            Child(music.gameObject, "Source").AddComponent<AudioSource>();
            music.Songs = new[] { new AudioClip("Dimension", 300), new AudioClip("Dimension (calm)", 300), new AudioClip("Rift Guardian", 300) };
            // The music engine sits under the generator, next to the other elements.
            Child(generator.gameObject, "Music").AddComponent<HODLMusicEngine>();
            return generator;
        }

        /// <summary>
        /// The shared templates, built once by BuildLevelPrefabs and reused by later level builds;
        /// the field order matches that method's return tuple.
        /// </summary>
        static (MetaBall_GameObject Ball, GameobjectData Asteroid, GameobjectData Drone, SwarmSpawner Zone) levelPrefabs;

        // The level's prefabs: a metaball, an asteroid that the balancer sets up, a drone, and a swarm zone with two spawn points.
        static (MetaBall_GameObject, GameobjectData, GameobjectData, SwarmSpawner) BuildLevelPrefabs()
        {
            var templates = EngineLoop.CreatePrefabRoot("LevelPrefabs");
            var ball = Template<MetaBall_GameObject>(templates, "Metaball");
            ball.Radius = 4f;
            // Its SmallPlattform classifier matches the balancer manifest's entry, which sets its
            // health to 40.
            var asteroid = Template<GameobjectData>(templates, "Asteroid", typeof(SphereCollider), typeof(ProceduralGameBalancerTarget));
            asteroid.Classifier = GameobjectData.ObjectClassifier.SmallPlattform;
            // A drone: its AI pursues the player's ship, turns to it and fires its own cannon at it.
            var drone = Template<GameobjectData>(templates, "Drone", typeof(SphereCollider), typeof(Rigidbody));
            (drone.MaxHealth, drone.Health, drone.gameObject.layer, drone.Classifier) = (30, 30, 9, GameobjectData.ObjectClassifier.SmallShip);
            drone.gameObject.AddComponent<ProceduralGameBalancerTarget>(); // the difficulty's modifiers reach it
            drone.gameObject.AddComponent<HODLDestructionScore>().ScoreToAdd = 5000; // its kill scores in the run
            // BuildAIShip needs the Rigidbody added with the template just above; it returns the
            // cannon, whose cooldown and shot damage are set next.
            var cannon = BuildAIShip(drone, templates, "DroneShot");
            (cannon.cooldown, cannon.Launcher.Bullet.Damage) = (2f, 5f);
            // Its loot: a collectible item and a heal power-up, picked up by flying into them; their pickup effect flies to the player.
            var effect = Template<PickupEffect>(templates, "PickupEffect");
            (effect.Speed, effect.LifeTime, effect.FollowTarget) = (0.5f, 60, true);
            Child(effect.gameObject, "Sparks", typeof(ParticleSystem)).AddComponent<ParticleDetacher>();
            var scrap = ScriptableObject.CreateInstance<BasicItem>();
            (scrap.name, scrap.itemName, scrap.itemIcon) = ("Scrap Plating", "Scrap Plating", new Sprite());
            // Both drops are children of the drone template, and each sphere collider is made a
            // trigger in the loop below.
            var item = Child(drone.gameObject, "ScrapDrop", typeof(SphereCollider)).AddComponent<ItemSlot>();
            item.InitialItem = scrap;
            item.gameObject.AddComponent<ItemCollectible>().PickupEffect = effect.gameObject;
            var heal = Child(drone.gameObject, "HealDrop", typeof(SphereCollider)).AddComponent<FullHeal>();
            heal.PickupEffect = effect.gameObject;
            // MinItems and MaxItems are both 2, with two entries at probability 100 each.
            var drop = drone.gameObject.AddComponent<ItemDrop>();
            (drop.MinItems, drop.MaxItems) = (2, 2);
            foreach (var loot in new Component[] { item, heal })
            {
                loot.GetComponent<SphereCollider>().isTrigger = true;
                // Each drop needs its collider set as a trigger and its own table entry; the loop
                // covers both.
                drop.DropTable.Add(new ItemDrop.ItemDropEntry { Object = loot.gameObject, Probability = 100 });
            }
            var zone = Template<SwarmSpawner>(templates, "SwarmZone", typeof(BoxCollider));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            // The zone's trigger box is 6 by 12 by 6, and PlayerOnly limits triggering to the
            // player.
            zone.GetComponent<BoxCollider>().size = new Vector3(6, 12, 6);
            zone.PlayerOnly = true;
            var module = Child(zone.gameObject, "Drones").AddComponent<SpawnModule>();
            // Two spawn points, at local (4, -3, 0) and (4, 3, 0).
            foreach (float y in new[] { -3f, 3f })
            {
                var point = Child(module.gameObject, "SpawnPoint").AddComponent<SpawnPoint>();
                point.transform.localPosition = new Vector3(4, y, 0);
                // Mask 1 holds only bit 0, the default layer, so objects on the swarm's layer 2
                // are not part of the clear-space test.
                point.ClearSpaceCheckMask = 1;
            }
            return (ball, asteroid, drone, zone);
        }

        // An enemy ship's AI: it pursues the player's ship, turns to it and fires its own cannon (returned) at it.
        static BulletLauncherController BuildAIShip(GameobjectData ship, GameObject templates, string shotName)
        {
            // The ship must already have a Rigidbody; gravity is turned off.
            ship.GetComponent<Rigidbody>().useGravity = false;
            var ai = ship.gameObject.AddComponent<EnemyAI>();
            (ai.UsePhysics3D, ai.UseWallAvoidance, ai.DetectionRange, ai.FireRange, ai.Speed, ai.TargetFilter) = (true, false, 30, 15, 5, 1 << 8);
            // ToClose is 6, below the fire range of 15 and the detection range of 30 set above.
            ship.gameObject.AddComponent<AI_Pursue>().ToClose = 6;
            ship.gameObject.AddComponent<AI_RotateToTarget>();
            ship.gameObject.AddComponent<AI_Attack>().RequiredPriority = AI_Priority.Attacking;
            // Must follow all the AI additions: every AI_Base except AI_Attack gets Permanent
            // priority, while the attack requires Attacking.
            foreach (var brain in ship.GetComponents<AI_Base>()) if (!(brain is AI_Attack)) brain.RequiredPriority = AI_Priority.Permanent;
            ship.gameObject.AddComponent<ShipController>(); // after the AI: its physics step keeps the rotation the AI gave
            var gun = Child(ship.gameObject, "MainCore").AddComponent<ItemSlot>();
            // The slot identifier MainCore matches the name of the UI ship's main slot group.
            gun.Identifier = "MainCore";
            return BuildCannon(gun.gameObject, templates, shotName);
        }

        /// <summary>How many voxels of the block are at least half full.</summary>
        public static int FilledVoxels(VoxelGenerator voxels)
        {
            // cells is 2^MaxDepth per side; with MaxDepth 4 that is 16 cells, so 4096 samples,
            // each BlockSize/16 wide.
            int cells = 1 << voxels.MaxDepth, filled = 0;
            float size = voxels.BlockSize / cells;
            // Index i splits into x = i % cells, y = i / cells % cells and z = i / cells²; with 16
            // cells, i = 273 samples (1.5, 1.5, 1.5) × size, the centre of cell (1, 1, 1).
            for (int i = 0; i < cells * cells * cells; i++)
                if (voxels._GetVoxel(new Vector3(i % cells + 0.5f, i / cells % cells + 0.5f, i / (cells * cells) + 0.5f) * size, 0) >= 128) filled++;
            return filled;
        }
    }

    /// <summary>Prints the level generator's messages as they change, and what it made once it is done.</summary>
    public class HostLevelReport : MonoBehaviour
    {
        /// <summary>
        /// Set by BuildLevelGenerator to the terrain's voxel block, for FilledVoxels.
        /// </summary>
        public VoxelGenerator Voxels;
        /// <summary>
        /// The last message printed, so each message prints once while it stays unchanged.
        /// </summary>
        string message;
        /// <summary>
        /// Guards the final report so it prints only once.
        /// </summary>
        bool reported;

        void Update()
        {
            var generator = GetComponent<ProceduralLevelGenerator>();
            // Null messages are skipped; the assignment inside the log call records the new
            // message.
            if (generator.GenerationMessage != null && generator.GenerationMessage != message)
                Debug.Log("[host] " + (message = generator.GenerationMessage));
            if (!generator.GenerationFinished || reported) return;
            reported = true;
            // Each count comes from the first element of its type among the generator's children.
            Debug.Log($"[host] level generated: {GetComponentInChildren<ProceduralLevelElement_Objects>().CreatedObjects.Count} asteroids, "
                + $"{GetComponentInChildren<ProceduralLevelElement_Swarm>().CreatedObjects.Count} swarm zones, "
                + $"{GetComponentInChildren<HODLLevelElement_MetaObjects>().CreatedObjects.Count} metaballs, {Scenes.FilledVoxels(Voxels)} filled voxels of terrain");
        }
    }
}
