/*
 * Static helpers for Unity scene objects. They cover debug drawing, destroying children,
 * recoloring renderers and swapping their materials, playing animations, and setting layers and
 * sorting. They also find and instantiate objects and map a world object into a UI camera's view.
 * Most helpers walk a hierarchy with GetComponentsInChildren including inactive children, and many
 * of them do nothing when given a null or destroyed object. ColorEffect chains the separate color
 * helpers so that a single call tints meshes, particles, trails, sprites and effect packages.
 * GameWorldToUiWorld depends on GetGameCamera finding a camera named "GameCamera".
 */
using TeltaRex.Core.Logging;
using landetor.Scripts;
using UnityEngine;

namespace landetor.Common
{
	public static class RenderUtil
	{
		/// <summary>
		/// Cached shader property id, so the tint helpers avoid a string lookup of "_TintColor" for
		/// every renderer.
		/// </summary>
		private static readonly int tintColorHash = Shader.PropertyToID("_TintColor");

		/// <summary>
		/// Outlines a 1x1 square in the XZ plane centred on position; for example, position (2,0,3)
		/// gives corners from (1.5,0,2.5) to (2.5,0,3.5). Debug.DrawLine with no duration shows the
		/// outline for one frame only.
		/// </summary>
		public static void DrawRectangle(Vector3 position, Color color)
		{
			Debug.DrawLine(position + new Vector3(-0.5f, 0, -0.5f), position + new Vector3(0.5f, 0, -0.5f), color);
			Debug.DrawLine(position + new Vector3(0.5f, 0, -0.5f), position + new Vector3(0.5f, 0, 0.5f), color);
			Debug.DrawLine(position + new Vector3(0.5f, 0, 0.5f), position + new Vector3(-0.5f, 0, 0.5f), color);
			Debug.DrawLine(position + new Vector3(-0.5f, 0, 0.5f), position + new Vector3(-0.5f, 0, -0.5f), color);
		}

		public static void DestroyChildren(this GameObject gameObject)
		{
			if (gameObject)
			{
				// Indexing while destroying works because Object.Destroy is deferred to the end of
				// the frame, so childCount and GetChild stay stable during the loop. The children
				// still exist for the rest of this frame.
				for (int i = 0; i < gameObject.transform.childCount; i++)
				{
					UnityEngine.Object.Destroy(gameObject.transform.GetChild(i).gameObject);
				}
			}
		}

