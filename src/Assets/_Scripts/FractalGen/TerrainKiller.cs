/*
 * Carves holes in generated terrain at a world position. Start registers the singleton and
 * collects every voxel and metaball generator under TerrainRoot. ApplyDestruction then spawns one
 * metaball destroyer per metaball engine and runs the voxel modifier once per voxel engine. Radius
 * and power pass through separate multipliers for the two terrain kinds.
 */
using Sollevik.Metaball;
using Sollevik.VoxelGen;
using Sollevik.VoxelGen.Modify;
using System.Collections.Generic;
using UnityEngine;

public class TerrainKiller : MonoBehaviour
{
    public Transform TerrainRoot;
    public VoxelGenerator[] VoxelEngines;
    public MetaballGenerator[] MetaBallEngines;

    public MetaBall_GameObject MetaballDestroyer;
    public VoxelModifier_V2 VoxelDestroyer;


    public float MetaPowerMultiplier = 1;
    public float MetaRadiusMultiplier = 1;
    public float VoxelPowerMultiplier = 1;
    public float VoxelRadiusMultiplier = 1;



    static TerrainKiller instance;
    /// <summary>
    /// Lazily resolves the singleton by running Start on the scene's TerrainKiller when none has
    /// started yet, so other objects can call it before its own Start runs.
    /// </summary>
    public static TerrainKiller Instance
    {
        get
        {
            if (instance == null)
            {
                FindObjectOfType<TerrainKiller>().Start();
            }
            return instance;
        }
    }

    void Start()
    {
        instance = this;
        // Overwrites any arrays assigned in the inspector with the generators currently found
        // under TerrainRoot.
        VoxelEngines = TerrainRoot.GetComponentsInChildren<VoxelGenerator>();
        MetaBallEngines = TerrainRoot.GetComponentsInChildren<MetaballGenerator>();
        if (VoxelDestroyer)
        {
            // The modifier gets its own list copy of the voxel engines as targets it always
            // affects.
            VoxelDestroyer.TargetingModule.AlwaysModify = new List<VoxelGenerator>(VoxelEngines);
        }
    }

    /// <summary>
    /// Each metaball copy is parented under its engine's MetaObjectsRoot and enabled there, so each
    /// metaball engine receives its own destroyer.
    /// </summary>
    public void ApplyDestruction(float radius, float power, Vector3 worldPosition)
    {
        if (MetaballDestroyer)
        {
            for (int i = 0; i < MetaBallEngines.Length; i++)
            {
                var Ball = Instantiate(MetaballDestroyer, worldPosition, Quaternion.identity);
                Ball.Radius = radius * MetaRadiusMultiplier;
                Ball.InitialValue = power * MetaPowerMultiplier;
                Ball.generator = MetaBallEngines[i];
                Ball.transform.SetParent(MetaBallEngines[i].MetaObjectsRoot);
                MetaBallEngines[i].EnableMetaObject(Ball);
            }
        }
        if (VoxelDestroyer)
        {
            // The voxel shape must be a VoxelShape_Sphere for the radius to be set.
            for (int i = 0; i < VoxelEngines.Length; i++)
            {
                (VoxelDestroyer.ShapeModule.VoxelShape as VoxelShape_Sphere).Radius = radius * VoxelRadiusMultiplier;
                // Opacity is clamped to 0..1, so a power of 255 with multiplier 1 gives full
                // opacity 1, and a negative product gives 0.
                VoxelDestroyer.Opacity = Mathf.Clamp(power * VoxelPowerMultiplier, 0, 1);
                VoxelDestroyer.ApplyVoxelModifier(worldPosition);
            }
        }
    }

    /// <summary>
    /// Applies only the voxel part, with the same radius and opacity scaling as ApplyDestruction.
    /// </summary>
    public void ApplyVoxelDestruction(float radius, float power, Vector3 worldPosition, VoxelGenerator generator)
    {
        (VoxelDestroyer.ShapeModule.VoxelShape as VoxelShape_Sphere).Radius = radius * VoxelRadiusMultiplier;
        VoxelDestroyer.Opacity = Mathf.Clamp(power * VoxelPowerMultiplier, 0, 1);
        VoxelDestroyer.ApplyVoxelModifier(worldPosition);
    }

}
