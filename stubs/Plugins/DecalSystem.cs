// Stand-in for the Edelweiss decal system: keeps the projectors it is given, cuts no meshes (see README).
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class DS_Decals : MonoBehaviour
    {
        public Rect[] uvRectangles = new Rect[] { new Rect(0f, 0f, 1f, 1f) };
        public List<DecalProjector> Projectors { get; private set; } = new List<DecalProjector>();
        public Transform CachedTransform { get { return transform; } }

        public void UpdateDecalsMeshes(DecalsMesh decalsMesh) { Projectors = new List<DecalProjector>(decalsMesh.Projectors); }
    }

    public class DecalProjector
    {
        public Vector3 Position, Scale;
        public Quaternion Rotation;
        public float CullingAngle, MeshOffset;
        public int UVRectangleIndex, UV2RectangleIndex;

        public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uvRectangleIndex, int uv2RectangleIndex)
        {
            Position = position; Rotation = rotation; Scale = scale; CullingAngle = cullingAngle;
            MeshOffset = meshOffset; UVRectangleIndex = uvRectangleIndex; UV2RectangleIndex = uv2RectangleIndex;
        }
    }

    public class DecalsMesh
    {
        public readonly DS_Decals Decals;
        public readonly List<DecalProjector> Projectors = new List<DecalProjector>();

        public DecalsMesh(DS_Decals decals) { Decals = decals; }
        public void AddProjector(DecalProjector projector) { Projectors.Add(projector); }
        public void RemoveProjector(DecalProjector projector) { Projectors.Remove(projector); }
        /// <summary>
        /// Ignores the mesh and both matrices and stores nothing, while the decal system's version
        /// takes the mesh's geometry in for its projectors to cut.
        /// </summary>
        public void Add(Mesh mesh, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix) { }
        public void OffsetActiveProjectorVertices() { }
    }

    public class DecalsMeshCutter
    {
        public void CutDecalsPlanes(DecalsMesh decalsMesh) { }
    }
}
