using System.Collections.Generic;

public static class ListExtensions
{
    // Shuffles the list in place (Fisher-Yates) with UnityEngine.Random, so a seeded level shuffles the same way each run.
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
