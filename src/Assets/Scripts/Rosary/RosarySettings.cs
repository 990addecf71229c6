/// <summary>
/// Static, process-wide prayer settings, a mode, rosary kind, prayer name and Latin flag, shared by
/// any code that reads them.
/// </summary>
public static class RosarySettings
{
    public static RosaryMode PrayingMode;
    public static PrayerObject PrayingObject;
    public static string PrayerName;
    public static bool IsLatin;

    public enum PrayerObject
    {
        StandardRosary,
        SevenPainsRosary
    }

    public enum RosaryMode
    {
        Viewer,
        Prayer
    }
}
