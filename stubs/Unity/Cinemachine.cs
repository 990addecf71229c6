// Stand-in for the Unity engine (not Unity's code): the Cinemachine 2.x package's input hook and FreeLook camera rigs as values (no camera work), written from Unity's documented behaviour.
using System;
using UnityEngine;

namespace Cinemachine
{
    public sealed class CinemachineCore
    {
        public delegate float AxisInputDelegate(string axisName);

        // Where Cinemachine's cameras read their input axes; the legacy Input by default.
        public static AxisInputDelegate GetInputAxis = Input.GetAxis;

        // For EngineLoop.Reset (through InputSystem.Reset).
        internal static void Reset() => GetInputAxis = Input.GetAxis;
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        [Serializable]
        public struct Orbit
        {
            [SerializeField] public float m_Height;
            [SerializeField] public float m_Radius;

            public Orbit(float h, float r) { m_Height = h; m_Radius = r; }
        }

        // Top, middle and bottom rig, with the defaults a new FreeLook camera gets.
        [SerializeField] public Orbit[] m_Orbits = { new Orbit(4.5f, 1.75f), new Orbit(2.5f, 3f), new Orbit(0.4f, 1.3f) };
    }
}
