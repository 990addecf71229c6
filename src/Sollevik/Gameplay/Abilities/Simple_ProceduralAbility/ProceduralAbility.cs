/*
 * Maps named modifier values onto fields and the transform of one Target object. Entry objects
 * hold a key, a destination name and a range. ModifyAbility offers every incoming key to every
 * entry and to any IProceduralAbilityEntry component among the children, and matching entries
 * interpolate their stored value. _ApplyEntries then writes the stored values through reflection
 * (float, int and vector fields) and directly onto Target's transform. OnValidate only sets the
 * IsValid flags for the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;
using Sollevik.Utility;
using Sollevik.Utility.Debugging;
using Sollevik.Core.Physics;
using Sollevik.Core.Math;
using Sollevik.Core.Extension;
using Sollevik.Tools;
public class ProceduralAbility : MonoBehaviour, IProceduralAbility
{
    /// <summary>
    /// Holds a float that is interpolated between ModifierValueMinMax.x and .y by the modifier
    /// value for ModifierKey, and is later written to the field named FieldKey.
    /// </summary>
    [System.Serializable]
    public class ProceduralAbilityEntry : IProceduralAbilityEntry
    {
        public string ModifierKey;
        public string FieldKey = "";
        public float ModifierValue;
        public Vector2 ModifierValueMinMax = new Vector2(0, 1);
        public bool IsValid;

        public void ModifyAbility(string key, float modifier)
        {
            // The interpolation is unclamped. With a range of (10, 20), a modifier of 1.5 gives 25
            // and a modifier of -1 gives 0. Without a matching key, the previous ModifierValue
            // stays.
            if (ModifierKey == key)
                ModifierValue = Mathf.LerpUnclamped(ModifierValueMinMax.x, ModifierValueMinMax.y, modifier);
        }
    }

    public ProceduralAbilityEntry[] Entries = new ProceduralAbilityEntry[0];

    /// <summary>
    /// Vector counterpart of the entry above. It interpolates every axis between ModifierMin and
    /// ModifierMax with the same factor.
    /// </summary>
    [System.Serializable]
    public class ProceduralAbilityEntry_Vector3 : IProceduralAbilityEntry
    {
        public string ModifierKey;
        public string FieldKey = "";
        public Vector3 ModifierValue;
        public Vector3 ModifierMin = new Vector3(0, 0, 0);
        public Vector3 ModifierMax = new Vector3(0, 0, 1);
        public bool IsValid;

        public void ModifyAbility(string key, float modifier)
        {
            if (ModifierKey == key)
                ModifierValue = Vector3.LerpUnclamped(ModifierMin, ModifierMax, modifier);
        }
    }
    public ProceduralAbilityEntry_Vector3[] VectorEntries = new ProceduralAbilityEntry_Vector3[0];
    /// <summary>
    /// These reuse the vector entry type, but FieldKey names a transform property instead of a
    /// field.
    /// </summary>
    public ProceduralAbilityEntry_Vector3[] TransformEntries = new ProceduralAbilityEntry_Vector3[0];
    public GameObject Target;
    /// <summary>
    /// This keeps a reference to the caller's dictionary, not a copy.
    /// </summary>
    public Dictionary<string, float> CurrentModifiers;

    public void ModifyAbility(Dictionary<string, float> modifiers)
    {
        CurrentModifiers = modifiers;
        // Inactive children are included, so components such as ProceduralAbility_Enable that have
        // hidden their own object still receive keys.
        IProceduralAbilityEntry[] entries = GetComponentsInChildren<IProceduralAbilityEntry>(true);

        // Every entry sees every key, but only an entry whose key matches updates its value. The
        // fields are written once, after all keys have been offered.
        foreach (var item in modifiers)
        {
            for (int i = 0; i < Entries.Length; i++)
            {
                Entries[i].ModifyAbility(item.Key, item.Value);
            }
            for (int i = 0; i < VectorEntries.Length; i++)
            {
                VectorEntries[i].ModifyAbility(item.Key, item.Value);
            }
            for (int i = 0; i < TransformEntries.Length; i++)
            {
                TransformEntries[i].ModifyAbility(item.Key, item.Value);
            }
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i].ModifyAbility(item.Key, item.Value);
            }
        }
        _ApplyEntries();
    }

    public void _ApplyEntries()
    {
        // With no Target, the interpolated values stay stored and nothing is written.
        if (Target == null)
            return;

        // Each component on Target is checked against each entry. A field present on several
        // components is written on all of them, and when two entries share a FieldKey the later
        // one in the array wins.
        foreach (var item in Target.GetComponents<MonoBehaviour>())
        {
            for (int i = 0; i < Entries.Length; i++)
            {
                var entry = Entries[i];
                FieldInfo modifier = item.GetType().GetField(entry.FieldKey);
                if (modifier != null)
                {
                    // Int fields get the value truncated toward zero. For other fields the float
                    // is passed to SetValue as it is.
                    if (modifier.FieldType == typeof(int))
                        modifier.SetValue(item, (int)entry.ModifierValue);
                    else
                        modifier.SetValue(item, entry.ModifierValue);
                }
            }
            for (int i = 0; i < VectorEntries.Length; i++)
            {
                var entry = VectorEntries[i];
                FieldInfo modifier = item.GetType().GetField(entry.FieldKey);
                if (modifier != null)
                {

                    float x = entry.ModifierValue.x;
                    float y = entry.ModifierValue.y;
                    float z = entry.ModifierValue.z;
                    // A Vector2 field takes x and y only, so z is dropped.
                    if (modifier.FieldType == typeof(Vector3))
                        modifier.SetValue(item, new Vector3(x, y, z));
                    if (modifier.FieldType == typeof(Vector2))
                        modifier.SetValue(item, new Vector2(x,y));
                }
            }

        }
        var target = Target.transform;
        if (target)
        {
        // Keys are matched exactly, so an unknown key is skipped. "localPosition" and
        // "localRotation" are relative to the parent, "Position" and "Rotation" are in world
        // space, and "Scale" sets localScale. Rotations are Euler angles in degrees.
        for (int i = 0; i < TransformEntries.Length; i++)
        {
                var entry = TransformEntries[i];
                float x = entry.ModifierValue.x;
                float y = entry.ModifierValue.y;
                float z = entry.ModifierValue.z;

                if (entry.FieldKey == "localPosition")
                    target.localPosition = new Vector3(x, y, z);

                if (entry.FieldKey == "localRotation")
                    target.localRotation = Quaternion.Euler(new Vector3(x, y, z));


                if (entry.FieldKey == "Scale")
                    target.localScale = new Vector3(x, y, z);


                if (entry.FieldKey == "Position")
                    target.position = new Vector3(x, y, z);


                if (entry.FieldKey == "Rotation")
                    target.rotation = Quaternion.Euler(new Vector3(x, y, z));



            }
        }
    }


    void OnValidate()
    {
        // Every flag is cleared first, so an entry stays invalid unless a check below sets it
        // again.
        for (int i = 0; i < TransformEntries.Length; i++)
        {
            TransformEntries[i].IsValid = false;
        }
        for (int i = 0; i < Entries.Length; i++)
        {
            Entries[i].IsValid = false;
        }
        for (int i = 0; i < VectorEntries.Length; i++)
        {
            VectorEntries[i].IsValid = false;
        }

        // With no Target, every entry stays invalid, including the transform entries.
        if (Target)
        {
            foreach (var item in Target.GetComponents<MonoBehaviour>())
            {
                for (int i = 0; i < Entries.Length; i++)
                {
                    var entry = Entries[i];

                    // A field on any component of Target is enough to mark the entry valid. The
                    // field type is not checked.
                    FieldInfo modifier = item.GetType().GetField(entry.FieldKey);
                    if (modifier != null)
                    {
                        entry.IsValid = true;
                    }
                }
                for (int i = 0; i < VectorEntries.Length; i++)
                {
                    var entry = VectorEntries[i];

                    FieldInfo modifier = item.GetType().GetField(entry.FieldKey);
                    if (modifier != null)
                    {
                        entry.IsValid = true; ;

                    }
                }
                for (int i = 0; i < TransformEntries.Length; i++)
                {
                    // Transform entries are validated only by name, against the five keys handled
                    // in _ApplyEntries.
                    var entry = TransformEntries[i];

                    if (entry.FieldKey == "localPosition")
                    {
                        entry.IsValid = true;

                    }

                    if (entry.FieldKey == "localRotation")
                    {

                        entry.IsValid = true;
                    }


                    if (entry.FieldKey == "Scale")
                    {
                        entry.IsValid = true;

                    }


                    if (entry.FieldKey == "Position")
                    {

                        entry.IsValid = true;
                    }


                    if (entry.FieldKey == "Rotation")
                    {
                        entry.IsValid = true;


                    }


                }
            }

        }

    }
}
