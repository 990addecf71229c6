/*
 * Each frame, copies the main camera's viewport rect into the global shader vector _CameraRect as
 * (x, y, width, height).
 */
using UnityEngine;

public class GrabPassDistortionFix : MonoBehaviour
{
    void Update()
    {
        Camera cam = Camera.main; // fetch active camera
        if (cam)
        {
            Rect r = cam.rect;
            Shader.SetGlobalVector(
                "_CameraRect",
                new Vector4(r.x, r.y, r.width, r.height)
            );
        }
    }
}
