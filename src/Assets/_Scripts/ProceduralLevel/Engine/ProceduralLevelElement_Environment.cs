/*
 * Sets lighting, fog and reflections from a single random value in 0..1. Each light's intensity
 * and color, the fog color, a fog background material and a reflection probe intensity are all
 * sampled at that same value, so the whole look moves together. It implements the element
 * interface directly, with no child walk and no cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralLevelElement_Environment : MonoBehaviour, IProceduralLevelElement
{
    [System.Serializable]
    public class LightEntry
    {
        public Light AffectedLight;
        public Gradient ColorGradient;
        public Vector2 IntensityMinMax;
    }

    [Range(0, 1)]
    public float EnvironmentValue;
    public LightEntry[] LightEntries;
    public Gradient FogGradient;
    public Material FogBackgroundMaterial;
    public ReflectionProbe EnvironmentProbe;
    public Vector2 ReflectionIntensityMinMax;

    public IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.None; } }
    public void CleanUp()
    {
    }

    public void DebugGenerate(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        EnvironmentValue = UnityEngine.Random.value;
        CalculateEnvironment();
    }

    public IEnumerator GenerateLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        EnvironmentValue = UnityEngine.Random.value;
        CalculateEnvironment();
        yield return new WaitForFixedUpdate();
    }

    public IEnumerator FinalizeLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        yield return new WaitForFixedUpdate();
    }

    public string GeneratorMessage()
    {
        return "Generating dimension";
    }

    /// <summary>
    /// Every entry that has a light assigned is interpolated, so IntensityMinMax (0.5, 2) at value
    /// 0.5 gives intensity 1.25. FogGradient, FogBackgroundMaterial and EnvironmentProbe must all
    /// be assigned.
    /// </summary>
    public void CalculateEnvironment()
    {
        foreach (var entry in LightEntries)
        {
            if (entry.AffectedLight != null)
            {
                entry.AffectedLight.intensity = Mathf.Lerp(entry.IntensityMinMax.x, entry.IntensityMinMax.y, EnvironmentValue);
                entry.AffectedLight.color = entry.ColorGradient.Evaluate(EnvironmentValue);
            }
        }
        // Fog is switched on unconditionally, whatever the scene's render settings were.
        RenderSettings.fog = true;

        RenderSettings.fogColor = FogGradient.Evaluate(EnvironmentValue);
        // The background material takes the fog color so it shows the same tint as the fog.
        FogBackgroundMaterial.SetColor("_Color", RenderSettings.fogColor);

        EnvironmentProbe.intensity = Mathf.Lerp(ReflectionIntensityMinMax.x, ReflectionIntensityMinMax.y, EnvironmentValue);
    }
}
