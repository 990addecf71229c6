// Stand-in for the Unity engine (not Unity's code): Mesh and MeshFilter, written from Unity's documented behaviour.
namespace UnityEngine
{
    public sealed class Mesh : Object { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] internal Mesh m_Mesh;
        bool instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }

        // The first read gives the filter its own copy of the shared mesh (a new mesh if none is set), as Unity does.
        public Mesh mesh
        {
            get
            {
                if (!instanced || !m_Mesh)
                {
                    m_Mesh = new Mesh { name = m_Mesh ? m_Mesh.name + " Instance" : "" };
                    instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }
}
