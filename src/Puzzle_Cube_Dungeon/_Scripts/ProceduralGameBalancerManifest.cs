/*
 * Asset data mapping an object classifier to the health that ProceduralGameBalancer assigns to
 * objects of that class.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralGameBalancerManifest : ScriptableObject
{
    [System.Serializable]
    public class ProceduralGameBalancerEntry
    {
        public GameobjectData.ObjectClassifier Classifier;
        public int NewHealth;
    }

    public List<ProceduralGameBalancerEntry> BalanceEntries;
}
