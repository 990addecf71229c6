/*
 * Every frame, sets this camera's viewport rect so the picture keeps the targetWidth:targetHeight
 * ratio. It centres the picture with bars above and below, or at the sides.
 */
using UnityEngine;

public class KeepAspectRatio : MonoBehaviour
{
    public float targetWidth = 16f;
    public float targetHeight = 9f;

    void Update()
    {
        // Berechnung des Ziel-Seitenverhältnisses
        float targetAspect = targetWidth / targetHeight;

        // Berechnung des aktuellen Seitenverhältnisses
        float windowAspect = (float)Screen.width / (float)Screen.height;
        float scaleHeight = windowAspect / targetAspect;

        // Holt die Kamera-Komponente
        Camera camera = GetComponent<Camera>();

        // A 4:3 window against 16:9 gives 1.333/1.778 = 0.75, so the rect has height 0.75 and y
        // 0.125.
        if (scaleHeight < 1.0f)
        {
            Rect rect = camera.rect;
            rect.width = 1.0f;
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1.0f - scaleHeight) / 2.0f;
            camera.rect = rect;
        }
        else
        {
            // A 21:9 window gives 2.333/1.778 = 1.3125, so the width is about 0.762 and x about
            // 0.119.
            float scaleWidth = 1.0f / scaleHeight;
            Rect rect = camera.rect;
            rect.width = scaleWidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scaleWidth) / 2.0f;
            rect.y = 0;
            camera.rect = rect;
        }
    }

}
