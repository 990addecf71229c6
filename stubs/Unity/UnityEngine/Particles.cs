// Stand-in for the Unity engine (not Unity's code): ParticleSystem, written from Unity's documented behaviour.
// No particles are simulated: the system keeps its play state and module values in game time (Time.time); particleCount
// counts the particles made by Emit while they live (startLifetime, Unity's default 5 seconds). An emitted particle stays
// where it was made (the system's origin in its simulation space) with the start speed along the forward axis, until
// SetParticles changes it.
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
            public ParticleSystemSimulationSpace simulationSpace { get => system.m_SimulationSpace; set => system.m_SimulationSpace = value; }
            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get => system.m_EmissionEnabled; set => system.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.m_RateOverTime; set => system.m_RateOverTime = value; }
            [Obsolete("rate is the old name of rateOverTime")]
            public MinMaxCurve rate { get => rateOverTime; set => rateOverTime = value; }
            public int burstCount { get => system.m_BurstCount; set => system.m_BurstCount = Math.Max(0, value); }
            // The rate is a constant here, so its multiplier is that constant.
            public float rateOverTimeMultiplier { get => system.m_RateOverTime.constantMax; set => system.m_RateOverTime.constantMax = value; }
            public float rateOverDistanceMultiplier { get => system.m_RateOverDistance; set => system.m_RateOverDistance = value; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            internal float death;
        }

        const int MaxParticles = 1000;

        [SerializeField] internal bool m_Looping = true;
        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        [SerializeField] internal int m_BurstCount;
        [SerializeField] internal float m_RateOverDistance;
        [SerializeField] internal bool m_EmissionEnabled = true;
        [SerializeField] internal ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] float m_StartSize = 1f, m_StartSpeed = 5f, m_StartLifetime = 5f;

        bool playing, stopEmitting;
        float playStart;
        readonly List<Particle> particles = new List<Particle>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        // The old (Unity 5) properties that the main module replaced.
        [Obsolete] public float startSize { get => m_StartSize; set => m_StartSize = value; }
        [Obsolete] public float startSpeed { get => m_StartSpeed; set => m_StartSpeed = value; }
        [Obsolete] public float startLifetime { get => m_StartLifetime; set => m_StartLifetime = value; }
        [Obsolete] public ParticleSystemSimulationSpace simulationSpace { get => m_SimulationSpace; set => m_SimulationSpace = value; }

        public int particleCount
        {
            get { particles.RemoveAll(p => p.death <= Time.time); return particles.Count; }
        }

        public int GetParticles(Particle[] into)
        {
            int n = Math.Min(into.Length, particleCount);
            particles.CopyTo(0, into, 0, n);
            return n;
        }

        public void SetParticles(Particle[] from, int size)
        {
            for (int i = 0; i < Math.Min(size, particles.Count); i++)
            {
                particles[i] = new Particle { position = from[i].position, velocity = from[i].velocity, death = particles[i].death };
            }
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
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system.particles.Clear();
        }

        public void Emit(int count)
        {
            int room = MaxParticles - particleCount;
            Vector3 origin = m_SimulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            Vector3 velocity = (m_SimulationSpace == ParticleSystemSimulationSpace.World ? transform.forward : Vector3.forward) * m_StartSpeed;
            for (int i = 0; i < Math.Min(count, room); i++)
                particles.Add(new Particle { position = origin, velocity = velocity, death = Time.time + m_StartLifetime });
        }

        // Collisions, plainly: each fixed step an emitting system's spray (its forward axis, as far as a particle of Unity's
        // default speed and lifetime flies) meets the first collider on its way; both objects get OnParticleCollision.
        float SprayRange => m_StartSpeed * m_StartLifetime;
        readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();

        static ParticleSystem() => EngineLoop.FixedStep += Collide;

        static void Collide()
        {
            var systems = EngineLoop.LiveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>()).Where(s => s.Emitting).ToList();
            foreach (var system in systems)
            {
                system.collisions.Clear();
                if (!Physics.Raycast(new Ray(system.transform.position, system.transform.forward), out RaycastHit hit, system.SprayRange, ~0)) continue;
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

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
    }
}
