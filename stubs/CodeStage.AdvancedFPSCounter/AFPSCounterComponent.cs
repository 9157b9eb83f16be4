// Stand-in for CodeStage's Advanced FPS Counter component (outside code that no registry serves): one counter object
// at a time, keeping the settings the game gives it and its counters'. It measures and draws nothing.

namespace CodeStage.AdvancedFPSCounter
{
	using Labels;
	using UnityEngine;

	public class AFPSCounter : MonoBehaviour
	{
		public static AFPSCounter Instance { get; private set; }

		public readonly FPSCounterData fpsCounter = new FPSCounterData();
		public readonly CounterData memoryCounter = new CounterData();
		public readonly CounterData deviceInfoCounter = new CounterData();

		public OperationMode OperationMode { get; set; }
		public int FontSize { get; set; }
		public int SortingOrder { get; set; }
		public bool Shadow { get; set; }
		public Color ShadowColor { get; set; }
		public Vector2 ShadowDistance { get; set; }
		public Vector2 PaddingOffset { get; set; }

		/// <summary>
		/// Adds the counter on an object of its own that outlives scene loads.
		/// </summary>
		public static void AddToScene()
		{
			var counterObject = new GameObject("Advanced FPS Counter");
			DontDestroyOnLoad(counterObject);
			Instance = counterObject.AddComponent<AFPSCounter>();
		}

		/// <summary>
		/// Destroys the counter's object.
		/// </summary>
		public static void Dispose()
		{
			Destroy(Instance.gameObject);
			Instance = null;
		}
	}

	public class CounterData
	{
		public bool Enabled { get; set; }
		public Color Color { get; set; }
		public LabelAnchor Anchor { get; set; }
	}

	public class FPSCounterData : CounterData
	{
		public Color ColorWarning { get; set; }
		public Color ColorCritical { get; set; }
	}
}
