// The host's part of the NFT production scene (the author's tool that makes each gem NFT's preview and video): the camera
// with its movie capture, the three shape roots (each a rotor holding the gems of its shape in every colour) and the
// pipeline, and what the user does there: starts the pipeline and waits for its NFTs.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProMovieCapture;
using Sollevik.Core.Samples;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public const string NFTProduction = "NFTProduction";

        static void BuildNFTProduction()
        {
            var capture = new GameObject("Camera", typeof(Camera)).AddComponent<CaptureFromCamera>();
            capture._outputFolderPath = Path.Combine(Application.persistentDataPath, "NFTs");
            Directory.CreateDirectory(capture._outputFolderPath); // the output folder set in the inspector is there
            var pipeline = new GameObject("NFTProductionPipeline").AddComponent<NFTProductionPipeline>();
            (pipeline.VideoRenderer, pipeline.VideoLength) = (capture, 1f);
            var roots = Enum.GetValues<HODLGemstoneShape>().Select(shape =>
            {
                var root = new GameObject(shape + "_Root").AddComponent<RotatingObject>().transform;
                root.eulerAngles = new Vector3(20, 0, 0);
                foreach (var color in Enum.GetValues<HODLElement>()) Gemstones.BuildModel(shape, color, root);
                return root;
            }).ToArray();
            (pipeline.Round_Root, pipeline.Princess_Root, pipeline.Trillon_Root) = (roots[0], roots[1], roots[2]);
            pipeline.Gemstones = roots.SelectMany(root => root.GetComponentsInChildren<HODLGemstoneObject>()).ToArray();
            new GameObject("HostNFTFlow").AddComponent<HostNFTFlow>().Pipeline = pipeline;
        }
    }

    /// <summary>What the user does in the NFT production scene: starts the pipeline and reads each "NFT Created".</summary>
    public class HostNFTFlow : MonoBehaviour
    {
        public NFTProductionPipeline Pipeline;
        int created;

        void Awake() => Application.logMessageReceived += Count;
        void OnDestroy() => Application.logMessageReceived -= Count;
        void Count(string text, string stackTrace, LogType type) => created += text == "NFT Created" ? 1 : 0;

        IEnumerator Start()
        {
            yield return null;
            var capture = Pipeline.VideoRenderer;
            Debug.Log($"[host] starting the NFT pipeline: {Pipeline.Gemstones.Length} gems, output folder {capture._outputFolderPath}");
            Pipeline.StartPipeline();
            for (int n = 1; n <= 20; n++)
            {
                yield return new WaitUntil(() => created >= n);
                Debug.Log($"[host] NFT {n}: {capture._forceFilename}");
            }
            var files = Directory.GetFiles(capture._outputFolderPath);
            Debug.Log($"[host] the folder holds {files.Count(f => f.EndsWith(".png"))} PNG previews and {files.Count(f => !Path.HasExtension(f))} videos");
            Application.Quit();
        }
    }
}
