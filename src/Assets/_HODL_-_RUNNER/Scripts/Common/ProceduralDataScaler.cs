/*
 * Drives a normalized Value and maps it onto many targets at once: this transform's scale, public
 * float or vector fields found by reflection, light range and intensity, child scale entries,
 * object visibility, particle emission, and audio volume and pitch. While Active, FixedUpdate
 * applies the current Value, then moves it by GrowSpeed and clamps it to 0..1, raising OnMin and
 * OnMax at the ends; Pulse mode reverses direction at each end instead of stopping. Grow, Shrink,
 * SetSpeed and Activate steer it from events, SetScale sets Value directly, and OnValidate and
 * OnDrawGizmosSelected preview the mapping in the editor.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Jobs;
using UnityEngine.UIElements;
using UnityEngine.Rendering.VirtualTexturing;
using UnityEngine.Events;

public class ProceduralDataScaler : MonoBehaviour
{
    /// <summary>
    /// Edge-trigger flags for non-pulse mode: true means the end event was already raised for the
    /// current stay at that end, so starting true suppresses events until Value leaves the end or
    /// Grow or Shrink clears them.
    /// </summary>
    bool isMin = true;
    bool isMax = true;
    public Vector3 StartScale;
    public Vector3 EndScale;
    public bool Active;
    public float Value;
    /// <summary>
    /// Added to Value once per fixed step and not scaled by time: 0.02 takes 50 steps to go from 0
    /// to 1. The sign gives the direction.
    /// </summary>
    public float GrowSpeed;
    public bool Pulse;
    public UnityEvent OnMin;  
    public UnityEvent OnMax;

    public DataScaleEntry[] FloatEntries = new DataScaleEntry[0];
    [System.Serializable]
    public class DataScaleEntry
    {
        public MonoBehaviour Target;
        public string FieldKey = "";
        public Vector2 ScaleMinMax = new Vector2(0, 1);
        public bool IsValid;
    }
    public DataScaleEntry_Vector3[] VectorEntries = new DataScaleEntry_Vector3[0];
    [System.Serializable]
    public class DataScaleEntry_Vector3
    {
        public MonoBehaviour Target;
        public string FieldKey = "";
        public Vector3 ScaleMin = new Vector3(0, 0, 0);
        public Vector3 ScaleMax = new Vector3(0, 0, 1);
        public bool IsValid;
    }
    public LightScaleEntry[] LightEntries = new LightScaleEntry[0];
    [System.Serializable]
    public class LightScaleEntry
    {
        public Light Target;
        public Vector2 RangeMinMax = new Vector2(0, 1);
        public Vector2 IntensityMinMax = new Vector2(0, 1);
    }
    public ObjectScaleEntry[] ObjectEntries = new ObjectScaleEntry[0];
    [System.Serializable]
    public class ObjectScaleEntry
    {
        public GameObject ObjectToControl;
        public Vector2 RequiredForEnableMinMax = new Vector2(0.9f, 1);
    }
    public ParticleSystemEntry[] ParticleEntries = new ParticleSystemEntry[0];
    [System.Serializable]
    public class ParticleSystemEntry
    {
        public AnimationCurve ValueCurve;
        public ParticleSystem Target;
        public float EmissionMultiplier = 1;
    }
    public AudioEntry[] AudioEntries = new AudioEntry[0];
    [System.Serializable]
    public class AudioEntry
    {
        public AnimationCurve ValueCurve;
        public AudioSource Target;
        public Vector2 VolumeMinMax = new Vector2(0, 1);
        public Vector2 PitchMinMax = new Vector2(1, 1);
    }
    /// <summary>
    /// Filled from this object and its children, inactive ones included, in Start and
    /// OnDrawGizmosSelected; it stays empty until then.
    /// </summary>
    ProceduralDataScaler_ScaleEntry[] ScaleEntries = new ProceduralDataScaler_ScaleEntry[0];
    private void OnDrawGizmosSelected()
    {
        ScaleEntries = this.GetComponentsInChildren<ProceduralDataScaler_ScaleEntry>(true);
        // Previewing in the Scene view writes the real scale and targets, so the selected object
        // shows the result for the current Value.
        transform.localScale = Vector3.LerpUnclamped(StartScale, EndScale, Value);
        SetDataValues(Value);
    }
    private void Start()
    {
        ScaleEntries = this.GetComponentsInChildren<ProceduralDataScaler_ScaleEntry>(true);
        SetDataValues(Value);
    }

    private void FixedUpdate()
    {
        if (!Active) return;
        // The current Value is applied before stepping, so the targets trail the stored Value by
        // one fixed step.
        SetDataValues(Value);
        Value += GrowSpeed;
        // Clamp returns the exact bound, which lets the equality checks below detect the ends.
        Value = Mathf.Clamp(Value, 0, 1);
        if (Pulse)
        {
            // Reversing on arrival makes the value bounce between 0 and 1, raising the matching
            // event each time it lands on an end.
            if (Value == 1)
            {
                OnMax.Invoke();
                GrowSpeed = GrowSpeed * -1;
            }
            if(Value == 0)
            {
                OnMin.Invoke();
                GrowSpeed = GrowSpeed * -1;
            }
        }
        else
        {
            // Each end event fires once on arrival; the flags re-arm only after Value sits
            // strictly between 0 and 1 in a later step.
            if(!isMin)
            {
                if (Value == 0)
                {
                    isMin = true;
                    OnMin.Invoke();
                }
            }
            if (!isMax)
            {
                if (Value == 1)
                {
                    isMax = true;
                    OnMax.Invoke();
                }
            }
            if(Value != 0 && Value != 1)
            {
                isMin = false;
                isMax = false;
            }
        }

    }
    /// <summary>
    /// Every mapping reads the Value field, so SetScale assigns it before calling. All lerps are
    /// unclamped, so a Value outside 0..1 extrapolates: StartScale (1,1,1), EndScale (3,3,3) and
    /// Value 1.5 give (4,4,4).
    /// </summary>
    void SetDataValues(float scale)
    {
        transform.localScale = Vector3.LerpUnclamped(StartScale, EndScale, Value);
        for (int i = 0; i < FloatEntries.Length; i++)
        {
            var t = FloatEntries[i];
            if (t.Target)
            {
                MonoBehaviour targetDeep = t.Target;
                FieldInfo info = targetDeep.GetType().GetField(t.FieldKey);
                if (info != null)
                {
                    var lerp = Mathf.LerpUnclamped(t.ScaleMinMax.x, t.ScaleMinMax.y, Value);
                    // int fields receive the lerp truncated toward zero; any other field type is
                    // given a boxed float.
                    if (info.FieldType == typeof(int)) info.SetValue(targetDeep, (int)lerp); else
                        info.SetValue(targetDeep, lerp);
                }
            }
        }
        for (int i = 0; i < LightEntries.Length; i++)
        {
            var t = LightEntries[i];
            if (t.Target)
            {
                Light targetDeep = t.Target;
                if (targetDeep)
                {
                    targetDeep.range = Mathf.LerpUnclamped(t.RangeMinMax.x, t.RangeMinMax.y, Value);
                    targetDeep.intensity = Mathf.LerpUnclamped(t.IntensityMinMax.x, t.IntensityMinMax.y, Value);
                }
            }
        }
        for (int i = 0; i < VectorEntries.Length; i++)
        {
            var t = VectorEntries[i];
            if (t.Target)
            {
                MonoBehaviour targetDeep = t.Target;
                FieldInfo info = targetDeep.GetType().GetField(t.FieldKey);
                if (info != null)
                {
                    var entryVal = Vector3.LerpUnclamped(t.ScaleMin, t.ScaleMax, Value); // the entry's own range
                    if (info.FieldType == typeof(Vector3)) info.SetValue(targetDeep, entryVal);
                    if (info.FieldType == typeof(Vector2)) info.SetValue(targetDeep, new Vector2(entryVal.x, entryVal.y));
                }
            }
        }

        for (int i = 0; i < ScaleEntries.Length; i++)
        {
            ScaleEntries[i].transform.localScale = Vector3.LerpUnclamped(ScaleEntries[i].ScaleMin, ScaleEntries[i].ScaleMax, Value);
        }
        for (int i = 0; i < ObjectEntries.Length; i++)
        {
            var t = ObjectEntries[i];
            // Both bounds are exclusive: with the default (0.9, 1) the object shows at 0.95 but is
            // hidden at exactly 0.9 and at exactly 1.
            var show = Value > t.RequiredForEnableMinMax.x && Value < t.RequiredForEnableMinMax.y;
            t.ObjectToControl.SetActive(show);
        }
        for (int i = 0; i < ParticleEntries.Length; i++)
        {
            var t = ParticleEntries[i];
            var curveValue = t.ValueCurve.Evaluate(Value);
            // The emission module is a handle onto the particle system, so setting its multiplier
            // takes effect without assigning the module back.
            var emissionModule = t.Target.emission;
            emissionModule.rateOverTimeMultiplier = curveValue * t.EmissionMultiplier;
        }
        for (int i = 0; i < AudioEntries.Length; i++)
        {
            var t = AudioEntries[i];
            // The curve reshapes Value before both lerps, so volume and pitch can follow a
            // non-linear response.
            var curveValue = t.ValueCurve.Evaluate(Value);
            t.Target.volume = Mathf.LerpUnclamped(t.VolumeMinMax.x, t.VolumeMinMax.y, curveValue);
            t.Target.pitch = Mathf.LerpUnclamped(t.PitchMinMax.x, t.PitchMinMax.y, curveValue);
        }
    }
    public void SetScale(float scale)
    {
        Value = scale;
        SetDataValues(scale);
    }
    public void Activate(bool state)
    {
        Active = state;
    }
    public void Grow()
    {
        // Forces a positive direction and re-arms OnMax unless Value already sits at 1, so the
        // event fires on arrival but not twice.
        GrowSpeed = Mathf.Abs(GrowSpeed);
        Active = true;
        if (Value != 1) isMax = false;
    }
    public void Shrink()
    {
        GrowSpeed = -Mathf.Abs(GrowSpeed);
        Active = true;
        if (Value != 0) isMin = false;
    }
    public void SetSpeed(float speed)
    {
        // Keeps the current direction and replaces only the magnitude; a GrowSpeed of exactly 0
        // counts as shrinking, so it becomes -speed.
        if (GrowSpeed > 0) GrowSpeed = speed;
        else
            GrowSpeed = -speed;
    }
    /// <summary>
    /// Refreshes the Inspector validity flags and previews the lights; entries without a Target
    /// keep their previous flag.
    /// </summary>
    private void OnValidate()
    {

        for (int i = 0; i < FloatEntries.Length; i++)
        {
            var t = FloatEntries[i];
            if (t.Target)
            {
                MonoBehaviour targetDeep = t.Target;
                FieldInfo info = targetDeep.GetType().GetField(t.FieldKey);
                t.IsValid = info != null;
            }
        }
        for (int i = 0; i < LightEntries.Length; i++)
        {
            var t = LightEntries[i];
            if (t.Target)
            {
                Light targetDeep = t.Target;
                if (targetDeep)
                {
                    targetDeep.range = Mathf.LerpUnclamped(t.RangeMinMax.x, t.RangeMinMax.y, Value);
                    targetDeep.intensity = Mathf.LerpUnclamped(t.IntensityMinMax.x, t.IntensityMinMax.y, Value);
                }
            }
        }
        for (int i = 0; i < VectorEntries.Length; i++)
        {
            var t = VectorEntries[i];
            if (t.Target)
            {
                MonoBehaviour targetDeep = t.Target;
                FieldInfo info = targetDeep.GetType().GetField(t.FieldKey);
                if (info != null)
                {
                    // Vector entries count as valid only when the field exists and is a Vector2 or
                    // Vector3, the two types that SetDataValues writes.
                    t.IsValid = false;
                    if (info.FieldType == typeof(Vector3)) t.IsValid = true;
                    if (info.FieldType == typeof(Vector2)) t.IsValid = true;
                }
            }
        }
    }
}
