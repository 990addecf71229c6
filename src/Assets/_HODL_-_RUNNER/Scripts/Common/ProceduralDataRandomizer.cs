/*
 * Assigns random values, by reflection, to public fields on the MonoBehaviours of Target and to
 * its Transform pose, then raises OnRandomized. _RandomizeData does the work, on Start when
 * RandomizeOnStart is set or when other code calls it. It visits each component in GetComponents
 * order, so an entry's targetBehavior is an index into that order and -1 matches every component.
 * Float entries draw from a range or from a list of allowed values, vector entries fill Vector2 or
 * Vector3 fields, and transform entries set one of five pose properties by name. OnValidate only
 * refreshes each entry's IsValid flag for the Inspector.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public class ProceduralDataRandomizer : MonoBehaviour
{
    public bool RandomizeOnStart = true;
    /// <summary>
    /// Each entry names a public field by its exact name; when several matching components have
    /// that field, each one gets its own independent draw.
    /// </summary>
    public DataRandomizerEntry[] Entries = new DataRandomizerEntry[0];
    [System.Serializable]
    public class DataRandomizerEntry
    {
        public string FieldKey = "";
        public Vector2 RandomMinMax = new Vector2(0, 1);
        //A range can have allowable values, these can be picked at random
        public List<float> AllowedValues;
        /// <summary>
        /// Index into the Target.GetComponents&lt;MonoBehaviour&gt;() order, or -1 for every
        /// component.
        /// </summary>
        public int targetBehavior = -1;
        /// <summary>
        /// Written only by OnValidate as an Inspector hint; _RandomizeData does not read it.
        /// </summary>
        public bool IsValid;
    }
    public DataRandomizerEntry_Vector3[] VectorEntries = new DataRandomizerEntry_Vector3[0];
    [System.Serializable]
    public class DataRandomizerEntry_Vector3
    {
        public string FieldKey = "";
        public Vector3 RandomMin = new Vector3(0, 0, 0);
        public Vector3 RandomMax = new Vector3(0, 0, 1);
        public int targetBehavior = -1;
        public bool IsValid;
    }
    /// <summary>
    /// Reuses the vector entry shape, but FieldKey selects a Transform property (localPosition,
    /// localRotation, Scale, Position or Rotation) and targetBehavior is not used.
    /// </summary>
    public DataRandomizerEntry_Vector3[] TransformEntries = new DataRandomizerEntry_Vector3[0];

    public GameObject Target;
    public UnityEvent OnRandomized;

    private void Start()
    {
        if (RandomizeOnStart) _RandomizeData();
    }
    public void _RandomizeData()
    {
        // With no Target nothing is assigned and OnRandomized is not raised.
        if (Target == null) return;
        MonoBehaviour[] components = Target.GetComponents<MonoBehaviour>();
        for (int b = 0; b < components.Length; b++)
        {
            MonoBehaviour targetDeep = components[b];
            //Cycle data entries
            for (int i = 0; i < Entries.Length; i++)
            {
                var entry = Entries[i];
                if (entry.targetBehavior == -1 || entry.targetBehavior == b)
                {
                    FieldInfo info = targetDeep.GetType().GetField(entry.FieldKey);
                    if (info != null)
                    {
                        // Random.Range on floats can return either bound, e.g. (0, 1) yields any
                        // value from 0 to 1 inclusive.
                        float val = Random.Range(entry.RandomMinMax.x, entry.RandomMinMax.y);//Basic random
                        // The integer Random.Range used for the index excludes Count, so each
                        // listed value has equal odds, and the range draw above is discarded.
                        if (entry.AllowedValues != null && entry.AllowedValues.Count > 0)
                        {
                            //Override with allowed values if they exists
                            val = entry.AllowedValues[Random.Range(0, entry.AllowedValues.Count)];
                        }
                        // Conversion follows the field type: strings get the float's text, ints
                        // are truncated toward zero (2.7 becomes 2, -2.7 becomes -2), and every
                        // other field receives a boxed float, so it must accept one for SetValue
                        // to succeed.
                        if (info.FieldType == typeof(string)) info.SetValue(targetDeep, val.ToString()); else
                        if (info.FieldType == typeof(int)) info.SetValue(targetDeep, (int)val); else
                            info.SetValue(targetDeep, val);
                    }
                }
            }
            for (int i = 0; i < VectorEntries.Length; i++)
            {
                var entry = VectorEntries[i];
                if (entry.targetBehavior == -1 || entry.targetBehavior == b)
                {
                    FieldInfo info = targetDeep.GetType().GetField(entry.FieldKey);
                    if (info != null)
                    {
                        // Each axis is drawn independently between the matching components of
                        // RandomMin and RandomMax.
                        var randomX = Random.Range(entry.RandomMin.x, entry.RandomMax.x);
                        var randomY = Random.Range(entry.RandomMin.y, entry.RandomMax.y);
                        var randomZ = Random.Range(entry.RandomMin.z, entry.RandomMax.z);
                        // Only Vector3 and Vector2 fields are written; a Vector2 takes x and y and
                        // drops z, and fields of other types stay unchanged.
                        if (info.FieldType == typeof(Vector3)) info.SetValue(targetDeep, new Vector3(randomX, randomY, randomZ));
                        if (info.FieldType == typeof(Vector2)) info.SetValue(targetDeep, new Vector2(randomX, randomY));
                    }
                }
            }
        }
        //Cycle transform entries
        var trans = Target.transform;
        if (trans)
        {
            //Cycle transform entries
            for (int i = 0; i < TransformEntries.Length; i++)
            {
                var entry = TransformEntries[i];
                // Transform entries apply once to Target itself, outside the component loop; the
                // rotation keys read the drawn vector as Euler angles in degrees, and when keys
                // repeat the last entry wins.
                var randomX = Random.Range(entry.RandomMin.x, entry.RandomMax.x);
                var randomY = Random.Range(entry.RandomMin.y, entry.RandomMax.y);
                var randomZ = Random.Range(entry.RandomMin.z, entry.RandomMax.z);
                if (entry.FieldKey == "localPosition") trans.localPosition = new Vector3(randomX, randomY, randomZ);
                if (entry.FieldKey == "localRotation") trans.localRotation = Quaternion.Euler(new Vector3(randomX, randomY, randomZ));
                if (entry.FieldKey == "Scale") trans.localScale = new Vector3(randomX, randomY, randomZ);
                if (entry.FieldKey == "Position") trans.position = new Vector3(randomX, randomY, randomZ);
                if (entry.FieldKey == "Rotation") trans.rotation = Quaternion.Euler(new Vector3(randomX, randomY, randomZ));
            }
        }
        OnRandomized.Invoke();
    }

    private void OnValidate()
    {
        // Every flag is cleared first, so entries whose key no longer matches anything show as
        // invalid.
        for (int i = 0; i < TransformEntries.Length; i++)
        {
            var entry = TransformEntries[i];
            entry.IsValid = false;
        }
        for (int i = 0; i < Entries.Length; i++)
        {
            var entry = Entries[i];
            entry.IsValid = false;
        }
        for (int i = 0; i < VectorEntries.Length; i++)
        {
            var entry = VectorEntries[i];
            entry.IsValid = false;
        }
        if (Target)
        {
            var components = Target.GetComponents<MonoBehaviour>();
            for (int b = 0; b < components.Length; b++)
            {
                MonoBehaviour targetDeep = components[b];
                //Cycle data entries
                for (int i = 0; i < Entries.Length; i++)
                {
                    var entry = Entries[i];
                    // Validity ignores targetBehavior: an entry counts as valid if any component
                    // on Target has the field.
                    FieldInfo info = targetDeep.GetType().GetField(entry.FieldKey);
                    if (info != null)
                    {
                        entry.IsValid = true;
                    }
                }
                for (int i = 0; i < VectorEntries.Length; i++)
                {
                    var entry = VectorEntries[i];
                    FieldInfo info = targetDeep.GetType().GetField(entry.FieldKey);
                    if (info != null)
                    {
                        entry.IsValid = true;
                    }
                }
                //Cycle transform entries
                for (int i = 0; i < TransformEntries.Length; i++)
                {
                    var entry = TransformEntries[i];
                    // Transform keys are compared case-sensitively against the same five names
                    // that _RandomizeData handles.
                    if (entry.FieldKey == "localPosition") entry.IsValid = true;
                    if (entry.FieldKey == "localRotation") entry.IsValid = true;
                    if (entry.FieldKey == "Scale") entry.IsValid = true;
                    if (entry.FieldKey == "Position") entry.IsValid = true;
                    if (entry.FieldKey == "Rotation") entry.IsValid = true;
                }
            }
        }
    }
}
