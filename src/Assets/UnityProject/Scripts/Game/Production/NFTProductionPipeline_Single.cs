/*
 * Records a preview screenshot and a VideoLength-second video of one Target object, both named
 * SingleNFT. StartPipeline runs the coroutine. It activates Target, stops and zeros the nearest
 * RotatingObject, resets Target's rotation, takes the screenshot, then re-enables rotation and
 * records. ResetRotation sets Target to world identity instead of restoring stored angles.
 */
using Sollevik.Core.Samples;
using RenderHeads.Media.AVProMovieCapture;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NFTProductionPipeline_Single : MonoBehaviour
{
    public CaptureFromCamera VideoRenderer;
    public GameObject Target;
    public float VideoLength = 10f;

    internal void StartPipeline()
    {
        StartCoroutine(single());
    }

    IEnumerator single()
    {
        yield return null;
        var gem = Target;
        gem.SetActive(true);
        yield return new WaitForSeconds(0);
        // GetComponentInParent also checks Target itself, so the RotatingObject may sit on Target
        // or on any ancestor.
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
        // Rotation resumes only after the still preview, so the recording starts from the reset
        // pose.
        rotor.enabled = true;
        //3D Animation

        VideoRenderer.StartCapture();
        yield return new WaitForSeconds(VideoLength);
        VideoRenderer.StopCapture(false);
        yield return new WaitForSeconds(1);

        Debug.Log("NFT Created");



    }

    public void ResetRotation()
    {
        Target.transform.rotation = Quaternion.identity;
    }
}
