/*
 * Pressing Space saves a screenshot into Path, numbered so earlier shots are kept, rendered at
 * SuperSize times the screen resolution.
 */
using UnityEngine;

public class ScreenWithSpace : MonoBehaviour
{
    public string Path;
    public int SuperSize = 1;
    public string FileName = "Screenshot";

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Screencapture.MakeScreenshot(Path, FileName, SuperSize);
            Debug.Log("Screenshot saved to:" + Path);
        }
    }
}
