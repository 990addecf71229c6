/*
 * Static helpers that hand Unity a screenshot file path: one in the persistent data folder, one in
 * a given folder with an unused number.
 */
using UnityEngine;

public class Screencapture
{
    public static void MakeScreenshot(string Filename)
    {        
        ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/" + Filename);
    }

    public static void MakeScreenshot(string SaveFolder, string Filename, int SuperSize)
    {
        int i = 0;
        // E.g. with Shot_0.png and Shot_1.png present, i ends at 2.
        while (System.IO.File.Exists(SaveFolder +"/"+ Filename + "_" + i + ".png"))
        {
            i++;
        }

        ScreenCapture.CaptureScreenshot(SaveFolder + "/" + Filename + "_" + i + ".png", SuperSize);
    }
}
