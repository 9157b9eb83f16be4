/*
 * A configuration asset that bundles the universe, tweak values, logic, menu, view and sound
 * setups, raycast layers and build settings; Load reads the asset named GlobalData from Resources,
 * which returns null if it is absent.
 */
using UnityEngine;
using landetor.Game;
using landetor.Scripts;
using landetor.Menu;
using landetor.GameLogic;
using landetor.Sound;

namespace landetor
{
	public class GlobalData : ScriptableObject
	{
		public Universe universe;
		public TweakValues tweakValues;
		public GameLogicConfig gameLogicConfig;
		public MenuSetup menuSetup;
		public GameViewSetup gameViewSetup;
		public SoundSetup soundSetup;

	    public LayerMask raycastableLayers;

		public ActiveBuildSettings activeBuildSettings;

		public static GlobalData Load()
		{
			return Resources.Load<GlobalData>("GlobalData");
		}
	}
}
