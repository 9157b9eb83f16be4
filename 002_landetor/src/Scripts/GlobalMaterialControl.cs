/*
 * Pushes level grading, rim lighting, fog and vignette values into global shader properties and
 * RenderSettings, and sets vignette parameters on an animator. In play mode, Awake applies rim,
 * fog and tint once, and afterwards fog changes only through UpdateFog. In the editor, Update
 * reapplies all three every frame so inspector edits show at once. Vignette intensity is pushed
 * every frame in both modes. Awake caches the shader property IDs that every setter uses, so it
 * must run first.
 */
using System;
using UnityEngine;

namespace landetor.Scripts
{
	[ExecuteInEditMode]
	public class GlobalMaterialControl : MonoBehaviour
	{
		public Animator animator;

		[Header("End game Vignette")]
		private readonly int vignetteEnabled = Animator.StringToHash("VignetteEnabled");

		private readonly int vignetteHighlightEnabled = Animator.StringToHash("HighlightEnabled");

		[Range(0f, 1f)]
		public float globalVignetteIntensity = 1f;

		[Header("Level Grading")]
		public Color globalTintColor = Color.white;

		[Range(0f, 2f)]
		public float globalLightMapIntensity = 1f;

		public Color globalRimColor = Color.gray;

		[Range(0.1f, 2f)]
		public float globalRimPower = 1f;

		[Header("Level Fog")]
		public bool fogColorToCamera = true;

		public float fogStart = 315f;

		public float fogEnd = 345f;

		public Color fogColor = Color.cyan;

		public Color fogStartColor = Color.cyan;

		public Color verticalFogColor = Color.cyan;

		private Camera mainCamera;

		public float fogAmount;

		[Range(0f, 1f)]
		public float targetFog;

		public float verticalFogStart;

		public float verticalFogEnd = 1f;

		private int globalVignetteColorID;

		private int globalRimColorID;

		private int globalRimPowerID;

		private int globalTintColorID;

		private int globalLightMapIntensityID;

		private int globalUnitAmbientColorID;

		private int globalVerticalFogColorID;

		private int globalVerticalFogStartID;

		private int globalVerticalFogEndID;

		[Header("Units")]
		public Color globalUnitAmbientColor = Color.black;

		/// <summary>
		/// While true, both vignette setters leave the animator untouched.
		/// </summary>
		private bool vignetteBlocked;

		public void SetVignetteEnabled(bool enabled)
		{
			if ((bool)animator && !vignetteBlocked)
			{
				animator.SetBool(vignetteEnabled, enabled);
			}
		}

		public void SetVignetteHighlightEnabled(bool enabled)
		{
			if ((bool)animator && !vignetteBlocked)
			{
				animator.SetBool(vignetteHighlightEnabled, enabled);
			}
		}

		public void SetVignetteBlocked(bool blocked)
		{
			vignetteBlocked = blocked;
		}

		/// <summary>
		/// Creates a new object at the world origin that carries this component.
		/// </summary>
		public static void AddToScene()
		{
			new GameObject("GlobalMaterialController")
			{
				transform = 
				{
					position = new Vector3(0f, 0f, 0f)
				}
			}.AddComponent<GlobalMaterialControl>();
		}

		private void EndGameVignette()
		{
			Shader.SetGlobalFloat(globalVignetteColorID, globalVignetteIntensity);
		}

		private void SetRimColors()
		{
			Shader.SetGlobalColor(globalRimColorID, globalRimColor);
			Shader.SetGlobalFloat(globalRimPowerID, globalRimPower);
		}

		private void SetTintColors()
		{
			Shader.SetGlobalColor(globalTintColorID, globalTintColor);
			Shader.SetGlobalFloat(globalLightMapIntensityID, globalLightMapIntensity);
			Shader.SetGlobalColor(globalUnitAmbientColorID, globalUnitAmbientColor);
		}

		/// <summary>
		/// Stores the new blend and reapplies fog right away.
		/// </summary>
		public void UpdateFog(float targetFog)
		{
			this.targetFog = targetFog;
			SetFogColors();
		}

		/// <summary>
		/// Fog distances are pulled in by fogAmount times (1 - targetFog): with fogStart 315,
		/// fogEnd 345, fogAmount 100 and targetFog 0.25, fog runs from 240 to 270, while at
		/// targetFog 1 the full distances and fogColor apply.
		/// </summary>
		private void SetFogColors()
		{
			RenderSettings.fogColor = Color.Lerp(fogStartColor, fogColor, targetFog);
			RenderSettings.fogStartDistance = fogStart - fogAmount * (1f - targetFog);
			RenderSettings.fogEndDistance = fogEnd - fogAmount * (1f - targetFog);
			Shader.SetGlobalColor(globalVerticalFogColorID, verticalFogColor);
			Shader.SetGlobalFloat(globalVerticalFogStartID, verticalFogStart);
			Shader.SetGlobalFloat(globalVerticalFogEndID, verticalFogEnd);
			if (fogColorToCamera)
			{
				// The camera is looked up when first needed, and again if the cached one was
				// destroyed.
				if (!mainCamera)
				{
					mainCamera = Camera.main;
				}
				if ((bool)mainCamera)
				{
					// The background matches the fog color scaled by vignette intensity, e.g. 0.5
					// halves each channel.
					mainCamera.GetComponent<Camera>().backgroundColor = RenderSettings.fogColor * globalVignetteIntensity;
				}
			}
		}

		private void Awake()
		{
			globalVignetteColorID = Shader.PropertyToID("_GlobalVignetteColor");
			globalRimColorID = Shader.PropertyToID("_GlobalRimColor");
			globalRimPowerID = Shader.PropertyToID("_GlobalRimPower");
			globalTintColorID = Shader.PropertyToID("_GlobalTintColor");
			globalLightMapIntensityID = Shader.PropertyToID("_GlobalLightMapIntensity");
			globalUnitAmbientColorID = Shader.PropertyToID("_GlobalUnitAmbientColor");
			globalVerticalFogColorID = Shader.PropertyToID("_GlobalVerticalFogColor");
			globalVerticalFogStartID = Shader.PropertyToID("_GlobalVerticalFogStart");
			globalVerticalFogEndID = Shader.PropertyToID("_GlobalVerticalFogEnd");
			if (Application.isPlaying)
			{
				SetRimColors();
				SetFogColors();
				SetTintColors();
			}
		}

		private void Update()
		{
			if (!Application.isPlaying)
			{
				SetRimColors();
				SetFogColors();
				SetTintColors();
			}
			EndGameVignette();
		}
	}
}