		public static void DestroyChildren(this Transform transform)
		{
			if (transform)
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
				}
			}
		}

		public static void ColorMaterialChildren(GameObject gameObject, Color color, bool keepAlpha = true)
		{
			if (gameObject)
			{
				// Each renderer's tint goes through a MaterialPropertyBlock, so shared materials
				// are not modified. The block is read first so other overrides already on the
				// renderer are kept.
				MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
				foreach (Renderer render in renderers)
				{
					MaterialPropertyBlock block = new MaterialPropertyBlock();
					render.GetPropertyBlock(block);
					block.SetColor(tintColorHash, color);
					render.SetPropertyBlock(block);
				}
			}
		}

		public static void ColorSpriteChildren(GameObject gameObject, Color color, bool keepAlpha = true)
		{
			if (gameObject)
			{
				SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
				for (int i = 0; i < renderers.Length; i++)
				{
					// color is a by-value parameter, so rewriting its alpha only affects the color
					// applied to this renderer; each sprite keeps its own alpha.
					if (keepAlpha)
					{
						color.a = renderers[i].color.a;
					}
					renderers[i].color = color;
				}
			}
		}

		public static void AlphaSpriteChildren(GameObject gameObject, float alpha)
		{
			if (gameObject)
			{
				// Only alpha changes; each sprite's RGB is read back and kept.
				SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
				for (int i = 0; i < renderers.Length; i++)
				{
					Color color = renderers[i].color;
					color.a = alpha;
					renderers[i].color = color;
				}
			}
		}

		public static void MaterialSpriteChildren(GameObject gameObject, Material material)
		{
			if (gameObject)
			{
				SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
				for (int i = 0; i < renderers.Length; i++)
				{
					renderers[i].material = material;
				}
			}
		}

		public static void ColorChildrenParticleEffects(this GameObject gameObject, Color color, bool keepAlpha = true)
		{
			if (gameObject)
			{
				ParticleSystem[] emitters = gameObject.GetComponentsInChildren<ParticleSystem>(true);
				for (int i = 0; i < emitters.Length; i++)
				{
					// Same per-item alpha preservation as ColorSpriteChildren, applied to each
					// particle system's start color.
					if (keepAlpha)
					{
						color.a = emitters[i].startColor.a;
					}
					emitters[i].startColor = color;
				}
			}
		}

		public static void ColorChildrenTrailRenderer(GameObject gameObject, Color color)
		{
			if (gameObject)
			{
				TrailRenderer[] trailRenderers = gameObject.GetComponentsInChildren<TrailRenderer>(true);
				for (int trailRenderersIter = 0; trailRenderersIter < trailRenderers.Length; trailRenderersIter++)
				{
					// Same property-block tinting as ColorMaterialChildren, applied to trail
					// renderers.
					MaterialPropertyBlock block = new MaterialPropertyBlock();
					trailRenderers[trailRenderersIter].GetPropertyBlock(block);
					block.SetColor(tintColorHash, color);
					trailRenderers[trailRenderersIter].SetPropertyBlock(block);
				}
			}
		}

		/// <summary>
		/// Looks only at the Effects component on the root object, not on its children. It recolors
		/// only the entries that opt in: packages with overrideColor and components with
		/// inheritColor.
		/// </summary>
		private static void ColorEffectPackage(GameObject effect, Color color)
		{
			Effects effects = effect.GetComponent<Effects>();
			if (effects)
			{
				foreach (Effects.EffectPackageEntry effectPackageEntry in effects.effectPackages)
				{
					if (effectPackageEntry.overrideColor)
					{
						effectPackageEntry.overrideColorColor = color;
					}
				}

				foreach (Effect effectEntry in effects.effects)
				{
					foreach (EffectComponent effectComponent in effectEntry.components)
					{
						if (effectComponent.inheritColor)
						{
							effectComponent.color = color;
						}
					}
				}
			}
		}

		public static void Animate(GameObject gameObject, string animationName)
		{
			if (gameObject)
			{
				// GetComponent may return null; the Animation overload checks for it.
				Animate(gameObject.GetComponent<Animation>(), animationName);
			}
		}

		public static void Animate(Animation animation, string animationName)
		{
			if (animation)
			{
				// Plays only when a clip with that name exists; an unknown name does nothing.
				AnimationClip animationClip = animation.GetClip(animationName);
				if (animationClip)
				{
					animation.Play(animationName);
				}
			}
		}

		public static void AnimateChildren(GameObject gameObject, int stateHash)
		{
			if (gameObject)
			{
				Animator[] animators = gameObject.GetComponentsInChildren<Animator>(true);
				for (int i = 0; i < animators.Length; i++)
				{
					// Every animator in the hierarchy, active or not, is told to play the same
					// state hash.
					animators[i].Play(stateHash);
				}
			}
		}

		/// <summary>
		/// Walks depth-first over the whole hierarchy, including inactive children; gameObject must
		/// not be null.
		/// </summary>
		public static void SetLayerRecursive(GameObject gameObject, int layer)
		{
			gameObject.layer = layer;

			for (int i = 0; i < gameObject.transform.childCount; i++)
			{
				SetLayerRecursive(gameObject.transform.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>
		/// Sets both Canvas and Renderer sorting so UI and world renderers under transform end up
		/// on the same layer; the string overload below does the same by layer name.
		/// </summary>
		public static void SetSortingLayer(this Transform transform, int sortingLayerId)
		{
			Canvas[] renderers = transform.GetComponentsInChildren<Canvas>(true);
			foreach (Canvas render in renderers)
			{
				render.sortingLayerID = sortingLayerId;
			}
			Renderer[] renderers1 = transform.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer render in renderers1)
			{
				render.sortingLayerID = sortingLayerId;
			}
		}

		public static void SetSortingLayer(Transform transform, string sortingLayerName)
		{
			Canvas[] renderers = transform.GetComponentsInChildren<Canvas>(true);
			foreach (Canvas render in renderers)
			{
				render.sortingLayerName = sortingLayerName;
			}
			Renderer[] renderers1 = transform.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer render in renderers1)
			{
				render.sortingLayerName = sortingLayerName;
			}
		}

		/// <summary>
		/// Every Canvas and Renderer under transform gets the same value, so any relative ordering
		/// among them is flattened to one order.
		/// </summary>
		public static void SetOrderInLayer(Transform transform, int orderInLayer)
		{
			Canvas[] renderers = transform.GetComponentsInChildren<Canvas>(true);
			foreach (Canvas render in renderers)
			{
				render.sortingOrder = orderInLayer;
			}
			Renderer[] renderers1 = transform.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer render in renderers1)
			{
				render.sortingOrder = orderInLayer;
			}
		}

		public static Transform FindRecursive (Transform root, string name)
		{
			// Direct children are checked first. The empty for loop does its work in its
			// increment: while nothing has been found, it searches child i's subtree and moves to
			// the next child. Returns null when no match exists anywhere below root.
			Transform t = root.FindChild (name);
			for (int i = 0; t == null && i < root.childCount; t = FindRecursive(root.GetChild(i), name), i++);
			return t;
		}

		public static GameObject InstantiatePrefab(GameObject prefab, Transform parent = null, int index = -1)
		{
			if (prefab)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(prefab);

				if (parent)
				{
					// Passing false keeps the prefab's local position, rotation and scale relative
					// to the new parent, instead of preserving its world placement.
					gameObject.transform.SetParent(parent, false);
					// An index of -1 leaves the new object as the last sibling; the index is
					// ignored when no parent is given.
					if (index >= 0)
					{
						gameObject.transform.SetSiblingIndex(index);
					}
				}

				return gameObject;
			}

			return null;
		}

		public static T InstantiatePrefab<T>(GameObject prefab, Transform parent = null, int index = -1) where T : class
		{
			GameObject gameObject = InstantiatePrefab(prefab, parent, index);
			if (gameObject)
			{
				// GetComponent searches the root object only, so a T that sits on a child gives
				// null even though the object was still created.
				return gameObject.GetComponent<T>();
			}
			return null;
		}

		/// <summary>
		/// Same as above for a prefab referenced by one of its components.
		/// </summary>
		public static T InstantiatePrefab<T>(T prefab, Transform parent = null, int index = -1) where T : Component
		{
			return prefab ? InstantiatePrefab<T>(prefab.gameObject, parent, index) : null;
		}

		public static string GetHierarchyString(GameObject gameObject)
		{
			string hierarchyString = string.Empty;
			if (gameObject)
			{
				hierarchyString = gameObject.name;
				if (gameObject.transform && gameObject.transform.parent)
				{
					// Recurses up to the scene root, so a leaf under Root then Panel gives "Root >
					// Panel > Leaf"; a null object gives an empty string.
					hierarchyString = GetHierarchyString(gameObject.transform.parent.gameObject) + " > " + hierarchyString;
				}
			}
			return hierarchyString;
		}

	
		/// <summary>
		/// Color all the renderer inside the effect to the given color.
		/// </summary>
		/// <param name="effect">The effect we want to color.</param>
		/// <param name="color">The color we want to apply.</param>
		public static void ColorEffect(GameObject effect, Color color)
		{
			// Each helper runs with keepAlpha at its default of true, so sprites and particles
			// keep their own alpha, while mesh and trail tints take color's alpha.
			ColorMaterialChildren(effect, color);
			ColorChildrenParticleEffects(effect, color);
			ColorChildrenTrailRenderer(effect, color);
			ColorSpriteChildren(effect, color);
			ColorEffectPackage(effect, color);
		}

		/// <summary>
		/// Sets the skinned renderer material to a given value, mainly used for showing body on unit change.
		/// </summary>
		/// <param name="gameObject">The object to change renderers.</param>
		/// <param name="material">The material to use.</param>
		public static void SetSkinnedRendererMaterial(this GameObject gameObject, Material material)
		{
			if (material && gameObject)
			{
				// Without includeInactive, inactive children are skipped, and only each renderer's
				// main material is replaced, unlike SetRendererMaterial, which fills every slot.
				SkinnedMeshRenderer[] skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int i = 0; i < skinnedMeshRenderers.Length; i++)
				{
					skinnedMeshRenderers[i].material = material;
				}
			}
		}

		/// <summary>
		/// Sets the renderer material to a given value, mainly used for showing body on unit change.
		/// </summary>
		/// <param name="gameObject">The object to change renderers.</param>
		/// <param name="material">The material to use.</param>
		public static void SetRendererMaterial(GameObject gameObject, Material material)
		{
			if (material && gameObject)
			{
				SkinnedMeshRenderer[] skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int i = 0; i < skinnedMeshRenderers.Length; i++)
				{
					// .materials returns a copy of the array, so the filled array must be assigned
					// back for the change to take effect; the slot count stays the same.
					Material[] materials = skinnedMeshRenderers[i].materials;
					for (int j = 0; j < materials.Length; j++)
					{
						materials[j] = material;
					}

					skinnedMeshRenderers[i].materials = materials;
				}

				MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
				for (int i = 0; i < meshRenderers.Length; i++)
				{
					Material[] materials = meshRenderers[i].materials;
					for (int j = 0; j < materials.Length; j++)
					{
						materials[j] = material;
					}

					meshRenderers[i].materials = materials;
				}
			}
		}

		public static Camera GetGameCamera(bool ignoreNullCheck = false)
		{
			Camera gameCamera = null;
			// Only cameras Unity reports as enabled are searched; if several share the name, the
			// last one in the list wins.
			foreach (var camera in Camera.allCameras)
			{
				if (camera.name == "GameCamera")
				{
					gameCamera = camera;
				}
			}

			if (gameCamera == null && !ignoreNullCheck)
			{
				SPLogger.LogError("Could not find game camera!");
			}
			return gameCamera;
		}

		// Make tranform (which should be in game world) look like it was in ui camera
		public static void GameWorldToUiWorld(Transform transform, Camera uiCamera)
		{
			Camera gameCamera = RenderUtil.GetGameCamera();
			// Removes the game camera's rotation and applies the UI camera's, so the object faces
			// the UI camera the way it faced the game camera.
			Quaternion directionFix = Quaternion.Inverse(gameCamera.transform.rotation);
			Quaternion uiRotation = uiCamera.transform.rotation;
			transform.rotation = directionFix * uiRotation * transform.rotation;

			// Do screen conversion
			Vector3 worldPos = transform.position;

			// Get y and x position
			Vector3 uiWorldPos = uiCamera.ScreenToWorldPoint(gameCamera.WorldToScreenPoint(worldPos));
			// z is forced to 0 so the object sits on the UI plane whatever its depth in front of
			// the game camera was.
			uiWorldPos.z = 0;
			transform.position = uiWorldPos;

			// Shift position right for a second, and take diff in screen space to set scale
			Vector3 rightWorldPos = worldPos;
			// Measures how wide one game-world unit along x appears in UI units. For example, if
			// that unit spans 40 pixels on screen and the UI camera shows 100 pixels per unit,
			// scaleRatio is 0.4.
			rightWorldPos.x += 1;
			Vector3 rightUiWorldPos = uiCamera.ScreenToWorldPoint(gameCamera.WorldToScreenPoint(rightWorldPos));
			float scaleRatio = rightUiWorldPos.x - uiWorldPos.x;

			// Scale is multiplied rather than set, so calling this twice on the same transform
			// scales it again.
			transform.localScale *= scaleRatio;
		}
	}
}
