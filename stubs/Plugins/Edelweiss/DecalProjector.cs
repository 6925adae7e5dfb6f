// Stand-in for Edelweiss Decal System: DecalProjector, a box that projects one decal (along its local -Y).
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class DecalProjector
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        /// <summary>
        /// Stored but never applied by this stub, whereas Edelweiss leaves out triangles angled
        /// beyond it from the projection direction.
        /// </summary>
        public float CullingAngle;
        public float MeshOffset;
        public int UVRectangleIndex;
        public int UV2RectangleIndex;

        public DecalProjector(Vector3 a_Position, Quaternion a_Rotation, Vector3 a_Scale, float a_CullingAngle, float a_MeshOffset, int a_UVRectangleIndex, int a_UV2RectangleIndex)
        {
            Position = a_Position;
            Rotation = a_Rotation;
            Scale = a_Scale;
            CullingAngle = a_CullingAngle;
            MeshOffset = a_MeshOffset;
            UVRectangleIndex = a_UVRectangleIndex;
            UV2RectangleIndex = a_UV2RectangleIndex;
        }

        internal bool Contains(Vector3 worldPoint)
        {
            Vector3 local = Quaternion.Inverse(Rotation) * (worldPoint - Position);
            return Mathf.Abs(local.x) <= Scale.x * 0.5f && Mathf.Abs(local.y) <= Scale.y * 0.5f && Mathf.Abs(local.z) <= Scale.z * 0.5f;
        }
    }
}
