// Stand-in for the Unity engine (not Unity's code): ParticleSystem, written from Unity's documented behaviour.
// No particles are simulated: the system keeps its play state and module values in game time (Time.time); particleCount
// counts the particles made by Emit while they live (5 seconds, Unity's default start lifetime).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_ConstantMin, m_ConstantMax;

            internal MinMaxCurve(float constant) { m_ConstantMin = 0f; m_ConstantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);

            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
        }

        // The modules are views on the system: setting a property on a copy changes the system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get => system.m_Looping; set => system.m_Looping = value; }
            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime { get => system.m_RateOverTime; set => system.m_RateOverTime = value; }
            public int burstCount { get => system.m_BurstCount; set => system.m_BurstCount = Math.Max(0, value); }
            // The rate is a constant here, so its multiplier is that constant.
            public float rateOverTimeMultiplier { get => system.m_RateOverTime.constantMax; set => system.m_RateOverTime.constantMax = value; }
            public float rateOverDistanceMultiplier { get => system.m_RateOverDistance; set => system.m_RateOverDistance = value; }
        }

        const float ParticleLifetime = 5f;
        const int MaxParticles = 1000;

        [SerializeField] internal bool m_Looping = true;
        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        [SerializeField] internal int m_BurstCount;
        [SerializeField] internal float m_RateOverDistance;

        bool playing, stopEmitting;
        float playStart;
        readonly List<float> particleDeaths = new List<float>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public int particleCount
        {
            get { particleDeaths.RemoveAll(death => death <= Time.time); return particleDeaths.Count; }
        }

        // A non-looping system emits for its duration; Stop ends emission. It plays on until its last particle has died.
        bool Emitting => playing && !stopEmitting && (m_Looping || Time.time < playStart + m_Duration);

        public bool isPlaying
        {
            get
            {
                if (playing && !Emitting && particleCount == 0) playing = false;
                return playing;
            }
        }

        public bool isStopped => !isPlaying;

        // Play, Stop and Clear act on the child systems too (Unity's default withChildren = true).
        public void Play()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (system.Emitting) continue;
                system.playing = true;
                system.stopEmitting = false;
                system.playStart = Time.time;
            }
        }

        public void Stop()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system.stopEmitting = true;
        }

        public void Clear()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system.particleDeaths.Clear();
        }

        public void Emit(int count)
        {
            int room = MaxParticles - particleCount;
            for (int i = 0; i < Math.Min(count, room); i++) particleDeaths.Add(Time.time + ParticleLifetime);
        }

        // Collisions, plainly: each fixed step an emitting system's spray (its forward axis, as far as a particle of Unity's
        // default speed and lifetime flies) meets the first collider on its way; both objects get OnParticleCollision.
        const float SprayRange = 5f * ParticleLifetime;
        readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();

        static ParticleSystem() => EngineLoop.FixedStep += Collide;

        static void Collide()
        {
            var systems = EngineLoop.LiveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>()).Where(s => s.Emitting).ToList();
            foreach (var system in systems)
            {
                system.collisions.Clear();
                if (!Physics.Raycast(new Ray(system.transform.position, system.transform.forward), out RaycastHit hit, SprayRange, ~0)) continue;
                GameObject other = hit.collider.gameObject;
                system.collisions[other] = new List<ParticleCollisionEvent> { new ParticleCollisionEvent { intersection = hit.point, normal = hit.normal } };
                foreach (var mb in system.GetComponents<MonoBehaviour>()) EngineLoop.Send(mb, "OnParticleCollision", other);
                foreach (var mb in other.GetComponents<MonoBehaviour>()) EngineLoop.Send(mb, "OnParticleCollision", system.gameObject);
            }
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            if (collisions.TryGetValue(go, out var events)) collisionEvents.AddRange(events);
            return collisionEvents.Count;
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
    }
}
