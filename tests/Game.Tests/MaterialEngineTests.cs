/*
 * Checks two material engines, each running as a child element of the procedural level generator
 * and filling the reference materials' texture and colour slots from tagged material sets.
 * LoadLevel creates fresh tags and the generator scene, then hands the engine to a setup callback.
 * Generate runs one generation for a seed and flattens every checked texture name and layer colour
 * into one string, so two runs compare with a single equality. The tests cover seed determinism,
 * fallback textures, tag filtering and a hotkey rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using Adobe.Substance;
using PritaRel.Basics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MaterialEngineTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test starts from fresh
        /// textures and reference materials.
        /// </summary>
        readonly Texture2D textureA = new Texture2D(1, 1) { name = "A" }, textureB = new Texture2D(1, 1) { name = "B" };
        readonly Material reference = new Material { name = "Terrain" }, enhanced = new Material { name = "TerrainEnhanced" };
        MaterialTag rock, ground;
        ProceduralLevelGenerator generator;

        /// <summary>
        /// The Tag string is the key the engines' MaterialDictionary uses, here "Rock" and
        /// "Ground".
        /// </summary>
        static MaterialTag Tag(string name)
        {
            var tag = ScriptableObject.CreateInstance<MaterialTag>();
            tag.Tag = name;
            return tag;
        }

        /// <summary>
        /// With no texture given, _MainTex stays unset and only the metallic value is written.
        /// </summary>
        static Material Surface(Texture2D mainTex, float metallic)
        {
            var material = new Material();
            if (mainTex) material.SetTexture("_MainTex", mainTex);
            material.SetFloat("_Metallic", metallic);
            return material;
        }

        /// <summary>
        /// A black-to-red gradient, so no colour sampled from it can be white.
        /// </summary>
        static Gradient Gradient() => new Gradient { colorKeys = new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.red, 1) } };

        // The level generator with the material engine as its child element; its textures are the engine's defaults.
        T LoadLevel<T>(System.Action<T> setUp) where T : MonoBehaviour
        {
            T engine = null;
            rock = Tag("Rock");
            ground = Tag("Ground");
            LoadScene("Level", () =>
            {
                Add<ModifierEngine>("ModifierEngine");
                generator = Add<ProceduralLevelGenerator>("LevelGenerator");
                engine = Add<T>("Materials", generator.transform);
                setUp(engine);
            });
            return engine;
        }

        /// <summary>
        /// Eight layer tags, all Rock, on a Ground base, plus colour and emission gradients for
        /// layers 8 to 11.
        /// </summary>
        MaterialEntry_Enhanced EnhancedEntry() => new MaterialEntry_Enhanced
        {
            ReferenceMaterial = enhanced, MaterialTag_0 = rock, MaterialTag_1 = rock, MaterialTag_2 = rock, MaterialTag_3 = rock, MaterialTag_4 = rock,
            MaterialTag_5 = rock, MaterialTag_6 = rock, MaterialTag_7 = rock, BaseMaterialTag = ground,
            ColorEntry_8 = Gradient(), ColorEntry_9 = Gradient(), ColorEntry_10 = Gradient(), ColorEntry_11 = Gradient(),
            EmissionEntry_8 = Gradient(), EmissionEntry_9 = Gradient(), EmissionEntry_10 = Gradient(), EmissionEntry_11 = Gradient()
        };

        // What a generation left on the reference materials.
        string Generate(string seed)
        {
            generator.Seed = seed;
            generator.GenerationFinished = false;
            generator.GenerateLevel();
            RunUntil(() => generator.GenerationFinished);
            var names = new[] { "_MainTex", "_BaseDiffuseMap", "_BaseMetallicGlossMap" }.Concat(Enumerable.Range(0, 8).Select(i => "_DiffuseMap" + i));
            return string.Join(",", names.Select(n => reference.GetTexture(n)?.name).Concat(names.Select(n => enhanced.GetTexture(n)?.name))
                .Concat(Enumerable.Range(9, 4).SelectMany(i => new[] { enhanced.GetColor("_Color_Layer_" + i), enhanced.GetColor("_Emission_Layer_" + i) }).Select(c => c.ToString())));
        }

        [Fact]
        public void The_material_engine_gives_the_same_textures_and_colours_for_the_same_seed()
        {
            var engine = LoadLevel<HODLMaterialEngine>(e =>
            {
                e.WhiteDefaultTexture = new Texture2D(1, 1) { name = "White" };
                e.BlackDefaultTexture = new Texture2D(1, 1) { name = "Black" };
                var library = ScriptableObject.CreateInstance<MaterialLibrary>();
                library.MaterialContainers = new List<MaterialContainer>
                {
                    new MaterialContainer { Tags = new[] { rock }, Materials = new[] { Surface(textureA, 0), Surface(textureB, 0) } },
                    new MaterialContainer { Tags = new[] { ground }, Materials = new[] { Surface(null, 1) } }
                };
                e.Libraries = new[] { library };
                // The Ground base draws from the textureless metallic material, which leaves both
                // base maps on the white default.
                e.MaterialEntries = new[] { new MaterialEntry { ReferenceMaterial = reference, MaterialTag_0 = rock, MaterialTag_1 = rock, MaterialTag_2 = rock, MaterialTag_3 = rock, BaseMaterialTag = ground } };
                e.EnhanceMaterialEntries = new[] { EnhancedEntry() };
            });

            string first = Generate("Nebula");

            // The Rock container's materials keep their declared order, A then B.
            Assert.Equal(new[] { "A", "B" }, engine.MaterialDictionary["Rock"].Select(m => m.GetTexture("_MainTex").name));
            Assert.Contains(reference.GetTexture("_DiffuseMap0").name, new[] { "A", "B" });
            Assert.Equal(("White", "White"), (reference.GetTexture("_BaseDiffuseMap").name, reference.GetTexture("_BaseMetallicGlossMap").name));
            Assert.NotEqual(Color.white, enhanced.GetColor("_Emission_Layer_12"));
            Assert.NotEqual(first, Generate("Quasar"));
            Assert.Equal(first, Generate("Nebula"));
        }

        [Fact]
        public void The_database_engine_keeps_whitelisted_entries_falls_back_from_unrendered_substances_and_rebuilds_on_its_hotkey()
        {
            // A database entry pairing a target material with extra tags; an empty tag list gives
            // an untagged entry.
            MaterialDatabaseEntry.MaterialEntry Entry(Material target, params string[] tags) =>
                new MaterialDatabaseEntry.MaterialEntry { TargetMaterial = target, AdditionalTags = tags.ToList() };
            var mossy = Entry(Surface(textureA, 0), "mossy");
            var dry = Entry(Surface(textureB, 0), "dry");
            dry.SubstanceMaterial = ScriptableObject.CreateInstance<SubstanceMaterialEntry>();
            var engine = LoadLevel<HODLMaterialEngine_V2>(e =>
            {
                var database = ScriptableObject.CreateInstance<MaterialDatabaseEntry>();
                // Only mossy and dry pass Rock's lists: the mossy-and-burnt entry is blacklisted,
                // and the untagged one matches no whitelist tag.
                database.MaterialEntries = new List<MaterialDatabaseEntry.MaterialEntry> { mossy, dry, Entry(Surface(textureA, 0), "mossy", "burnt"), Entry(Surface(textureA, 0)) };
                e.DatabaseDefinitions = new[]
                {
                    new HODLMaterialEngine_V2.MaterialDatabaseEntryDefinition { Identifiers = new[] { rock }, Entry = database, WhiteList = new List<string> { "mossy", "dry" }, BlackList = new List<string> { "burnt" } },
                    new HODLMaterialEngine_V2.MaterialDatabaseEntryDefinition { Identifiers = new[] { ground }, Entry = database, WhiteList = new List<string> { "dry" }, BlackList = new List<string>() }
                };
                e.StandardMaterialEntries = new[] { new StandardMaterialEntry { ReferenceMaterial = reference, MaterialTag_0 = rock } };
                e.EnhanceMaterialEntries = new[] { EnhancedEntry() };
            });

            string first = Generate("Nebula");

            Assert.Equal(new[] { mossy, dry }, engine.MaterialDictionary["Rock"]);
            Assert.Equal("B", enhanced.GetTexture("_BaseDiffuseMap").name); // the dry substance renders nothing: its target material's texture
            Assert.Contains(reference.GetTexture("_MainTex").name, new[] { "A", "B" });
            Assert.Equal(Color.black, enhanced.GetColor("_Emission_Layer_9")); // emission is off
            Assert.Equal(first, Generate("Nebula"));

            // Gives dry a fresh unrendered result and clears _MainTex, so the rebuild is visible
            // when dry's result is replaced and _MainTex is set again.
            var unrendered = dry.SubstanceResult = new SubstanceGenerationResult();
            reference.SetTexture("_MainTex", null);
            // Holding Space, G and P together through one frame is the rebuild hotkey.
            Input.SetKey(KeyCode.Space, true);
            Input.SetKey(KeyCode.G, true);
            Input.SetKey(KeyCode.P, true);
            EngineLoop.Step(Frame);
            Assert.NotSame(unrendered, dry.SubstanceResult);
            Assert.Contains(reference.GetTexture("_MainTex").name, new[] { "A", "B" });
        }
    }
}
