/*
 * Drives a camera capture component to record gemstone videos and preview screenshots.
 * StartPipeline starts only the random pass. The other coroutines run the same sequence: show one
 * gem, generate it, stop its rotor and reset rotations, screenshot or wait, then re-enable
 * rotation and record for VideoLength seconds. Start stores the starting rotations of the three
 * shape roots, and ResetRotation restores them, so Start must run before any pass.
 */
using Sollevik.Core.Samples;
using RenderHeads.Media.AVProMovieCapture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NFTProductionPipeline : MonoBehaviour
{
    public CaptureFromCamera VideoRenderer;
    public HODLGemstoneObject GemstoneNFT;
    /// <summary>
    /// Each pass deactivates all of these before activating one, so only one gem is visible in a
    /// capture.
    /// </summary>
    public HODLGemstoneObject[] Gemstones;
    public Transform Round_Root;
    public Transform Princess_Root;
    public Transform Trillon_Root;
    /// <summary>
    /// These hold world euler angles captured in Start, and ResetRotation restores them.
    /// </summary>
    Vector3 Round_Rotation;
    Vector3 Princess_Rotation;
    Vector3 Trillon_Rotation;

    /// <summary>
    /// Seconds between StartCapture and StopCapture for each gem.
    /// </summary>
    public float VideoLength = 10f;

    private void Start()
    {
        Round_Rotation = Round_Root.eulerAngles;
        Princess_Rotation = Princess_Root.eulerAngles;
        Trillon_Rotation = Trillon_Root.eulerAngles;
    }

    internal void StartPipeline()
    {
        StartCoroutine(randompipeline());
    }

    /// <summary>
    /// Renders every gem in all 5×5×5 carat, clarity and cut combinations, so 4 gems give 500
    /// videos. Each gem writes into a Color/Shape folder under the starting output folder.
    /// </summary>
    IEnumerator completepipeline()
    {
        yield return null;

        int numCarats = 5;
        int numClarity = 5;
        int numCut = 5;
        // The base folder is read once before the loop; reading the field inside the loop would
        // nest each gem's folder inside the previous one.
        string path = VideoRenderer._outputFolderPath;
        for (int i = 0; i < Gemstones.Length; i++)
        {
            for (int j = 0; j < Gemstones.Length; j++)
            {
                Gemstones[j].gameObject.SetActive(false);
            }

            var gem = Gemstones[i];
            string gemPath = path + "/" + gem.Color.ToString() + "/" + gem.Shape.ToString();
            VideoRenderer._outputFolderPath = gemPath;
            for (int x = 0; x < numCarats; x++)
            {
                for (int y = 0; y < numClarity; y++)
                {
                    for (int z = 0; z < numCut; z++)
                    {
                        //Get the gem

                        
                        gem.gameObject.SetActive(true);
                        // Example seed: gem 1, carat 2, clarity 3, cut 4 gives ((1*5+2)*5+3)*5+4 =
                        // 194, times 10 = 1940.
                        gem.InitialSeed = (((i * numCarats + x) * numClarity + y) * numCut + z) * 10; // one seed per combination
                        // Loop indices 0–4 are cast directly to the grade enums.
                        gem.Cut = (HODLGemstoneCut)z;
                        gem.Clarity = (HODLGemstoneClarity)y;
                        gem.Carat = (HODLGemstoneCarat)x;
                        
                        gem.GenerateGemstone();
                        // A zero wait lets a frame pass after generation before the rotor is
                        // fetched and frozen.
                        yield return new WaitForSeconds(0);
                        var rotor = gem.GetComponentInParent<RotatingObject>();
                        rotor.transform.localEulerAngles = Vector3.zero;
                        // The rotor stays disabled while the pose is reset, so the gem holds still
                        // until recording starts.
                        rotor.enabled = false;
                        gem.GetComponentInParent<RotatingObject>().transform.localEulerAngles = Vector3.zero;
                        ResetRotation();

                        //Create the Animation

                        VideoRenderer._forceFilename = "HODLGemstone_" + gem.Color.ToString() + "_" + gem.Shape.ToString() + "_" + gem.Clarity.ToString() + "_" + gem.Cut.ToString() + "_" + gem.Carat.ToString();
                        yield return new WaitForSeconds(1);

                        rotor.transform.localEulerAngles = Vector3.zero;
                        ResetRotation();

                        // Each gem has a new folder, so it must exist before the capture writes
                        // into it.
                        if (!Directory.Exists(VideoRenderer._outputFolderPath))
                        {
                            Directory.CreateDirectory(VideoRenderer._outputFolderPath);
                        }

                        yield return new WaitForSeconds(1);
                        rotor.transform.localEulerAngles = Vector3.zero;
                        ResetRotation();
                        yield return new WaitForSeconds(1);
                        // Rotation is re-enabled just before recording, so the video shows the gem
                        // spinning from its reset pose.
                        rotor.enabled = true;
                        //3D Animation

                        VideoRenderer.StartCapture();
                        yield return new WaitForSeconds(VideoLength);
                        VideoRenderer.StopCapture(false);
                        yield return new WaitForSeconds(1);

                        Debug.Log("NFT Created");

                    }
                }
            }
        }


    }

    /// <summary>
    /// Twenty reproducible random renders, all written to the same output folder. InitState(i *
    /// 100) fixes each iteration: iteration 3 seeds 300 and gets the same grades and gem on every
    /// run. Swapping the order of the Range calls below would change which grades and gem each seed
    /// yields.
    /// </summary>
    IEnumerator randompipeline()
    {
        yield return null;

        int count = 20;
        for (int i = 0; i < count; i++)
        {
            for (int j = 0; j < Gemstones.Length; j++)
            {
                Gemstones[j].gameObject.SetActive(false);
            }

            UnityEngine.Random.InitState(i * 100);
            // The integer Range excludes its upper bound, so each grade index is 0–4.
            int x = UnityEngine.Random.Range(0, 5);
            int y = UnityEngine.Random.Range(0, 5);
            int z = UnityEngine.Random.Range(0, 5);
                        //Get the gem

            var gem = Gemstones[UnityEngine.Random.Range(0, Gemstones.Length)];

            gem.gameObject.SetActive(true);
            gem.Cut = (HODLGemstoneCut)z;
            gem.Clarity = (HODLGemstoneClarity)y;
            gem.Carat = (HODLGemstoneCarat)x;

            gem.GenerateGemstone();
            yield return new WaitForSeconds(0);
            var rotor = gem.GetComponentInParent<RotatingObject>();
            rotor.transform.localEulerAngles = Vector3.zero;
            rotor.enabled = false;
            gem.GetComponentInParent<RotatingObject>().transform.localEulerAngles = Vector3.zero;
            ResetRotation();

                        //Create the Animation

            VideoRenderer._forceFilename = "HODLGemstone_" + gem.Color.ToString() + "_" + gem.Shape.ToString() + "_" + gem.Clarity.ToString() + "_" + gem.Cut.ToString() + "_" + gem.Carat.ToString();
            yield return new WaitForSeconds(1);

            rotor.transform.localEulerAngles = Vector3.zero;
            ResetRotation();

            // The preview is taken while the rotor is off and the rotation has just been reset, so
            // it shows the starting pose.
            Screencapture.MakeScreenshot(VideoRenderer._outputFolderPath, "HODLGemstone_Preview_" + gem.Color.ToString() + "_" + gem.Shape.ToString() + "_" + gem.Clarity.ToString() + "_" + gem.Cut.ToString() + "_" + gem.Carat.ToString(), 2);
            yield return new WaitForSeconds(1);

            rotor.transform.localEulerAngles = Vector3.zero;
            ResetRotation();
            yield return new WaitForSeconds(1);
            rotor.enabled = true;
            //3D Animation

            VideoRenderer.StartCapture();
            yield return new WaitForSeconds(VideoLength);
            VideoRenderer.StopCapture(false);
            yield return new WaitForSeconds(1);

            Debug.Log("NFT Created");


        }




    }

    /// <summary>
    /// Renders each gem once with every grade set to index 4, the highest index the other passes
    /// use.
    /// </summary>
    IEnumerator perfectgems()
    {
        yield return null;

        for (int i = 0; i < Gemstones.Length; i++)
        {
            for (int j = 0; j < Gemstones.Length; j++)
            {
                Gemstones[j].gameObject.SetActive(false);
            }

            UnityEngine.Random.InitState(i * 100);
            int x = 4;
            int y = 4;
            int z = 4;
            //Get the gem

            var gem = Gemstones[i];

            gem.gameObject.SetActive(true);
            gem.Cut = (HODLGemstoneCut)z;
            gem.Clarity = (HODLGemstoneClarity)y;
            gem.Carat = (HODLGemstoneCarat)x;

            gem.GenerateGemstone();
            yield return new WaitForSeconds(0);
            var rotor = gem.GetComponentInParent<RotatingObject>();
            rotor.transform.localEulerAngles = Vector3.zero;
            rotor.enabled = false;
            gem.GetComponentInParent<RotatingObject>().transform.localEulerAngles = Vector3.zero;
            ResetRotation();

                        //Create the Animation

            VideoRenderer._forceFilename = "HODLGemstone_" + gem.Color.ToString() + "_" + gem.Shape.ToString() + "_" + gem.Clarity.ToString() + "_" + gem.Cut.ToString() + "_" + gem.Carat.ToString();
            yield return new WaitForSeconds(1);

            rotor.transform.localEulerAngles = Vector3.zero;
            ResetRotation();

            Screencapture.MakeScreenshot(VideoRenderer._outputFolderPath, "HODLGemstone_Preview_" + gem.Color.ToString() + "_" + gem.Shape.ToString() + "_" + gem.Clarity.ToString() + "_" + gem.Cut.ToString() + "_" + gem.Carat.ToString(), 2);
            yield return new WaitForSeconds(1);

            rotor.transform.localEulerAngles = Vector3.zero;
            ResetRotation();
            yield return new WaitForSeconds(1);
            rotor.enabled = true;
            //3D Animation

            VideoRenderer.StartCapture();
            yield return new WaitForSeconds(VideoLength);
            VideoRenderer.StopCapture(false);
            yield return new WaitForSeconds(1);

            Debug.Log("NFT Created");


        }
    }

    /// <summary>
    /// Records Gemstones[0] as it is, without setting grades or calling GenerateGemstone and
    /// without hiding the other gems, under the fixed name SingleNFT.
    /// </summary>
    IEnumerator single()
    {
        yield return null;
        var gem = Gemstones[0];
        gem.gameObject.SetActive(true);
        yield return new WaitForSeconds(0);
        var rotor = gem.GetComponentInParent<RotatingObject>();
        rotor.transform.localEulerAngles = Vector3.zero;
        rotor.enabled = false;
        gem.GetComponentInParent<RotatingObject>().transform.localEulerAngles = Vector3.zero;
        ResetRotation();

        //Make a Preview

        VideoRenderer._forceFilename = "SingleNFT";
        yield return new WaitForSeconds(1);

        rotor.transform.localEulerAngles = Vector3.zero;
        ResetRotation();

        Screencapture.MakeScreenshot(VideoRenderer._outputFolderPath, "SingleNFT", 2);
        yield return new WaitForSeconds(1);

        rotor.transform.localEulerAngles = Vector3.zero;
        ResetRotation();
        yield return new WaitForSeconds(1);
        rotor.enabled = true;
        //3D Animation

        VideoRenderer.StartCapture();
        yield return new WaitForSeconds(VideoLength);
        VideoRenderer.StopCapture(false);
        yield return new WaitForSeconds(1);

        Debug.Log("NFT Created");



    }

    /// <summary>
    /// Called after each zeroing of the rotor, so the three shape roots also return to the world
    /// rotations recorded in Start.
    /// </summary>
    public void ResetRotation()
    {
        Round_Root.eulerAngles = Round_Rotation;
        Princess_Root.eulerAngles = Princess_Rotation;
        Trillon_Root.eulerAngles = Trillon_Rotation;
    }
}
