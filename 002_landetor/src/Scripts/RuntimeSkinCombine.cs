/*
 * Merges the skinned meshes of every child object into one mesh on this object's own
 * SkinnedMeshRenderer, so the pooled children can be drawn through a single renderer. Awake
 * registers each child as a pooled unit, builds the combined mesh and switches drawing to it.
 * GetUnit and ReleaseUnit hand units out and take them back, and each change rewrites the combined
 * triangle list so it holds only the triangles of used units. HideCombined and ShowCombined swap
 * between drawing the per-child renderers and the combined one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace landetor.Scripts
{
	public class RuntimeSkinCombine : MonoBehaviour
	{
		/// <summary>
		/// Set by ShowCombined and cleared by HideCombined.
		/// </summary>
		bool combined;
		public bool animating = true;

		SkinnedMeshRenderer newSkinnedMeshRenderer;

		class PooledUnit
		{
			/// <summary>
			/// Units start out used, so right after Awake every child counts as in use.
			/// </summary>
			public bool used = true;
			public readonly SkinnedMeshRenderer[] skinnedMeshRenderers;
			public readonly GameObject gameObject;

			public PooledUnit(GameObject gameObject)
			{
				this.gameObject = gameObject;
				skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			}
		}

		/// <summary>
		/// Counts used units only, while units.Count covers all of them.
		/// </summary>
		int numUnits;
		List<PooledUnit> units;

		void Awake()
		{
			units = new List<PooledUnit>();
			for (int i = 0; i < gameObject.transform.childCount; i++) {
				AddUnit(gameObject.transform.GetChild(i).gameObject);
			}

			// CombineMeshes has to run first, because ShowCombined enables the renderer that
			// CombineMeshes creates.
			CombineMeshes();
			ShowCombined();
		}

		/// <summary>
		/// Adds a unit that counts as used. The combined mesh is not rebuilt here.
		/// </summary>
		public void AddUnit(GameObject gameObject)
		{
			units.Add(new PooledUnit(gameObject));
			numUnits ++;
		}

		public bool IsCombined()
		{
			return combined;
		}

		public int GetNumUnits()
		{
			return units.Count;
		}

		public int GetNumUsedUnits()
		{
			return numUnits;
		}

		public GameObject GetFirstUsedUnit()
		{
			for (int i = 0; i < units.Count; i ++)
			{
				if (units[i].used)
				{
					return units[i].gameObject;
				}
			}

			return null;
		}

		/// <summary>
		/// Takes the triangle list of the first mesh of unit 0 and copies it once per used unit.
		/// Each copy is offset by that unit's vertex block, and unused units still advance the
		/// offset, so every block keeps its place. For example, with 100 vertices and units used,
		/// unused, used, the offsets are 0 and 200, and the array holds 2 copies.
		/// </summary>
		void UpdateIndices()
		{
			Mesh sharedMesh = units[0].skinnedMeshRenderers[0].sharedMesh;
			int[] triangles = sharedMesh.triangles;
			int[] indices = new int[numUnits * sharedMesh.triangles.Length];
			int target = 0, offset = 0;
			for (int k = 0; k < units.Count; k ++)
			{
				if (units[k].used)
				{
					for (int i = 0; i < triangles.Length; i++)
					{
						indices[target++] = triangles[i] + offset;
					}
				}
				offset += sharedMesh.vertexCount;
			}

			// Replaces the whole index buffer, so released units stop being drawn while their
			// vertices stay in the mesh.
			newSkinnedMeshRenderer.sharedMesh.triangles = indices;
		}

		/// <summary>
		/// Flips the flag and applies it to every Animation component under every unit, used or
		/// not.
		/// </summary>
		public void ToggleAnimations()
		{
			animating = !animating;
			foreach (PooledUnit unit in units)
			{
				Animation[] animations = unit.gameObject.GetComponentsInChildren<Animation>();
				foreach (var animationComponent in animations)
				{
					animationComponent.enabled = animating;
				}
			}
		}

		public void HideCombined()
		{
			foreach (PooledUnit unit in units)
			{
				foreach (SkinnedMeshRenderer skinnedMesh in unit.skinnedMeshRenderers)
					skinnedMesh.enabled = true;
			}

			newSkinnedMeshRenderer.enabled = false;
			combined = false;
		}

		public void ShowCombined()
		{
			foreach (PooledUnit unit in units)
			{
				foreach (SkinnedMeshRenderer skinnedMesh in unit.skinnedMeshRenderers)
					skinnedMesh.enabled = false;
			}

			newSkinnedMeshRenderer.enabled = true;
			combined = true;
		}

		/// <summary>
		/// Returns the first unused unit after marking it used and rebuilding the indices. Returns
		/// null when every unit is in use.
		/// </summary>
		public GameObject GetUnit()
		{
			for (int i = 0; i < units.Count; i ++)
			{
				if (!units[i].used)
				{
					units[i].used = true;
					numUnits ++;
					UpdateIndices();
					return units[i].gameObject;
				}
			}

			return null;
		}

		/// <summary>
		/// Matches by object reference. An object that is not in the pool is ignored.
		/// </summary>
		public void ReleaseUnit(GameObject gameObject)
		{
			for (int i = 0; i < units.Count; i ++)
			{
				if (gameObject == units[i].gameObject)
				{
					units[i].used = false;
					numUnits --;
					UpdateIndices();
					return;
				}
			}
		}

		public void CombineMeshes()
		{
			// This first pass only sums the array lengths, so the merged arrays can be allocated
			// once at their final size.
			int vCount = 0, nCount = 0, tCount = 0, iCount = 0, uCount = 0, btCount = 0, bpCount = 0, bwCount = 0;
			foreach (PooledUnit unit in units)
			{
				foreach (SkinnedMeshRenderer skinned in unit.skinnedMeshRenderers)
				{
					vCount += skinned.sharedMesh.vertices.Length;
					nCount += skinned.sharedMesh.normals.Length;
					tCount += skinned.sharedMesh.tangents.Length;
					iCount += skinned.sharedMesh.triangles.Length;
					uCount += skinned.sharedMesh.uv.Length;
					btCount += skinned.bones.Length;
					bpCount += skinned.sharedMesh.bindposes.Length;
					bwCount += skinned.sharedMesh.boneWeights.Length;
				}
			}

			int vIndex = 0, nIndex = 0, tIndex = 0, iIndex = 0, uIndex = 0, btIndex = 0, bpIndex = 0, bwIndex = 0, bindPoseIndex = 0;
			Vector3[] vertices = new Vector3[vCount];
			Vector3[] normals = new Vector3[nCount];
			Vector4[] tangents = new Vector4[tCount];
			int[] indices = new int[iCount];
			Vector2[] uv = new Vector2[uCount];
			Transform[] bones = new Transform[btCount];
			BoneWeight[] boneWeights = new BoneWeight[bwCount];
			Matrix4x4[] bindPoses = new Matrix4x4[bpCount];

			foreach (PooledUnit unit in units)
			{
				foreach (SkinnedMeshRenderer skinned in unit.skinnedMeshRenderers)
				{
					for (int k = 0; k < skinned.bones.Length; k++)
					{
						bones[btIndex] = skinned.bones[k];
						btIndex ++;
					}

					for (int k = 0; k < skinned.sharedMesh.boneWeights.Length; k++)
					{
						boneWeights[bwIndex] = skinned.sharedMesh.boneWeights[k];
						// Shifts the bone indices by the number of bones from earlier renderers so
						// they point into the merged bones array. If the first renderer has 20
						// bones, bone 3 of the second becomes 23.
						boneWeights[bwIndex].boneIndex0 += bpIndex;
						boneWeights[bwIndex].boneIndex1 += bpIndex;
						boneWeights[bwIndex].boneIndex2 += bpIndex;
						boneWeights[bwIndex].boneIndex3 += bpIndex;
						bwIndex ++;
					}

					for (int k = 0; k < skinned.sharedMesh.bindposes.Length; k++)
					{
						bindPoses[bindPoseIndex] = skinned.sharedMesh.bindposes[k];
						bindPoseIndex ++;
					}

					// Advances by the bone count, so the offset stays in step with btIndex.
					bpIndex += skinned.bones.Length;

					foreach (var index in skinned.sharedMesh.triangles)
					{
						// vIndex still holds the number of vertices copied before this mesh,
						// because the vertices are copied after the triangles. With 100 earlier
						// vertices, index 5 becomes 105.
						indices[iIndex ++] = index + vIndex;
					}

					foreach (var vertex in skinned.sharedMesh.vertices)
					{
						vertices[vIndex ++] = vertex;
					}

					foreach (var normal in skinned.sharedMesh.normals)
					{
						normals[nIndex ++] = normal;
					}

					foreach (var tangent in skinned.sharedMesh.tangents)
					{
						tangents[tIndex ++] = tangent;
					}

					foreach (var uvr in skinned.sharedMesh.uv)
					{
						uv[uIndex ++] = uvr;
					}
				}
			}

			Mesh mesh = new Mesh();
			mesh.name = gameObject.name;
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.tangents = tangents;
			mesh.boneWeights = boneWeights;
			mesh.uv = uv;
			mesh.triangles = indices;
			mesh.bindposes = bindPoses;

			newSkinnedMeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
			newSkinnedMeshRenderer.sharedMesh = mesh;
			newSkinnedMeshRenderer.bones = bones;
			// Makes the bounds follow the animated bones, since the merged parts can move apart.
			newSkinnedMeshRenderer.updateWhenOffscreen = true;
			// The whole combined mesh is drawn with one material, taken from the first renderer of
			// the first unit.
			GetComponent<Renderer>().material = units[0].skinnedMeshRenderers[0].material;

			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
			}
		}
	}

}
