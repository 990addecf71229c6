// Stand-in for the Unity engine (not Unity's code): GameObject, written from Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool activeState;
        internal SceneManager.SceneData sceneData;
        Transform transformField;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneManager.CreationScene;
            transformField = new Transform();
            transformField.gameObjectField = this;
            this.components.Add(transformField);
            EngineLoop.LiveObjects.Add(this);
            using (EngineLoop.DeferActivation())
                foreach (var type in components) AddComponent(type);
            EngineLoop.Activate(this);
        }

        public Transform transform => transformField;
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set as the tag in this stub, unlike Unity, which throws when the tag
        /// is not defined in its tag settings.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transformField.parent == null || transformField.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transformField.root.gameObject.sceneData);


        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            EngineLoop.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => AddComponentInternal(componentType, true);

        internal Component AddComponentInternal(Type type, bool require)
        {
            if (type == typeof(Transform)) return transformField;
            if (require)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var needed in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                        if (needed != null && !GetComponent(needed)) AddComponentInternal(needed, true);
            if (type == typeof(RectTransform))
            {
                if (transformField is RectTransform) return transformField;
                var rect = new RectTransform();
                rect.TakeOver(transformField);
                components[components.IndexOf(transformField)] = rect;
                transformField = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectField = this;
            Serialization.Fill(component);
            components.Add(component);
            if (component is MonoBehaviour mb) EngineLoop.Behaviours.Add(mb);
            EngineLoop.Activate(this);
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        /// <summary>
        /// Only exact names are compared in this stub, unlike Unity, which treats a name containing
        /// '/' as a path and walks the hierarchy along it.
        /// </summary>
        public static GameObject Find(string name) => EngineLoop.LiveObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

    }
}
