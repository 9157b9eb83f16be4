/*
 * Tuning data for the rainbow boss: the two fist unit types with their move patterns and respawn
 * delay, the boss skill and two fist skills used in rage mode, and per-color materials for its
 * sphere.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.Game.Skills;
using landetor.GameLogic.Board.Unit;
using UnityEngine;

namespace landetor.Game.Behavior
{
	public class TestBossRainbowBehaviorDefinition : UnitBehaviorDefinition
	{
		[Exposed] public UnitType leftFistUnit;
		
		[Exposed] public UnitType rightFistUnit;
	  
		[Exposed] public SkillDefinition skill1;

		[Exposed] public SkillDefinition fistMainSkill;
		
		[Exposed] public SkillDefinition fistAlternativeSkill;
		
		/// <summary>
		/// Compared against a float from the board's random; a roll at or below this picks
		/// fistMainSkill during rage mode.
		/// </summary>
		[Exposed] public float mainFistSkillProbability;

		/// <summary>
		/// X columns; a matching-color hit whose source covers any of them deals double damage.
		/// </summary>
		[Exposed] public List<int> weakspotPositions;

		public Color redColor;
		public Color yellowColor;
		public Color purpleColor;
		public Color greenColor;

		public Material redMaterial;
		public Material yellowMaterial;
		public Material greenMaterial;
		public Material purpleMaterial;

		public Material blueMaterial;

		[Exposed] public int stunDelay;
		[Exposed] public int leftFistOffsetX;
		[Exposed] public int leftFistOffsetY;
		[Exposed] public int rightFistOffsetX;
		[Exposed] public int rightFistOffsetY;

		[Exposed] public int fistRespawnTurns;
		
		[Exposed] public List<int> leftFistMovePattern;
		[Exposed] public List<int> rightFistMovePattern;
	}
}
