// Stand-in for the Unity engine (not Unity's code): UnityEngine.Object, written from Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object an ID from a counter and treats a destroyed object as equal to null, both
    /// in == and in bool tests. Instantiate copies a GameObject tree with its components, a
    /// ScriptableObject through its serialized fields, or another asset through Duplicate. The
    /// serializer rules below choose which fields are copied, and they redirect each copied
    /// reference to a cloned object onto its copy.
    /// </summary>
    public class Object
    {
        static int nextInstanceID = 1;
        readonly int instanceID = nextInstanceID++;
        internal bool destroyed;

        public virtual string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceID;

        // A copy of an asset (a mesh, a material) for Instantiate.
        internal virtual Object Duplicate() => throw new ArgumentException("The Object you want to instantiate can't be copied.");
        public override int GetHashCode() => instanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) EngineLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, so an asset is destroyed like any other object.
        /// Unity instead refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.sceneData = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            EngineLoop.LiveObjects.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => typeof(T) == typeof(GameObject) ? new Object[] { g } : g.components.Where<Object>(c => !c.destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)).ToArray())
                .OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Copy(original, parent, false, t => { t.position = position; t.rotation = rotation; });
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Copy(original, parent, instantiateInWorldSpace, null);
        }

        public static Object Instantiate(Object original) => Instantiate<Object>(original);

        static T Copy<T>(T original, Transform parent, bool worldSpace, Action<Transform> place) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var map = new Dictionary<object, object>();
                Serialization.CopyFields(so, clone, map);
                clone.name = so.name + "(Clone)";
                return (T)(Object)clone;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                // An asset whose type does not override Duplicate makes this throw an
                // ArgumentException, whereas Unity copies any asset, such as a material or a
                // texture.
                var asset = original.Duplicate();
                asset.name = original.name + "(Clone)";
                return (T)asset;
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var mapping = new Dictionary<object, object>();
            GameObject copy;
            using (EngineLoop.DeferActivation())
            {
                copy = CloneTree(source, mapping);
                copy.name = source.name + "(Clone)";
                if (parent) copy.transform.SetParent(parent, worldSpace);
                place?.Invoke(copy.transform);
                foreach (var pair in mapping.ToList())
                    if (pair.Key is Component c) Serialization.CopyFields(c, (Component)pair.Value, mapping);
            }
            EngineLoop.Activate(copy);
            return (T)mapping[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> mapping)
        {
            var copy = new GameObject(source.name);
            mapping[source] = copy;
            copy.activeSelfField = source.activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            mapping[st] = ct;
            foreach (var c in source.components)
                if (!(c is Transform) && !c.destroyed) mapping[c] = copy.AddComponentInternal(c.GetType(), false);
            foreach (Transform child in st)
                CloneTree(child.gameObject, mapping).transform.SetParent(ct, false);
            return copy;
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    // Unity's serializer rules: which fields it keeps, and what it fills in when a component is made.
    internal static class Serialization
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && CanSerialize(f.FieldType)
                        && (f.IsDefined(typeof(SerializeField)) || !engine && f.IsPublic))
                        yield return f;
            }
        }

        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            return t.Assembly != typeof(object).Assembly && !t.IsInterface && !t.IsAbstract
                && (t.IsSerializable || t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && CanSerialize(t) && t.GetConstructor(Type.EmptyTypes) != null;

        internal static void Fill(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (IsSerializableClass(t)) { value = Activator.CreateInstance(t); Fill(value, depth + 1); }
                if (value != null) f.SetValue(target, value);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            if (!IsSerializableClass(type)) return value;
            var clone = Activator.CreateInstance(type);
            CopyFields(value, clone, map);
            if (value is Events.UnityEventBase e) ((Events.UnityEventBase)clone).CopyListeners(e);
            return clone;
        }
    }
}
