// Stand-in for CodeStage's Advanced FPS Counter counters (outside code that no registry serves):
// what each counter measures, the label text it would show and the settings it is given.

namespace CodeStage.AdvancedFPSCounter.CountersData
{
	using System;
	using Labels;
	using UnityEngine;

	public abstract class BaseCounterData
	{
		public bool Enabled { get; set; }
		public Color Color { get; set; }
		public LabelAnchor Anchor { get; set; }

		/// <summary>
		/// The label's text after the latest measurement.
		/// </summary>
		public string text { get; protected set; }

		protected BaseCounterData()
		{
			Enabled = true;
			Color = Color.white;
			text = string.Empty;
		}
	}

	public class FPSCounterData : BaseCounterData
	{
		private const float UpdateInterval = 0.5f;
		private const int WarningLevelValue = 50;
		private const int CriticalLevelValue = 20;

		private int frames;
		private float elapsed;

		public Color ColorWarning { get; set; }
		public Color ColorCritical { get; set; }

		public int LastValue { get; private set; }
		public FPSLevel CurrentFpsLevel { get; private set; }

		/// <summary>
		/// Frames counted over each half second give the rate; below 50 it is a warning, below 20
		/// critical.
		/// </summary>
		internal void Update(float deltaTime)
		{
			frames++;
			elapsed += deltaTime;
			if (elapsed < UpdateInterval)
			{
				return;
			}
			LastValue = Mathf.RoundToInt(frames / elapsed);
			frames = 0;
			elapsed = 0f;

			if (LastValue < CriticalLevelValue)
			{
				CurrentFpsLevel = FPSLevel.Critical;
			}
			else if (LastValue < WarningLevelValue)
			{
				CurrentFpsLevel = FPSLevel.Warning;
			}
			else
			{
				CurrentFpsLevel = FPSLevel.Normal;
			}
			text = "FPS: " + LastValue;
		}
	}

	public class MemoryCounterData : BaseCounterData
	{
		/// <summary>
		/// Managed memory in use, in bytes.
		/// </summary>
		public long LastTotalValue { get; private set; }

		internal void Update()
		{
			LastTotalValue = GC.GetTotalMemory(false);
			text = "MEM: " + (LastTotalValue / (1024f * 1024f)).ToString("0.00") + " MB";
		}
	}

	public class DeviceInfoCounterData : BaseCounterData
	{
		internal void Update()
		{
			text = "OS: " + SystemInfo.operatingSystem
				+ "\nDEVICE: " + SystemInfo.deviceModel
				+ "\nCPU: " + Environment.ProcessorCount + " cores"
				+ "\nSCREEN: " + Screen.width + "x" + Screen.height;
		}
	}
}
