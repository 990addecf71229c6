/*
 * Runs the full production scene and the single-target pipeline. It checks the files that land in
 * the output folder, and the state of each gem and its rotor, while previews and videos are made.
 * Each "NFT Created" log line counts as one finished item.
 */
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProMovieCapture;
using Sollevik.Core.Samples;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class NFTProductionTests : EngineTest
    {
        /// <summary>
        /// The number of "NFT Created" entries logged so far.
        /// </summary>
        int Created => Log.Count(l => l.text == "NFT Created");

        [Fact]
        public void The_production_scene_shoots_each_gem_alone_at_rest_and_makes_a_preview_and_a_video_of_each_of_its_twenty_variants()
        {
            Host.Scenes.Register();
            SceneManager.LoadScene(Host.Scenes.NFTProduction);
            EngineLoop.Step(Frame);
            var pipeline = Object.FindObjectOfType<NFTProductionPipeline>();
            // Previews and videos both land in the video renderer's output folder.
            string folder = pipeline.VideoRenderer._outputFolderPath;

            // The first preview: only its gem is shown, its rotor stands still at the root's starting tilt.
            RunUntil(() => Directory.GetFiles(folder).Length > 0, 5);
            var shown = Assert.Single(pipeline.Gemstones, gem => gem.gameObject.activeSelf);
            var rotor = shown.GetComponentInParent<RotatingObject>();
            Assert.False(rotor.enabled);
            // Unity's == on quaternions compares approximately, so the tilt check tolerates float
            // error.
            Assert.True(rotor.transform.rotation == Quaternion.Euler(20, 0, 0));
            RunUntil(() => Created == 1, 5);
            // The rotor is off only for the still shot, and it runs again once the item is done.
            Assert.True(rotor.enabled);

            // Waits up to 110 s for the host's summary line, which comes after all twenty
            // variants.
            RunUntil(() => Log.Exists(l => l.text.StartsWith("[host] the folder holds")), 110);
            Assert.Equal(20, Created);
            var files = Directory.GetFiles(folder).Select(Path.GetFileName).ToList();
            var videos = files.Where(f => !f.EndsWith(".png")).ToList();
            Assert.Equal(20, videos.Count);
            // Each video name maps to its preview: "HODLGemstone_" becomes "HODLGemstone_Preview_"
            // and "_0.png" is appended. Both lists are sorted, so file order does not matter.
            Assert.Equal(videos.Select(v => v.Replace("HODLGemstone_", "HODLGemstone_Preview_") + "_0.png").OrderBy(f => f), files.Where(f => f.EndsWith(".png")).OrderBy(f => f));
            Assert.Contains("[host] the folder holds 20 PNG previews and 20 videos", Log.Select(l => l.text));
        }

        [Fact]
        public void The_single_pipeline_shows_its_target_shoots_it_unrotated_and_then_films_it_spinning()
        {
            string folder = Path.Combine(Application.persistentDataPath, "Single");
            Directory.CreateDirectory(folder);
            var pipeline = Add<NFTProductionPipeline_Single>("Pipeline");
            pipeline.VideoRenderer = Add<CaptureFromCamera>("Camera", null, typeof(Camera));
            (pipeline.VideoRenderer._outputFolderPath, pipeline.VideoLength) = (folder, 1);
            var rotor = Add<RotatingObject>("Rotor");
            pipeline.Target = Host.Gemstones.BuildModel(HODLGemstoneShape.Round, HODLElement.Fire, rotor.transform).gameObject;
            pipeline.Target.transform.rotation = Quaternion.Euler(0, 90, 0);
            // Starting hidden and turned 90° shows that the pipeline itself activates the target
            // and resets its rotation before the shot.
            pipeline.Target.SetActive(false);
            pipeline.StartPipeline();

            RunUntil(() => File.Exists(Path.Combine(folder, "SingleNFT_0.png")), 5);
            Assert.True(pipeline.Target.activeSelf);
            Assert.False(rotor.enabled);
            Assert.True(pipeline.Target.transform.rotation == Quaternion.identity);
            RunUntil(() => Created == 1, 5);
            Assert.True(rotor.enabled);
            Assert.False(rotor.transform.rotation == Quaternion.identity);
            // The video is written as "SingleNFT", with no extension.
            Assert.True(File.Exists(Path.Combine(folder, "SingleNFT")));
        }
    }
}
