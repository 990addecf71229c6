/*
 * Base level element that records the objects it spawns in CreatedObjects and removes them in
 * cleanContent, destroying them at once in edit mode and deferred in play mode. Its range,
 * vertical and density fields are only drawn as gizmos here; derived elements use them when
 * generating.
 */
using Sollevik.CrystalGenerator;
using Sollevik.Utility;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// This is a base for level elements. they take up space and generate content.
/// </summary>
public class HODLLevelElement : ProceduralLevelElement
{
    /// <summary>
    /// Not serialized, so the list only tracks objects spawned in the current session.
    /// </summary>
    [NonSerialized]
    public List<GameObject> CreatedObjects = new List<GameObject>();

    public HODLLevelElementPositioning PositioningAlgorithm;
    public float RangeMin;
    public float RangeMax;
    public float VerticalMin;
    public float VerticalMax;
    public float DensityMin;
    public float DensityMax;
    public override IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.None; } }


    /// <summary>
    /// The default returns an empty list; derived elements supply their own prefabs.
    /// </summary>
    public virtual List<GameObject> GetPrefabs()
    {
        return new List<GameObject>() { };
    }





    /// <summary>
    /// Draws the horizontal extent along the local right axis at heights 0, VerticalMin and
    /// VerticalMax: yellow from the origin to RangeMin, red from RangeMin to RangeMax.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        //Visualize the size a bit
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + transform.right * RangeMin);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + transform.right * RangeMin, transform.position + transform.right * RangeMax);

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position + transform.up * VerticalMin, transform.position + transform.right * RangeMin + transform.up * VerticalMin);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + transform.right * RangeMin + transform.up * VerticalMin, transform.position + transform.right * RangeMax + transform.up * VerticalMin);

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position + transform.up * VerticalMax, transform.position + transform.right * RangeMin + transform.up * VerticalMax);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + transform.right * RangeMin + transform.up * VerticalMax, transform.position + transform.right * RangeMax + transform.up * VerticalMax);

    }

    /// <summary>
    /// Destroy is deferred and only allowed in play mode, so edit mode uses DestroyImmediate. The
    /// list is cleared afterwards so a later cleanup does not revisit the same objects.
    /// </summary>
    protected override void cleanContent()
    {
        for (int i = 0; i < CreatedObjects.Count; i++)
        {
            if (Application.isPlaying)
                Destroy(CreatedObjects[i].gameObject);
            else
                DestroyImmediate(CreatedObjects[i].gameObject);
        }
        CreatedObjects.Clear();
    }
}
