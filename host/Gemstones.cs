// The host's part for the gemstones: what the editor's asset database holds for them. The art is a blank placeholder
// (a box mesh for each of the three shapes, plain materials); the HODLGemstoneTemplates asset holds one item per shape
// and colour, whose model prefab carries the gem generator with its five inclusion layers.
using System;
using System.Collections.Generic;
using System.Linq;
using Sollevik.AdvancedGemShader.Inclusion;
using UnityEngine;

namespace Host
{
    public static class Gemstones
    {
        static Mesh Box(string name, float x, float y, float z)
        {
            Mesh mesh = null;
            MeshGenerators.GenerateCube(ref mesh, x, y, z, Vector3.zero);
            mesh.name = name;
            return mesh;
        }

        static Material[] Materials(params string[] names) => names.Select(n => new Material { name = n }).ToArray();

        /// <summary>The model prefab of a gem: HODLGemstoneAbility and HODLGemstoneObject, with the generator on the child "Gem".</summary>
        public static HODLGemstoneObject BuildModel(HODLGemstoneShape shape, HODLElement color, Transform parent)
        {
            var model = new GameObject($"Gem_{shape}_{color}");
            model.transform.SetParent(parent, false);
            model.AddComponent<HODLGemstoneAbility>();
            var gem = new GameObject("Gem");
            gem.transform.SetParent(model.transform, false);
            var generator = gem.AddComponent<InclusionGenerator>();
            var layers = gem.AddComponent<Inclusion_OriginalMesh>();
            var inclusions = gem.AddComponent<Inclusion_Random>();
            inclusions.Range = 0.25f;
            inclusions.ScaleFactor = 0.1f;
            inclusions.InclusionShapes = new[] { Box("Inclusion", 1, 1, 1) };
            var cracks = gem.AddComponent<Inclusion_Triangles>();
            cracks.Range = 0.25f;
            cracks.TriangleSize = 0.15f;
            gem.AddComponent<MeshRenderer>().sharedMaterials = Materials($"Gem_{color}", $"Gem_{color}_Cut1", $"Gem_{color}_Cut2", $"Gem_{color}_Cut3");

            var gemstone = model.AddComponent<HODLGemstoneObject>();
            gemstone.Shape = shape;
            gemstone.Color = color;
            gemstone.GemManipulator = generator;
            gemstone.ShapeSettings.RoundMesh = Box("Round", 1f, 0.6f, 1f);
            gemstone.ShapeSettings.PrincessMesh = Box("Princess", 1f, 0.7f, 1f);
            gemstone.ShapeSettings.TrillonMesh = Box("Trillon", 1.2f, 0.5f, 1f);
            var mats = Materials("Gem_Inclusion", "Gem_Cracks");
            gemstone.InclusionSettings.InclusionMaterial = mats[0];
            gemstone.InclusionSettings.CracksMaterial = mats[1];
            // By clarity, from I to FL.
            gemstone.InclusionSettings.NumInclusionsMinMax = new[] { new Vector2Int(6, 10), new Vector2Int(4, 7), new Vector2Int(2, 5), new Vector2Int(1, 3), new Vector2Int(0, 1) };
            gemstone.InclusionSettings.NumCracksMinMax = new[] { new Vector2Int(3, 5), new Vector2Int(2, 4), new Vector2Int(1, 3), new Vector2Int(0, 2), new Vector2Int(0, 1) };
            gemstone.CutSettings.CutScalings = new[] { 0.8f, 0.85f, 0.9f, 0.95f, 1f }.Select(y => new Vector3(1, y, 1)).ToArray();
            gemstone.CaratSettings.CaratScalings = new[] { 0.75f, 0.9f, 1f, 1.1f, 1.25f };

            generator._OriginalMesh = shape switch
            {
                HODLGemstoneShape.Round => gemstone.ShapeSettings.RoundMesh,
                HODLGemstoneShape.Princess => gemstone.ShapeSettings.PrincessMesh,
                _ => gemstone.ShapeSettings.TrillonMesh
            };
            generator.GetComponent<MeshFilter>().sharedMesh = generator._OriginalMesh;
            generator.InclusionAlgorithm = layers;
            generator.AsSubMesh = true;
            // Three cut layers (copies of the shape), the inclusions and the cracks.
            generator.AdditionalInclusion = new[]
            {
                new InclusionManifest { InclusionAlgorithm = layers, IgnoreInsideCheck = true },
                new InclusionManifest { InclusionAlgorithm = layers, IgnoreInsideCheck = true },
                new InclusionManifest { InclusionAlgorithm = layers, IgnoreInsideCheck = true },
                new InclusionManifest { InclusionAlgorithm = inclusions },
                new InclusionManifest { InclusionAlgorithm = cracks }
            };
            return gemstone;
        }

        /// <summary>The templates asset (Resources/HODLGemstoneTemplates): for each shape one gem item per colour, in HODLElement's order.</summary>
        public static HODLGemstoneTemplates BuildTemplates()
        {
            var prefabs = new GameObject("GemstonePrefabs");
            prefabs.SetActive(false);
            var templates = ScriptableObject.CreateInstance<HODLGemstoneTemplates>();
            templates.name = "HODLGemstoneTemplates";
            List<HODLGemstone> Items(HODLGemstoneShape shape) => Enum.GetValues(typeof(HODLElement)).Cast<HODLElement>().Select(color =>
            {
                var item = ScriptableObject.CreateInstance<HODLGemstone>();
                item.name = item.itemName = $"{color} {shape}";
                // The socket it fits on the equipment screen: fire attacks, ice defends, the other elements are spells.
                item.itemType = color == HODLElement.Fire ? ItemType.Cores : color == HODLElement.Ice ? ItemType.Defense : ItemType.Spell;
                item.itemIcon = new Sprite();
                item.Color = color;
                item.Shape = shape;
                item.itemModel = BuildModel(shape, color, prefabs.transform).gameObject;
                // What the gem does in its socket: an attack gem's model carries a cannon, a defense gem's a shield.
                if (item.itemType == ItemType.Cores) Scenes.BuildCannon(item.itemModel, prefabs, $"Shot_{shape}");
                else if (item.itemType == ItemType.Defense) Scenes.AddShield(item.itemModel);
                return item;
            }).ToList();
            templates.Gemstones_Round = Items(HODLGemstoneShape.Round);
            templates.Gemstones_Princess = Items(HODLGemstoneShape.Princess);
            templates.Gemstones_Trillon = Items(HODLGemstoneShape.Trillon);
            return templates;
        }
    }
}
