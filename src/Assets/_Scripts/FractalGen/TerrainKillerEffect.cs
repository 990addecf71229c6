/*
 * Scene marker that carves terrain at its position through the TerrainKiller singleton, scaling
 * its radius by the object's world X scale.
 */
using UnityEngine;

public class TerrainKillerEffect : MonoBehaviour
{
    public float Power;
    public float Radius;

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, Radius * transform.lossyScale.x);
    }

    public void ApplyDestruction()
    {
        if (TerrainKiller.Instance)
        {
            TerrainKiller.Instance.ApplyDestruction(Radius * transform.lossyScale.x, Power, transform.position);
        }
    }
}
