// Stand-in for the Unity engine (not Unity's code): Screen, Resolution, QualitySettings, Cursor and ScreenCapture, written from Unity's documented behaviour.
// The screen is a fixed desktop display (1920x1080 at 96 dpi, 60 Hz, full screen, landscape); nothing is rendered.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0.0 : (double)numerator / denominator;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public RefreshRate refreshRateRatio { get; set; }
    }

    public static class Screen
    {
        // The desktop display's full-screen modes, lowest to highest, all at 60 Hz.
        static readonly (int w, int h)[] modes =
        {
            (640, 480), (800, 600), (1024, 768), (1280, 720), (1280, 800), (1280, 1024), (1366, 768),
            (1440, 900), (1600, 900), (1680, 1050), (1920, 1080)
        };

        static ScreenOrientation current;

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static float dpi { get; private set; }
        public static bool fullScreen { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }

        public static Resolution[] resolutions =>
            modes.Select(m => new Resolution { width = m.w, height = m.h, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } }).ToArray();

        static Screen() => Reset();

        // Reading gives the orientation the screen is in, never AutoRotation. Turning between portrait and landscape swaps
        // width and height, as a device's screen does. AutoRotation keeps the present orientation if it is allowed (the
        // stand-in's device is held still), else turns to the first allowed one.
        public static ScreenOrientation orientation
        {
            get => current;
            set
            {
                if (value == ScreenOrientation.AutoRotation)
                {
                    var allowed = new[] { ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight }
                        .Where(Allowed).ToList();
                    if (allowed.Count == 0 || allowed.Contains(current)) return;
                    value = allowed[0];
                }
                if (value < ScreenOrientation.Portrait || value > ScreenOrientation.LandscapeRight) return;
                if (IsPortrait(value) != IsPortrait(current)) (width, height) = (height, width);
                current = value;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) return;
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        /// <summary>The stand-in's own: makes the screen a device's display of this size in pixels and density (a phone, a
        /// tablet); its orientation follows from the size (portrait when taller than wide).</summary>
        public static void SetDevice(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
            current = height > width ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
        }

        static bool IsPortrait(ScreenOrientation o) => o == ScreenOrientation.Portrait || o == ScreenOrientation.PortraitUpsideDown;

        static bool Allowed(ScreenOrientation o) => o switch
        {
            ScreenOrientation.Portrait => autorotateToPortrait,
            ScreenOrientation.PortraitUpsideDown => autorotateToPortraitUpsideDown,
            ScreenOrientation.LandscapeLeft => autorotateToLandscapeLeft,
            _ => autorotateToLandscapeRight
        };

        internal static void Reset()
        {
            width = 1920; height = 1080; dpi = 96f; fullScreen = true; current = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }

    public static class QualitySettings
    {
        static int msaa;

        // MSAA sample count: 0, 2, 4 or 8; any other value falls to the greatest valid count below it.
        public static int antiAliasing
        {
            get => msaa;
            set => msaa = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 0;
        }

        internal static void Reset() => msaa = 0;
    }

    public static class Cursor
    {
        /// <summary>The stand-in's own: the cursor set last (null is the system's default cursor), its hotspot and mode.</summary>
        public static Texture2D currentTexture { get; private set; }
        public static Vector2 currentHotspot { get; private set; }
        public static CursorMode currentMode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            currentTexture = texture;
            currentHotspot = hotspot;
            currentMode = cursorMode;
        }

        internal static void Reset() => SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);

        // Nothing is rendered: the file is a blank PNG of the screen's size times superSize, written at once to the path as given.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Math.Max(1, superSize);
            try { File.WriteAllBytes(filename, new Texture2D(Screen.width * scale, Screen.height * scale).EncodeToPNG()); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Debug.LogError("Failed to store screen shot (" + filename + "): " + e.Message);
            }
        }
    }
}
