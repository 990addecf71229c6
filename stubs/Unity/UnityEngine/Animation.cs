// Stand-in for the Unity engine (not Unity's code): legacy Animation and AnimationClip, written from Unity's documented behaviour.
// Nothing plays over time (the stand-in keeps the state); SampleAnimation applies the clip's curves to the object at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { keyList.AddRange(keys.OrderBy(k => k.time)); }
        public Keyframe[] keys => keyList.ToArray();
        public int length => keyList.Count;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
        }

        // Cubic Hermite between the two keys around the time; clamped outside the first and last key.
        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            if (time >= keyList[keyList.Count - 1].time) return keyList[keyList.Count - 1].value;
            int i = keyList.FindIndex(k => k.time > time);
            Keyframe a = keyList[i - 1], b = keyList[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

        public bool legacy { get; set; }
        public float length => curves.Count == 0 ? 0f : curves.Max(c => c.curve.length == 0 ? 0f : c.curve.keys[c.curve.length - 1].time);

        /// <summary>
        /// Unity replaces an existing curve for the same property and removes it when curve is
        /// null; this stub appends every call, so a repeated property is set once per entry with
        /// the last winning, and a null curve is kept.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => curves.Add((relativePath, type, propertyName, curve));

        // A property is named as the serialized field ("m_LocalScale.x") or the member ("localScale.x", "alpha").
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var (path, type, property, curve) in curves)
            {
                Transform target = string.IsNullOrEmpty(path) ? go.transform : go.transform.Find(path);
                object component = target == null ? null : type == typeof(GameObject) ? target.gameObject : (object)target.GetComponent(type);
                if (component != null) SetMember(component, property.Split('.'), 0, curve.Evaluate(time));
            }
        }

        static object SetMember(object owner, string[] names, int index, float value)
        {
            string name = names[index].StartsWith("m_") ? char.ToLowerInvariant(names[index][2]) + names[index].Substring(3) : names[index];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;
            var property = owner.GetType().GetProperty(name, flags);
            var field = property == null ? owner.GetType().GetField(name, flags) : null;
            if (property == null && field == null) return owner;
            object current = index == names.Length - 1 ? value : SetMember(property != null ? property.GetValue(owner) : field.GetValue(owner), names, index + 1, value);
            if (current is float f && (property?.PropertyType ?? field.FieldType) == typeof(bool)) current = f > 0.5f;
            if (property != null) property.SetValue(owner, current); else field.SetValue(owner, current);
            return owner;
        }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        /// <summary>
        /// Only held here: in Unity a true value plays the default clip when the object starts, but
        /// nothing here reads it, so isPlaying stays false until Play.
        /// </summary>
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get; private set; }

        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public void Stop() => isPlaying = false;
        public void Rewind() => clip?.SampleAnimation(gameObject, 0f);
    }
}
