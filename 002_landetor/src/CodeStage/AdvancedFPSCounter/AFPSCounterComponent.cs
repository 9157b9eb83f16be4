// Stand-in for CodeStage's Advanced FPS Counter component (outside code that no registry serves).
// It sits in the game's CodeStage folder because it uses the enums kept there (OperationMode,
// LabelAnchor). One counter object at a time: it measures the frame rate, the managed memory and
// the device's details for the counters that are enabled, and keeps each counter's label text and
// the display settings it is given; nothing is drawn.

namespace CodeStage.AdvancedFPSCounter
{
	using CountersData;
	using UnityEngine;

	public class AFPSCounter : MonoBehaviour
	{
		public static AFPSCounter Instance { get; private set; }

		public readonly FPSCounterData fpsCounter = new FPSCounterData();
		public readonly MemoryCounterData memoryCounter = new MemoryCounterData();
		public readonly DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();

		/// <summary>
		/// Disabled stops all counting; Background counts without labels to show.
		/// </summary>
		public OperationMode OperationMode { get; set; }
		public int FontSize { get; set; }
		public int SortingOrder { get; set; }
		public bool Shadow { get; set; }
		public Color ShadowColor { get; set; }
		public Vector2 ShadowDistance { get; set; }
		public Vector2 PaddingOffset { get; set; }

		/// <summary>
		/// Adds the counter on an object of its own that outlives scene loads; returns the one
		/// already there, if any.
		/// </summary>
		public static AFPSCounter AddToScene()
		{
			if (Instance != null)
			{
				return Instance;
			}
			var counterObject = new GameObject("Advanced FPS Counter");
			DontDestroyOnLoad(counterObject);
			return counterObject.AddComponent<AFPSCounter>();
		}

		/// <summary>
		/// Destroys the counter's object; Instance is null from this call on.
		/// </summary>
		public static void Dispose()
		{
			if (Instance != null)
			{
				Destroy(Instance.gameObject);
				Instance = null;
			}
		}

		private void Awake()
		{
			Instance = this;
			OperationMode = OperationMode.Normal;
			FontSize = 14;
			ShadowColor = Color.black;
			ShadowDistance = new Vector2(1, -1);
			PaddingOffset = new Vector2(5, 5);
		}

		private void Update()
		{
			if (OperationMode == OperationMode.Disabled)
			{
				return;
			}
			if (fpsCounter.Enabled)
			{
				fpsCounter.Update(Time.unscaledDeltaTime);
			}
			if (memoryCounter.Enabled)
			{
				memoryCounter.Update();
			}
			if (deviceInfoCounter.Enabled)
			{
				deviceInfoCounter.Update();
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
