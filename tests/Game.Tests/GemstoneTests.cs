/*
 * Tests for the gem code, run in the engine loop that EngineTest resets for each test. Most tests
 * load a round fire gem through LoadGem or build bare InclusionGenerator objects on cube meshes
 * from Box. They set grading fields, call GenerateGemstone, AddInclusion or
 * AddAdditionalInclusion, and then check the resulting meshes, materials, scales, card sprites,
 * modifiers and tooltips. Other tests cover converting a wallet NFT through the registered
 * templates, the starter gem after the host's full start into the first level, and the palette's
 * grid of gems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Sollevik.AdvancedGemShader.Inclusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GemstoneTests : EngineTest
    {
        /// <summary>
        /// Keeps the dictionary the gem passes to abilities, so a test can compare it with the
        /// expected modifiers.
        /// </summary>
        class Ability : MonoBehaviour, IProceduralAbility
        {
            /// <summary>
            /// Stays null until ModifyAbility runs, then refers to the passed dictionary itself.
            /// </summary>
            public Dictionary<string, float> Modifiers;
            public void ModifyAbility(Dictionary<string, float> modifiers) => Modifiers = modifiers;
        }

        /// <summary>
        /// The model is built inside the scene's build callback, so the captured reference is read
        /// only after LoadScene has loaded the scene and run its first frame.
        /// </summary>
        static HODLGemstoneObject LoadGem()
        {
            HODLGemstoneObject gem = null;
            LoadScene("Gems", () => gem = Gemstones.BuildModel(HODLGemstoneShape.Round, HODLElement.Fire, null));
            return gem;
        }

        /// <summary>
        /// GenerateCube gets a null mesh by ref and the mesh it leaves there is returned: a cube of
        /// edge size, centred on the origin.
        /// </summary>
        static Mesh Box(float size)
        {
            Mesh mesh = null;
            MeshGenerators.GenerateCube(ref mesh, size, size, size, Vector3.zero);
            return mesh;
        }

        [Fact]
        public void Each_inclusion_algorithm_injects_only_inclusions_that_stay_inside_the_gem()
        {
            InclusionGenerator generator = null;
            LoadScene("Inclusions", () =>
            {
                generator = Add<InclusionGenerator>("Gem");
                generator._OriginalMesh = generator.GetComponent<MeshFilter>().sharedMesh = Box(1);
                var random = generator.gameObject.AddComponent<Inclusion_Random>();
                random.InclusionShapes = new[] { Box(0.1f) };
                random.Range = 0.6f; // reaches out of the gem
                var worm = generator.gameObject.AddComponent<Inclusion_Worm>();
                worm.InclusionShapes = random.InclusionShapes;
                worm.InitialRange = 0.2f;
                var omni = generator.gameObject.AddComponent<Inclusion_OmniGemstone>();
                // CurrentScale starts equal to StartScale, so the first shell has scale 0.5 and
                // each later one grows by 0.2.
                omni.StartScale = omni.CurrentScale = 0.5f;
                omni.ScaleAdditor = 0.2f;
                generator.InclusionAlgorithm = random;
                generator.AsSubMesh = true;
                var triangles = generator.gameObject.AddComponent<Inclusion_Triangles>();
                triangles.Range = triangles.TriangleSize = 0.2f;
                // Manifest order fixes the indices used below: 0 random, 1 worm, 2 triangles, 3
                // original mesh, 4 omni. Each manifest reuses the component already attached to
                // the gem.
                generator.AdditionalInclusion = new Inclusion_Base[] { random, worm, triangles,
                    generator.gameObject.AddComponent<Inclusion_OriginalMesh>(), omni }
                    .Select(a => new InclusionManifest { InclusionAlgorithm = a }).ToArray();
                // The original-mesh manifest skips the inside check, so all 20 of its attempts are
                // expected to land and its vertices are left out of the bounds check.
                generator.AdditionalInclusion[3].IgnoreInsideCheck = true;
            });
            // Reset runs after the scene is built, so injection starts from the original box with
            // empty inclusion meshes.
            generator.Reset();

            // Each of the 5 manifests gets 20 attempts, 100 in all.
            for (int i = 0; i < 5; i++)
                for (int n = 0; n < 20; n++) generator.AddAdditionalInclusion(i);

            var counts = generator.AdditionalInclusion.Select(m => m.NumInclusions).ToArray();
            Assert.InRange(counts[0], 1, 19); // some random boxes left the gem
            Assert.Equal(20, counts[3]);
            Assert.Equal(3, counts[4]); // shells of scale 0.5, 0.7 and 0.9 fit, the larger ones do not
            // A box of size 1.0001 has half-extent 0.50005, a small margin over the unit cube's
            // 0.5, so vertices lying on its faces still pass despite float error.
            foreach (var manifest in generator.AdditionalInclusion.Where(m => !m.IgnoreInsideCheck))
                Assert.All(manifest.__inclusionmesh.vertices, v => Assert.True(new Bounds(Vector3.zero, Vector3.one * 1.0001f).Contains(v)));
            // 120 indices is 20 triangle inclusions of 2 triangles × 3 indices each, so every
            // triangles attempt is expected to be kept.
            Assert.Equal(2 * 3 * 20, generator.AdditionalInclusion[2].__inclusionmesh.triangles.Length);
            var mesh = generator.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(("MESH_WITH_INCLUSION", 7), (mesh.name, mesh.subMeshCount));

            // A second Reset has to bring back the very same original mesh instance and clear
            // every manifest's count and inclusion mesh.
            generator.Reset();
            Assert.Same(generator._OriginalMesh, generator.GetComponent<MeshFilter>().sharedMesh);
            Assert.All(generator.AdditionalInclusion, m => Assert.Equal((0, 0), (m.NumInclusions, m.__inclusionmesh.vertexCount)));
        }

        [Fact]
        public void A_half_set_generator_names_what_is_missing_and_injects_nothing()
        {
            // No mesh and no algorithm are set, so both error paths of AddInclusion are reached in
            // turn.
            var generator = Add<InclusionGenerator>("Gem");
            generator.AddInclusion();
            Assert.Equal("Impossible to inject inclusions. No Mesh to inject into\n", generator.Errors);
            generator._Filter.sharedMesh = Box(1);
            // Errors is compared as a whole after this call, so it is expected to hold only the
            // newest message, not the earlier one.
            generator.AddInclusion();
            Assert.Equal("No inclusion algorithm is attached.\n", generator.Errors);
            Assert.Equal(0, generator.__inclusionmesh.vertexCount);
        }

        [Fact]
        public void An_inclusion_that_would_take_the_gem_with_all_its_inclusions_past_the_vertex_limit_is_left_out()
        {
            var generator = Add<InclusionGenerator>("Gem");
            // The original mesh has 20000 vertices, all at the origin, and one triangle.
            generator._OriginalMesh = generator.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[20000], triangles = new[] { 0, 1, 2 } };
            var copy = generator.InclusionAlgorithm = generator.gameObject.AddComponent<Inclusion_OriginalMesh>();
            // Both manifests share one Inclusion_OriginalMesh, so each accepted inclusion adds
            // another 20000 vertices.
            generator.AdditionalInclusion = new[] { new InclusionManifest { InclusionAlgorithm = copy, IgnoreInsideCheck = true }, new InclusionManifest { InclusionAlgorithm = copy, IgnoreInsideCheck = true } };
            generator.Reset();
            // The first two calls take the mesh from 20000 to 40000 and then 60000 vertices. The
            // third would reach 80000, so it is expected to add nothing.
            foreach (int i in new[] { 0, 1, 1 }) generator.AddAdditionalInclusion(i);
            Assert.Equal(60000, generator.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        }

        [Fact]
        public void A_gem_is_the_same_for_the_same_seed_scaled_by_cut_and_carat_and_has_inclusion_materials_unless_flawless()
        {
            var gem = LoadGem();
            var filter = gem.GemManipulator.GetComponent<MeshFilter>();
            var renderer = gem.GemManipulator.GetComponent<MeshRenderer>();
            gem.InitialSeed = 7;
            gem.Cut = HODLGemstoneCut.Good;
            gem.Carat = HODLGemstoneCarat.Big;
            // The global random state is fixed and saved so the test can check afterwards that
            // generating a gem leaves Unity's shared random sequence where it was.
            UnityEngine.Random.InitState(1);
            var state = UnityEngine.Random.state;

            gem.GenerateGemstone();
            var first = filter.sharedMesh.vertices;
            Assert.Equal(state, UnityEngine.Random.state);
            Assert.InRange(gem.GemManipulator.AdditionalInclusion[3].NumInclusions, 6, 9);
            Assert.InRange(gem.GemManipulator.AdditionalInclusion[4].NumInclusions, 3, 4);
            Assert.Equal(new[] { "Gem_Fire", "Gem_Fire_Cut1", "Gem_Fire_Cut2", "Gem_Fire_Cut3", "Gem_Inclusion", "Gem_Cracks" }, renderer.sharedMaterials.Select(m => m.name));
            // Good cut and Big carat are expected to give a scale of (1.1, 0.99, 1.1). Poor cut
            // and VerySmall carat give (0.75, 0.6, 0.75) further down.
            Assert.Equal(new Vector3(1.1f, 0.99f, 1.1f), gem.GemManipulator.transform.localScale);

            gem.GenerateGemstone();
            // The same InitialSeed must reproduce identical vertices, while seed 8 must change
            // them.
            Assert.Equal(first, filter.sharedMesh.vertices);
            gem.InitialSeed = 8;
            gem.GenerateGemstone();
            Assert.NotEqual(first, filter.sharedMesh.vertices);

            gem.Clarity = HODLGemstoneClarity.FL;
            gem.Cut = HODLGemstoneCut.Poor;
            gem.Carat = HODLGemstoneCarat.VerySmall;
            gem.GenerateGemstone();
            // With FL clarity, only 4 of the 6 materials are expected, so the inclusion materials
            // are dropped.
            Assert.Equal(4, renderer.sharedMaterials.Length);
            Assert.Equal(new Vector3(0.75f, 0.6f, 0.75f), gem.GemManipulator.transform.localScale);
        }

        [Fact]
        public void The_NFT_card_shows_the_gems_grading_symbols_and_texts()
        {
            var gem = LoadGem();
            // Every sprite and text is a distinct object or string tied to its index, so
            // Assert.Same and the text checks reveal which index the card picked.
            Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(_ => new Sprite()).ToArray();
            string[] Texts(int n, string prefix) => Enumerable.Range(0, n).Select(i => prefix + i).ToArray();
            TextMeshProUGUI Text() => Add<TextMeshProUGUI>("Text");
            Image Image() => Add<Image>("Image");
            var card = gem.NFTCard = Add<HODLGemstoneCard>("Card");
            card.CardImage = Image();
            card.CardGradings = Sprites(3);
            // A grading of 7 is expected to pick index 1 from the thresholds {3, 7, 12}.
            card.CardGradingsThreshold = new[] { 3, 7, 12 };
            card.ColorSettings = new HODLGemstoneCard.HODLColorInformation { ColorText = Texts(8, "color"), ColorSymbols = Sprites(8), ColorTextDisplay = Text(), ColorSymbolImage = Image() };
            card.ShapeSettings = new HODLGemstoneCard.HODLShapeInformation { ShapeSymbols = Sprites(3), ShapeSymbolImage = Image() };
            card.CaratSettings = new HODLGemstoneCard.HODLCaratInformation { CaratText = Texts(5, "carat"), CaratTextDisplay = Text() };
            // CutSymbolsScale[i] is Vector3.one × (i + 1), so the VeryGood cut at index 3 gives a
            // scale of 4.
            card.CutSettings = new HODLGemstoneCard.HODLCutInformation { CutText = Texts(5, "cut"), CutSymbols = Sprites(5), CutSymbolsScale = Enumerable.Range(1, 5).Select(i => Vector3.one * i).ToArray(), CutTextDisplay = Text(), CutSymbolImage = Image() };
            card.InclusionSettings = new HODLGemstoneCard.HODLInclusionInformation
            {
                InclusionText = Texts(5, "clarity"), InclusionSymbols_Round = Sprites(5), InclusionSymbols_Princess = Sprites(5), InclusionSymbols_Trillon = Sprites(5),
                InclusionTextDisplay = Text(), InclusionSymbolImage = Image()
            };
            gem.Color = HODLElement.Water;
            gem.Carat = HODLGemstoneCarat.Big;
            gem.Cut = HODLGemstoneCut.VeryGood;
            gem.Clarity = HODLGemstoneClarity.SI;

            gem.GenerateGemstone();

            Assert.Same(card.CardGradings[1], card.CardImage.sprite); // 3 + 3 + 1 = 7
            Assert.Same(card.ShapeSettings.ShapeSymbols[0], card.ShapeSettings.ShapeSymbolImage.sprite);
            Assert.Same(card.InclusionSettings.InclusionSymbols_Round[1], card.InclusionSettings.InclusionSymbolImage.sprite);
            Assert.Same(card.ColorSettings.ColorSymbols[5], card.ColorSettings.ColorSymbolImage.sprite);
            Assert.Equal(Vector3.one * 4, card.CutSettings.CutSymbolImage.transform.localScale);
            // The texts use the same indices as the symbols: color 5 for Water, carat 3 for Big,
            // cut 3 for VeryGood and clarity 1 for SI.
            Assert.Equal(new[] { "color5", "carat3", "cut3", "clarity1" }, new[] { card.ColorSettings.ColorTextDisplay, card.CaratSettings.CaratTextDisplay,
                card.CutSettings.CutTextDisplay, card.InclusionSettings.InclusionTextDisplay }.Select(t => t.text));
        }

        [Fact]
        public void An_attached_gem_item_builds_its_model_modifies_the_abilities_and_describes_itself()
        {
            var gem = LoadGem();
            // The ability is placed under the gem's transform, where the attached gem is expected
            // to find it.
            var ability = Add<Ability>("Spark", gem.transform);
            var item = ScriptableObject.CreateInstance<HODLGemstone>();
            item.NFTID = 42;
            item.Clarity = HODLGemstoneClarity.VVSI;
            item.Cut = HODLGemstoneCut.Excellent;
            item.Carat = HODLGemstoneCarat.Small;

            // Attaching the item is expected to copy its NFTID into InitialSeed and its clarity
            // onto the model, and to rebuild the mesh with inclusions.
            gem.GetComponent<HODLGemstoneAbility>().Attached(item);

            Assert.Equal((42, HODLGemstoneClarity.VVSI), (gem.InitialSeed, gem.Clarity));
            Assert.Equal("MESH_WITH_INCLUSION", gem.GemManipulator.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal(new Dictionary<string, float> { ["SIZE"] = 1, ["DAMAGE"] = 4, ["CLARITY"] = 3 }, ability.Modifiers);
            // The expected rarity of 8 equals the sum of the three modifiers: 1 + 4 + 3.
            Assert.Equal(8, item.Rarity);
            var tooltip = new Dictionary<string, string>();
            item.CreateTooltipInformation(tooltip);
            // A Small carat is expected to read "0.9", the same value that maps back to Small when
            // an NFT is converted.
            Assert.Equal(("#42", "0.9", "Very, Very Slightly Included (VVSI)", "Round"),
                (tooltip["NFTID"], tooltip["Carat"], tooltip["Clarity_Description"], tooltip["Shape_Description"]));
        }

        [Fact]
        public void A_wallet_NFT_becomes_a_copy_of_its_template_with_the_NFTs_grading()
        {
            // The converter is expected to load the templates as the resource named
            // "HODLGemstoneTemplates", so they are registered before the call.
            EngineLoop.RegisterResource("HODLGemstoneTemplates", Gemstones.BuildTemplates());
            Dictionary<string, object> Nft(string color) => new Dictionary<string, object>
            {
                ["attributes"] = new Dictionary<string, object> { ["Color"] = color, ["Shape"] = "Trillon", ["Clarity"] = "VSI", ["Cut"] = "Fair", ["Carat"] = "0.9" }
            };

            var gem = HODLGemstoneConverter.ConvertToHODLGemstone("17", Nft("Light"));

            // The "(Clone)" suffix shows the result is an instantiated copy of the "Light Trillon"
            // template.
            Assert.Equal("Light Trillon(Clone)", gem.name);
            Assert.Equal((17, HODLElement.Light, HODLGemstoneShape.Trillon), (gem.NFTID, gem.Color, gem.Shape));
            Assert.Equal((HODLGemstoneClarity.VSI, HODLGemstoneCut.Fair, HODLGemstoneCarat.Small), (gem.Clarity, gem.Cut, gem.Carat));
            // The template in the Trillon list still has NFTID -1, so the NFT's id went onto the
            // copy only.
            Assert.Equal(-1, HODLGemstoneTemplates.Instance.Gemstones_Trillon[6].NFTID);
            Assert.Equal("Unknown color: Pink", Assert.Throws<ArgumentException>(() => HODLGemstoneConverter.ConvertToHODLGemstone("18", Nft("Pink"))).Message);
        }

        [Fact]
        public void In_the_first_level_the_ships_starter_gem_drops_from_the_templates_with_the_lowest_grading()
        {
            StartInFirstLevel();
            // Single requires exactly one slot on the player with the identifier "Gemstone".
            var slot = GameObject.Find("Player").GetComponentsInChildren<ItemSlot>().Single(s => s.Identifier == "Gemstone");
            var gem = Assert.IsType<HODLGemstone>(slot.Item);

            var templates = HODLGemstoneTemplates.Instance;
            Assert.Contains(templates.Gemstones_Round.Concat(templates.Gemstones_Princess).Concat(templates.Gemstones_Trillon), t => t.name + "(Clone)" == gem.name);
            Assert.Equal((HODLGemstoneClarity.I, HODLGemstoneCut.Poor, HODLGemstoneCarat.VerySmall), (gem.Clarity, gem.Cut, gem.Carat));
            var model = slot.GetComponentInChildren<HODLGemstoneObject>();
            Assert.Equal("MESH_WITH_INCLUSION", model.GemManipulator.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.InRange(model.GemManipulator.AdditionalInclusion[3].NumInclusions, 6, 9);
        }

        [Fact]
        public void The_palette_shows_a_gem_for_each_carat_clarity_and_cut()
        {
            var gem = LoadGem();
            var palette = Add<HODLGemstonePallete>("Palette");
            palette.ProceduralGemstoneReference = gem;
            palette.ReferenceGemstone = ScriptableObject.CreateInstance<HODLGemstone>();
            // A second model, a Princess Ice gem, is built under the palette, next to the
            // referenced round gem.
            Gemstones.BuildModel(HODLGemstoneShape.Princess, HODLElement.Ice, palette.transform);

            palette.CreatePallette();

            var gems = palette.GetComponentsInChildren<HODLGemstoneObject>();
            // 125 is 5 carats × 5 clarities × 5 cuts. The Distinct check that follows proves that
            // no combination repeats.
            Assert.Equal(125, gems.Length);
            Assert.Equal(125, gems.Select(g => (g.Carat, g.Clarity, g.Cut)).Distinct().Count());
            // Each palette gem is expected to be turned 90 degrees about x.
            Assert.All(gems, g => Assert.Equal(Quaternion.Euler(90, 0, 0), g.transform.localRotation));
        }
    }
}
