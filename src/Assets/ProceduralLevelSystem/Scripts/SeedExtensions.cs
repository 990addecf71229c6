public static class SeedExtensions
{
    /// <summary>
    /// A hash of the seed text that is the same in every run (string.GetHashCode differs from run to run on .NET),
    /// so that the same seed gives the same level.
    /// </summary>
    public static int GetStableHashCode(this string seed)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in seed)
                hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
    }
}
