// Stand-in for the Unity engine (not Unity's code): LineRenderer, written from Unity's documented behaviour. It holds its points and draws nothing.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] internal Vector3[] m_Positions = new Vector3[0];
        [SerializeField] internal bool m_Loop;

        public bool loop { get => m_Loop; set => m_Loop = value; }

        // Resizing keeps the points that fit; new points start at zero.
        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        // Sets the first points up to positionCount; positionCount is not changed by the array's length.
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) throw new ArgumentNullException(nameof(positions));
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
            else Debug.LogError($"LineRenderer.SetPosition: index {index} is out of bounds (positionCount is {m_Positions.Length}).");
        }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        [Obsolete("Use startWidth and endWidth")]
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        [Obsolete("Use positionCount")]
        public void SetVertexCount(int count) => positionCount = count;

        public Vector3 GetPosition(int index)
        {
            if (index >= 0 && index < m_Positions.Length) return m_Positions[index];
            Debug.LogError($"LineRenderer.GetPosition: index {index} is out of bounds (positionCount is {m_Positions.Length}).");
            return Vector3.zero;
        }
    }
}
