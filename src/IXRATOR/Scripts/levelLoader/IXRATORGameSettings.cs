public class IXRATORGameSettings
{
    public enum PCGQuality
    {
        Low,
        Medium,
        High
    }
}
