/*
 * Runs UnityEvent sequences as a repeatable generation step. Generate seeds Unity's global Random
 * from a hash of Seed, invokes each GenerateSequences entry in order, then restores the previous
 * random state so other code's random stream is unaffected. GenerateRandom uses a time-based seed
 * for one run and leaves Seed unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
using UnityEngine.Events;
public class ProceduralObject : MonoBehaviour
{
    public string Seed;

    public List<UnityEvent> GenerateSequences = new List<UnityEvent>();
    public List<UnityEvent> CleanupSequences = new List<UnityEvent>();

    public void Generate()
    {
        //Lock state
        Random.State state = Random.state;
        Random.InitState(Seed.GetStableHashCode());

        for (int n = 0; n < GenerateSequences.Count; n++)
        {
            GenerateSequences[n].Invoke();
        }

        Random.state = state;
    }

    public void CleanUp()
    {
        for (int n = 0; n < CleanupSequences.Count; n++)
        {
            CleanupSequences[n].Invoke();
        }
    }

    internal void GenerateRandom()
    {
        string originalSeed = Seed;
        Seed = System.DateTime.Now.ToString();
        Generate();
        Seed = originalSeed;
    }
}
