/*
 * Spawns a prefab through the base spawn point and then customises the new object. The steps are:
 * copy this object's layer onto it, optionally give it an owner, randomise its rotation and
 * uniform scale, optionally unparent it, push it with a random force, and move it to an AI target
 * or the camera centre. Last, it offsets it and hands the accumulated modifier table, including
 * CHARGE, to every IProceduralAbility inside it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Sollevik.Utility;
using Sollevik.Utility.Debugging;
using DesignPattern;
using Sollevik.Core.Physics;
using Sollevik.Core.Math;
using Sollevik.Core.Extension;
using Sollevik.Tools;
using Sollevik.Core.Variables;

public class SpawnPoint_Spell : SpawnPoint, IProceduralAbility
{
    public float CHARGE = 1;
    public enum PositionOffsetMode { Absolute, Relative}

    public Vector3 Position_Min;
    public Vector3 Position_Max;
    public PositionOffsetMode PositionMode;

    public Vector3 Orientation_Min;
    public Vector3 Orientation_Max;

    public Vector3 Force_Min;
    public Vector3 Force_Max;
    public ForceMode Force;
    public bool RotateToForce = false;
    public float ScaleMin;
    public float ScaleMax;

    public bool NoParent;
    public bool WorldSpaceOrientation;

    public bool DefineOwner;
    /// <summary>
    /// Persists across spawns. Keys are added or overwritten, never removed.
    /// </summary>
    Dictionary<string, float> abilityModifiers = new Dictionary<string, float>();

    public bool MoveToTarget = false;
    public bool MoveToCenter = false;


    /// <summary>
    /// Merges the incoming values into the stored table. Later values for the same key replace
    /// earlier ones.
    /// </summary>
    public void ModifyAbility(Dictionary<string, float> modifiers)
    {
        foreach (var item in modifiers)
        {
            abilityModifiers[item.Key] = item.Value;
        }
    }

    public override GameObject SpawnObject(GameObject prefab)
    {
        if (prefab == null)
            return null;

        GameObject spawn = base.SpawnObject(prefab);

        // Every child, including inactive ones, is given this spawner's layer.
        var childTransforms = spawn.GetComponentsInChildren<Transform>(true);

        foreach (var item in childTransforms)
        {
            item.gameObject.layer = gameObject.layer;
        }

        // The owner is searched from this spawner upward, not on the spawned object.
        GameobjectData owner = GetComponentInParent<GameobjectData>();
        if (owner && DefineOwner)
        {
            var ownables = spawn.GetComponentsInChildren<IOwnable>();
            foreach (var item in ownables)
            {
                item.Owner = owner;
            }
        }

        Vector3 randomRotation = MathUtilities.RandomVector(Orientation_Min, Orientation_Max);
        // The random Euler angles are applied on top of this spawner's rotation.
        // WorldSpaceOrientation below replaces that with the raw angles.
        spawn.transform.rotation = transform.rotation * Quaternion.Euler(randomRotation);
        spawn.transform.localScale = Vector3.one * UnityEngine.Random.Range(ScaleMin, ScaleMax);

        if (NoParent)
        {
            spawn.transform.SetParent(null);
            spawn.transform.localScale = Vector3.one * UnityEngine.Random.Range(ScaleMin, ScaleMax);
            if (WorldSpaceOrientation)
                spawn.transform.rotation = Quaternion.Euler(randomRotation);
        }


        // The force is sampled in the spawn's local axes and converted to world space, so it
        // depends on the rotation set above.
        var rigidbody = spawn.GetComponent<Rigidbody>();
        if (rigidbody)
        {

            Vector3 randomForce = MathUtilities.RandomVector(Force_Min, Force_Max);
            randomForce = spawn.transform.TransformDirection(randomForce);

            rigidbody.AddForce(randomForce, Force);

            // The angle comes from the force's x and y only. A force of (1, 1, z) gives 45 degrees
            // about Z, which then replaces the earlier rotation, combined with the random angles.
            if (RotateToForce)
            {
                Vector2 difference = new Vector2(randomForce.x, randomForce.y);
                float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
                Quaternion rotation = Quaternion.Euler(0, 0, rotationZ);
                rigidbody.transform.rotation = rotation * Quaternion.Euler(randomRotation);
            }
        }

        // The spawner looks for an EnemyAI on itself or a parent. Nothing moves if there is none
        // or it has no target.
        if (MoveToTarget)
        {
            EnemyAI ai = GetComponentInParent<EnemyAI>();    
            if(ai && ai._Target)
            {
                spawn.transform.position = ai._Target.transform.position;

            }
        }

        if (MoveToCenter)
        {
            // The spawn takes the main camera's x and y but keeps its own z.
            Vector3 center = Camera.main.transform.position;
            center.z = spawn.transform.position.z;
            spawn.transform.position = center;
        }
            

        Vector3 randomPosition = MathUtilities.RandomVector(Position_Min, Position_Max);

        switch (PositionMode)
        {
            case PositionOffsetMode.Absolute:
                // The offset is applied along the spawn's own axes, after any target or centre
                // move.
                spawn.transform.Translate(randomPosition, Space.Self);
                break;
            case PositionOffsetMode.Relative:
                break;
           default:
                break;
        }


            var abilities = spawn.GetComponentsInChildren<IProceduralAbility>(true);
            // The CHARGE key is overwritten with this spawner's value on every spawn, so it
            // replaces any CHARGE that came from ModifyAbility.
            abilityModifiers["CHARGE"] = CHARGE;
            for (int i = 0; i < abilities.Length; i++)
            {
                abilities[i].ModifyAbility(abilityModifiers);
            }



        return spawn;
    }
}
