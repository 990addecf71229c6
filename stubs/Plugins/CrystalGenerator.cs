// Stand-in for the author's separate crystal package (not its code): the package builds crystal meshes; here only the
// mesh instance that its callers batch is kept: a mesh with its position, rotation and scale, as one matrix to combine.
using UnityEngine;

namespace Sollevik.CrystalGenerator
{
    public class CrystalInstance(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        public CombineInstance GetCombineInstance() => new CombineInstance { mesh = mesh, transform = Matrix4x4.TRS(position, rotation, scale) };
    }
}
