/*
 * Serializable data describing a unit kind. UnitTypeData holds per-form base stats, per-level stat
 * tables, behaviour flags and movement timing. The UnitType ScriptableObject adds display text,
 * prefabs, skills, loot and a gem table. Its helpers localize names and read rune data from the
 * gem table, returning null when the table or the item is missing.
 */
using System.Collections.Generic;
using landetor.Content;
using landetor.Game.Behavior;
using landetor.Game.Loot;
using landetor.Game.Skills;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Game
{
	[System.Serializable]
	public class UnitData
	{
		public UnitData(string id, UnitTypeData data, string gemTableDataId, string attacksTableDataId, string unitBehaviourDefinitionDataId)
		{
		}
	}

	[System.Serializable]
	public class BaseStats
	{
		public UnitStats vanilla;
		public UnitStats attackBonus;
		public UnitStats large2x2Bonus;
		public UnitStats TLBonus;
		public UnitStats wall;

		/// <summary>
		/// Display stats are vanilla plus the attack bonus only; the wall, 2x2 and T/L bonuses are
		/// not included.
		/// </summary>
		public UnitStats GetDisplayStats()
		{
			UnitStats initial = new UnitStats(vanilla);
			initial.Add(attackBonus);
			return initial;
		}
	}

	[System.Serializable]
	public class UnitBehaviorWrapper
	{
		public string name;
		public UnitBehaviorDefinition definition;
		public KeyValuePairs data;
	}

	[System.Serializable]
	public class UnitTypeData
	{
		public string id;
		public UnitForm startingForm;
		public Vector2i size;
		public Rarity rarity;

		public BaseStats baseStats;
		public UnitStatsTable vanillaStatsTable;
		public UnitStatsTable attackBonusTable;
		public UnitStatsTable TLBonusTable;
		public UnitStatsTable large2x2BonusTable;
		public UnitStatsTable wallStatsTable;

		public UnitElement element;
		public int sortValue;

		public bool alwaysWall;
		public bool immortal;
		public bool doesNotTakeDamage;
		public bool ethereal;
		public bool fall;
		public bool spawnFromBehind;
		public bool matchable;
		/// <summary>
		/// scaleWithSize, stunnable and selectable default to true; the other flags default to
		/// false.
		/// </summary>
		public bool scaleWithSize = true;
		public bool stunnable = true;
		public bool selectable = true;
		public bool alreadyOnLevelInFirstWave;

		public AnimationCurve moveTween;
		public float moveDuration = 0.3f;

		public float deathDelay = 0.8f;
	}



	public class UnitType : SPScriptableObject
	{
		public bool dev;

		public UnitTypeData data;

		public string displayName;
		public string displayNamePlural;
		[TextArea]
		public string description;
		public UnitRole role;
		public UnitRace race;
		public Sprite icon;

		public bool player;

		public List<UnitBehaviorWrapper> behaviors;
		public List<LootNode> loot;

		public Chest dropsChest;

		public RuneTable gemTable;
		public int startRank;
        public UnitRankCost unitRankCost;

		public SkillDefinition attack;
		public SkillDefinition spell;
		public SkillDefinition kamikaze;

		public float startRotation;

		public float rotationRange = 25f;
		public float positionRange = 0.1f;

		public List<GameObject> unitPrefabs;
		public List<GameObject> playerSideOnlyPrefabs;
		public List<GameObject> wallPrefabs;
		public Material overrideMaterial;
		public Color artColor;

		public bool hiddenInWaves;

		public float summonCrystalRotation;

		public float menuScale;
		public float menuInCrystalScale;

		/// <summary>
		/// Unity calls this when the asset loads. menuScale is fixed first because
		/// menuInCrystalScale falls back to it: with both at 0, each becomes 1.
		/// </summary>
		private void OnEnable()
		{
			if (menuScale <= 0)
			{
				menuScale = 1.0f;
			}

			if (menuInCrystalScale <= 0)
			{
				menuInCrystalScale = menuScale;
			}
		}

		public string GetDisplayName()
		{
			return LocalizationUtil.GetString(displayName);
		}

		public string GetDisplayNameUpper()
		{
			return LocalizationUtil.GetString(displayName).ToUpper ();
		}

		/// <summary>
		/// An empty plural falls back to the localized singular plus "s", so "Goblin" gives
		/// "Goblins"; a set plural is localized itself.
		/// </summary>
		public string GetDisplayNamePlural ()
		{
			if (string.IsNullOrEmpty(displayNamePlural))
			{
				return GetDisplayName() + "s";
			}

			return LocalizationUtil.GetString(displayNamePlural);
		}

		/// <summary>
		/// Null when there is no gem table or it yields no item for this level.
		/// </summary>
		public RuneData GetEnemyRuneData(int level)
		{
			Item item = gemTable != null ? gemTable.GetEnemyRunes(level) : null;
			return item != null ? item.GetRuneData() : null;
		}

		public RuneData GetRuneData(int rank, int runeIndex)
		{
			Item item = gemTable != null ? gemTable.GetRune(rank, runeIndex) : null;
			return item != null ? item.GetRuneData() : null;
		}
	}
}
