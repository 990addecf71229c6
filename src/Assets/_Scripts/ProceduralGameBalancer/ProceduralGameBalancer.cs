/*
 * Overrides object health from a manifest keyed by classifier. Awake publishes the static
 * Instance, and Start builds the lookup, where a later manifest entry with the same classifier
 * replaces an earlier one. RebalanceObject skips unclassified objects and classes without an
 * entry; otherwise it sets max health and refills current health to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralGameBalancer : MonoBehaviour
{
    [SerializeField]
    ProceduralGameBalancerManifest BalancingManifest;
    Dictionary<GameobjectData.ObjectClassifier, ProceduralGameBalancerManifest.ProceduralGameBalancerEntry> BalanceEntries;

    public static ProceduralGameBalancer Instance;

    public void Start()
    {
        BalanceEntries = new Dictionary<GameobjectData.ObjectClassifier, ProceduralGameBalancerManifest.ProceduralGameBalancerEntry>();
        for (int i = 0; i < BalancingManifest.BalanceEntries.Count; i++)
        {
            BalanceEntries[BalancingManifest.BalanceEntries[i].Classifier] = BalancingManifest.BalanceEntries[i];
        }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Depends on Start having built BalanceEntries, which is null until then.
    /// </summary>
    public void RebalanceObject(ProceduralGameBalancerTarget obj)
    {
        var gameobjectdata = obj.data;
        if (gameobjectdata.Classifier == GameobjectData.ObjectClassifier.None)
        {
            return;
        }

        ProceduralGameBalancerManifest.ProceduralGameBalancerEntry bal;
        if (BalanceEntries.TryGetValue(gameobjectdata.Classifier, out bal))
        {
            gameobjectdata.MaxHealth = bal.NewHealth;
            gameobjectdata.Health = gameobjectdata.MaxHealth;
        }
    }
}
