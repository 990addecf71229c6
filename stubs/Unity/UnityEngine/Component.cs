// Stand-in for the Unity engine (not Unity's code): Component, Behaviour and MonoBehaviour, written from Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject => destroyed ? throw new MissingReferenceException(GetType().Name) : gameObjectField;
        public Transform transform => gameObject.transform;
        /// <summary>
        /// Unlike gameObject, name, tag and the GetComponent calls below skip the destroyed check
        /// and keep working on the object's values in this stub; Unity throws
        /// MissingReferenceException when a destroyed component is used this way.
        /// </summary>
        public override string name { get => gameObjectField.name; set => gameObjectField.name = value; }
        public string tag { get => gameObjectField.tag; set => gameObjectField.tag = value; }

        public Component GetComponent(Type type) => gameObjectField.GetComponent(type);
        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObjectField.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObjectField.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObjectField.GetComponents(results);
        public T GetComponentInChildren<T>() => gameObjectField.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectField.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectField.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObjectField.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObjectField.GetComponentsInParent<T>(includeInactive);
    }

    // What Unity throws when a script reaches through a reference to an object that has been destroyed.
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string type) : base($"The object of type '{type}' has been destroyed but you are still trying to access it.") { }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set { if (enabledField == value) return; enabledField = value; if (this is MonoBehaviour mb) EngineLoop.UpdateActivation(mb); }
        }

        public bool isActiveAndEnabled => enabledField && gameObject && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineLoop.Coroutines.Where(c => c.owner == this && c.Routine == routine).ToList()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in EngineLoop.Coroutines.Where(c => c.owner == this).ToList()) c.Stop(); }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.Invokes.Add(new EngineLoop.InvokeTimer { owner = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke(string methodName) => EngineLoop.Invokes.RemoveAll(timer => timer.owner == this && timer.method == methodName);

    }
}
