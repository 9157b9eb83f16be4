// Stand-in for the Unity engine (UnityEngine.Mesh, UnityEngine.BoneWeight): mesh data kept as set; nothing is drawn.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoneWeight
    {
        public int boneIndex0;
        public int boneIndex1;
        public int boneIndex2;
        public int boneIndex3;
        public float weight0;
        public float weight1;
        public float weight2;
        public float weight3;
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private Matrix4x4[] m_Bindposes = new Matrix4x4[0];

        public Mesh() { }

        internal override Object CloneAsset()
        {
            var clone = (Mesh)base.CloneAsset();
            clone.m_Vertices = (Vector3[])m_Vertices.Clone();
            clone.m_Normals = (Vector3[])m_Normals.Clone();
            clone.m_Tangents = (Vector4[])m_Tangents.Clone();
            clone.m_UV = (Vector2[])m_UV.Clone();
            clone.m_Triangles = (int[])m_Triangles.Clone();
            clone.m_BoneWeights = (BoneWeight[])m_BoneWeights.Clone();
            clone.m_Bindposes = (Matrix4x4[])m_Bindposes.Clone();
            return clone;
        }

        // As in Unity, the arrays handed out are copies.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        /// <summary>
        /// Triangle indices are not checked here, while Unity rejects triangles that refer to
        /// vertices beyond vertexCount.
        /// </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = Copy(value); } }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_Bindposes.Clone(); } set { m_Bindposes = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }

        private static T[] Copy<T>(T[] value) { return value == null ? new T[0] : (T[])value.Clone(); }

        public void Clear() { Clear(true); }

        /// <summary>
        /// keepVertexLayout is ignored, as this stub keeps no vertex layout; in Unity, false also
        /// resets the layout.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_Triangles = new int[0];
            m_BoneWeights = new BoneWeight[0];
        }
    }
}
