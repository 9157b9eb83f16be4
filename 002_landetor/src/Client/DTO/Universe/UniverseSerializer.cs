/*
 * Flattens an in-memory game universe into one JSON string of plain configuration DTOs, using
 * Newtonsoft.Json for the final step. SerializeUniverse is the only public entry point: it creates
 * a single UniverseConfigurationDto, fills it section by section through the private
 * Add...ToExportUniverse methods, and then fills the remaining fields inline. Those methods call
 * small To...Dto converters that turn object references into string ids and enums into strings.
 * The only shared state is the DTO being filled; each Add method only appends to its own
 * collection. Unsupported categories and enum values throw, which aborts the whole export, while
 * several softer data problems are only logged as warnings or errors.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.GameLogic;
using landetor.GameLogic.Board.Definition;
using static landetor.GameLogic.LevelData;
using landetor.Products;
using landetor.UserProgress;
using UnityEngine;
using landetor.GameLogic.Board.Unit;

namespace landetor.Client.DTO.Universe
{
	/// <summary>
	/// Stateless converter; every member is static and each call builds a fresh DTO graph, so
	/// concurrent calls share no data.
	/// </summary>
	public static class UniverseSerializer
	{
		/// <summary>
		/// Returns the JSON for the whole universe; universeDatabase is used only to look up each
		/// unit's summoning stone.
		/// </summary>
		public static string SerializeUniverse(Game.Universe universe, UniverseDatabase universeDatabase)
		{
			// Root DTO that every helper below appends to; entries in each list appear in the same
			// order as the universe's own collections.
			var universeConfiguration = new UniverseConfigurationDto();

			// Each section reads only from the universe and writes only its own DTO collection, so
			// these calls do not depend on each other's results.
			AddUnitsToExportUniverse(universe, universeConfiguration, universeDatabase);
			AddItemsToExportUniverse(universe, universeConfiguration);
			AddLootNodesToExportUniverse(universe, universeConfiguration);
			AddLocationsToExportUniverse(universe, universeConfiguration);
			AddSchedulersToExportUniverse(universe, universeConfiguration);
			AddRecipesToExportUniverse(universe, universeConfiguration);
			AddQuestsToExportUniverse(universe, universeConfiguration);
			AddChestsToExportUniverse(universe, universeConfiguration);
			AddRewardSchedulesToExportUniverse(universe, universeConfiguration);
			AddExperimentsToExportUniverse(universe, universeConfiguration);

			foreach (var levelXpTable in universe.levelXpTables)
			{
				// Both the named tables and the player table use the same converter, which copies
				// the per-level XP values in order.
				universeConfiguration.levelXpTables.Add(levelXpTable.name, ToLevelXpTableDto(levelXpTable));
			}
			universeConfiguration.playerLevelXpTable = ToLevelXpTableDto(universe.playerLevelXpTable);

			foreach (var item in universe.playerStartState.equipment)
			{
				// Each start-equipment item becomes a slot name (the slot enum's ToString) paired
				// with the item id.
				universeConfiguration.playerStartState.equipmentStartState.equipmentSlots.Add(new EquipmentSlotDto(item.GetEquipmentData().slot.ToString(), item.id));
			}

			// The bonus energy and extra max energy per level are copied element by element, so
			// index i in each table keeps the value for the same level as in the source.
			foreach (var bump in universe.energySettings.bonusEnergyPerLevel.energies)
			{
				universeConfiguration.levelEnergyBumpTable.energyBump.Add(bump);
			}
			foreach (var increase in universe.energySettings.extraMaxEnergyPerLevel.energies)
			{
				universeConfiguration.levelMaxEnergyBumpTable.energyBump.Add(increase);
			}
			foreach (var product in universe.products.products)
			{
				// Nested cost and content DTOs are built inline; the log hint passed to the loot
				// converter names the product so a chest warning can be traced back to it.
				var productConfigurationDto = new ProductConfigurationDto
				{
					id = product.productId,
					cost = new ProductCostConfigurationDto
					{
						gold = product.cost.gold,
						hc = product.cost.hc
					},
					content = new ProductContentConfigurationDto
					{
						lootReward = ToLootRewardDto(product.content.lootReward, "product with id: " + product.productId),
						energy = product.content.energy,
						requiresOnline = product.content.requiresOnline
					}
				};
				universeConfiguration.products.Add(product.productId, productConfigurationDto);
			}

			// Starting energy comes from the energy settings: the initial max amount and the
			// recharge delay in minutes.
			universeConfiguration.playerStartState.energyStartState.maxEnergy = universe.energySettings.initialMaxAmount;
			universeConfiguration.playerStartState.energyStartState.energyRechargeRateInMinutes = universe.energySettings.energyDelayInMinutes;

			// properties is replaced with a new instance here, so anything assigned to it earlier
			// would be lost; nothing earlier in this method touches it.
			universeConfiguration.properties = new PropertiesConfigurationDto();
			universeConfiguration.properties.difficultySetting.eliteDifficultyBump = universe.eliteDifficultyBump;
			universeConfiguration.properties.difficultySetting.heroicDifficultyBump = universe.heroicDifficultyBump;
			universeConfiguration.properties.standardItems.goldItemId = universe.standardItems.goldItem.id;
			universeConfiguration.properties.standardItems.hcItemId = universe.standardItems.hcItem.id;
			universeConfiguration.properties.standardItems.raidTicketItemId = universe.standardItems.raidTicketItem.id;
			universeConfiguration.properties.standardProducts.restartRaidProductId = universe.products.restartRaid.productId;
			// Converts to null when the universe has no global rank cost, because
			// ToUnitRankCostDto returns null for null input.
			universeConfiguration.properties.globalUnitRankCost = ToUnitRankCostDto(universe.unitRankCost);

			// Like properties, unlockProgression is replaced with a fresh object before its fields
			// are set.
			universeConfiguration.unlockProgression = new UnlockProgressionConfigurationDto();
			universeConfiguration.unlockProgression.unlock2x2AfterLocation = universe.unlocks.unlock2x2AfterLocation.id;
			universeConfiguration.unlockProgression.unlockDeleteAfterLocation = universe.unlocks.unlockDeleteAfterLocation.id;
			universeConfiguration.unlockProgression.unlockWallsAfterLocation = universe.unlocks.unlockWallsAfterLocation.id;
			// The moves and reinforce unlocks are the only optional ones here: a missing location
			// becomes an empty string rather than null. The other unlocks are dereferenced
			// directly.
			universeConfiguration.unlockProgression.unlockMovesAfterLocation = universe.unlocks.unlockMovesAfterLocation == null ? string.Empty : universe.unlocks.unlockMovesAfterLocation.id;
			universeConfiguration.unlockProgression.unlockReinforceAfterLocation = universe.unlocks.unlockReinforceAfterLocation == null ? string.Empty : universe.unlocks.unlockReinforceAfterLocation.id;
			universeConfiguration.unlockProgression.unlockColorBombAfterLocation = universe.unlocks.unlockColorBombAfterLocation.id;
			universeConfiguration.unlockProgression.unlockTLAfterLocation = universe.unlocks.unlockTLAfterLocation.id;
			universeConfiguration.unlockProgression.matchFiveUnitId = universe.unlocks.matchFiveUnit.data.id;
			// Uses default Newtonsoft settings, so fields that are still null are written as JSON
			// nulls rather than omitted.
			var serialized = JsonConvert.SerializeObject(universeConfiguration);
			return serialized;
		}

		/// <summary>
		/// Copies shards-per-rank and gold-cost-per-rank lists in order; null input maps to null so
		/// callers can pass optional rank costs straight through.
		/// </summary>
		private static UnitRankCostConfigurationDto ToUnitRankCostDto(UnitRankCost unitRankCost)
		{
			if (unitRankCost == null)
			{
				return null;
			}

			var unitRankCostConfigurationDto = new UnitRankCostConfigurationDto();
			foreach (var shards in unitRankCost.shardsAtRank)
			{
				unitRankCostConfigurationDto.shardsAtRank.Add(shards);
			}
			foreach (var goldCost in unitRankCost.goldCostToSlotInAtRank)
			{
				unitRankCostConfigurationDto.goldCostToSlotInAtRank.Add(goldCost);
			}

			return unitRankCostConfigurationDto;
		}

		/// <summary>
		/// Copies levelXp values one by one into the DTO's list; index i in the output is the same
		/// entry as index i in levelXpTable.data.levelXp.
		/// </summary>
		private static LevelXpTableConfigurationDto ToLevelXpTableDto(LevelXpTable levelXpTable)
		{
			var levelXpTableConfigurationDto = new LevelXpTableConfigurationDto();

			foreach (var xp in levelXpTable.data.levelXp)
			{
				levelXpTableConfigurationDto.levelXp.Add(xp);
			}

			return levelXpTableConfigurationDto;
		}

		/// <summary>
		/// Maps difficulties to upper-case strings, for example Difficulty.Medium becomes "MEDIUM".
		/// Any other value throws ArgumentOutOfRangeException, which aborts the export of the quest
		/// being processed.
		/// </summary>
		private static string ToDifficultyString(Difficulty difficulty)
		{
			switch (difficulty)
			{
				case Difficulty.Easy:
					return "EASY";
				case Difficulty.Medium:
					return "MEDIUM";
				case Difficulty.Hard:
					return "HARD";
				default:
					throw new ArgumentOutOfRangeException("difficulty", difficulty, null);
			}
		}

		/// <summary>
		/// Each experiment becomes a DTO keyed by its experimentId as a string. Its groups keep
		/// their description and weight, plus test data built against the same universe.
		/// </summary>
		private static void AddExperimentsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var experiment in universe.experiments.experiments)
			{
				var experimentDto = new ExperimentConfigurationDto();
				experimentDto.experimentId = experiment.experimentId.ToString();
				experimentDto.assignableFromClient = experiment.assignableFromClient;
				// groups is assigned a new list before the loop so each experiment gets its own
				// list of group DTOs.
				experimentDto.groups = new List<ExperimentGroupConfigurationDto>();
				foreach (var experimentGroup in experiment.groups)
				{
					var experimentGroupDto = new ExperimentGroupConfigurationDto();
					experimentGroupDto.description = experimentGroup.description;
					experimentGroupDto.weight = experimentGroup.weight;
					experimentGroupDto.experimentGroupTestData = ToExperimentGroupTestData(experimentGroup, universe);
					experimentDto.groups.Add(experimentGroupDto);
				}

				universeConfiguration.experiments.Add(experimentDto.experimentId, experimentDto);
			}
		}

		/// <summary>
		/// Builds per-group overrides. Each location mapping gets one encounter DTO per encounter
		/// of the mapping's own level, not of the location's default level. Each loot item mapping
		/// is stored as from-item id to to-item id.
		/// </summary>
		private static ExperimentGroupTestDataDto ToExperimentGroupTestData(ExperimentGroup experimentGroup, Game.Universe universe)
		{
			var experimentGroupTestDataDto = new ExperimentGroupTestDataDto();
			experimentGroupTestDataDto.locationTestConfigurations = new List<LocationTestConfigurationDto>();
			foreach (var locationLevelMapping in experimentGroup.experimentGroupTestData.locationLevelMappings)
			{
				var locationTestConfiguration = new LocationTestConfigurationDto();
				locationTestConfiguration.locationId = locationLevelMapping.location.id;
				// The index is passed through, not just the encounter, because
				// ToEncounterConfigurationDto treats index 0 differently from later encounters.
				for (int i = 0; i < locationLevelMapping.level.encounters.Count; i++)
				{
					var encounterConfigurationDto = ToEncounterConfigurationDto(universe, locationLevelMapping.location, locationLevelMapping.level, i);
					locationTestConfiguration.encounters.Add(encounterConfigurationDto);
				}
				experimentGroupTestDataDto.locationTestConfigurations.Add(locationTestConfiguration);
			}

			foreach (var lootItemMapping in experimentGroup.experimentGroupTestData.lootItemMappings)
			{
				experimentGroupTestDataDto.lootItemMappings.Add(lootItemMapping.fromItem.id, lootItemMapping.toItem.id);
			}

			return experimentGroupTestDataDto;
		}

		/// <summary>
		/// Chests are keyed by chest id. lootNodeId is left at the DTO's default when a chest has
		/// no loot node, while upgradeChestId is set to null explicitly when there is no upgrade
		/// chest.
		/// </summary>
		private static void AddChestsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var chest in universe.chests)
			{
				var chestConfiguration = new ChestConfigurationDto();
				chestConfiguration.chestId = chest.id;

				if (chest.lootNode != null)
				{
					chestConfiguration.lootNodeId = chest.lootNode.id;
				}

				chestConfiguration.upgradeChance = chest.upgradeChance;
				chestConfiguration.upgradeChestId = (chest.upgradeChest != null) ? chest.upgradeChest.id : null;

				universeConfiguration.chests.Add(chest.id, chestConfiguration);
			}
		}

		/// <summary>
		/// Builds one LevelDto per location that has a level; locations whose level tests false are
		/// skipped by the continue below.
		/// </summary>
		private static void AddLevelsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var location in universe.locations)
			{
				if (!location.level)
				{
					continue;
				}
				var level = location.level;
				var levelDto = new LevelDto();
				levelDto.levelId = level.data.id;
				levelDto.movesPerTurn = level.data.movesPerTurn;
				levelDto.disableTurnSequence = level.data.disableTurnSequence;
				levelDto.hideHpFromHud = level.data.hideHpFromHud;
				levelDto.playerCanCrit = level.data.playerCanCrit;
				levelDto.canUseHeroSkills = level.data.canUseHeroSkills;
				// Move turns, enemy units, player colors and the grid are each converted by the
				// helpers that follow.
				levelDto.moveTurns = ToMoveTurnDtoList(level.data.moveTurns);
				levelDto.gameEndConditions = new GameEndConditionsDto();
				levelDto.gameEndConditions.winAfterTurns = level.data.gameEndConditions.winAfterTurns;
				levelDto.gameEndConditions.loseAfterTurns = level.data.gameEndConditions.winAfterTurns;
				levelDto.levelRestrictions = new LevelRestrictionsDto();
				levelDto.levelRestrictions.forceRanged = level.data.levelRestrictions.forceRanged;
				levelDto.editorEnemyLevel = level.data.editorEnemyLevel;
				levelDto.editorPlayerLevel = level.data.editorPlayerLevel;
				// The level's reinforcementPool value is stored under the DTO field
				// maxUnitsOnBoard.
				levelDto.maxUnitsOnBoard = level.data.reinforcementPool;
				levelDto.enemyReinfocementPool = level.data.enemyReinforcementPool;
				levelDto.aiBattle = level.data.aiBattle;
				levelDto.pvp = level.data.pvp;
				levelDto.enemyMirrorUnits = level.data.enemyMirrorUnits;
				levelDto.trainingLevel = level.data.trainingLevel;
				levelDto.enemyUnits = ToUnitDifficultyDtos(level.enemyUnits);
				levelDto.playerUnitColors = ToPlayerUnitColors(level.playerUnitColors);
				levelDto.gridDefinition = ToGridDefinitionDto(level.gridDefinition);
				levelDto.name = level.name;
				levelDto.mission = level.mission;
				levelDto.hideEnemyTiles = level.hideEnemyTiles;
				universeConfiguration.levels.Add(levelDto);
			}
		}

		/// <summary>
		/// The grid keeps its dimensions, the slot list, and two wave lists (waves and
		/// reinforcements) that share one converter.
		/// </summary>
		private static GridDefinitionDto ToGridDefinitionDto(GridDefinition gridDefinition)
		{
			return new GridDefinitionDto
			{
				sizeX = gridDefinition.sizeX,
				sizeY = gridDefinition.sizeY,
				slots = ToGridSlotDefinitionDtos(gridDefinition.slots),
				waves = ToWaveDtos(gridDefinition.waves),
				reinforcements = ToWaveDtos(gridDefinition.reinforcements)
			};
		}

		/// <summary>
		/// Produces one slot DTO per source slot in array order, so a slot's position in the flat
		/// list matches its position in the grid definition.
		/// </summary>
		private static List<GridSlotDefinitionDto> ToGridSlotDefinitionDtos(GridSlotDefinition[] slots)
		{
			var slotDefinitions = new List<GridSlotDefinitionDto>();
			foreach (var slot in slots)
			{
				var gridSlotDefinitionDto = new GridSlotDefinitionDto();
				gridSlotDefinitionDto.isVoid = slot.isVoid;
				gridSlotDefinitionDto.isBlockerVoid = slot.isBlockerVoid;
				gridSlotDefinitionDto.spawner = ToSpawnerDefinitionDto(slot.spawner);
				slotDefinitions.Add(gridSlotDefinitionDto);
			}

			return slotDefinitions;
		}

		/// <summary>
		/// Copies the spawner timing and limit settings, then converts the weighted unit list.
		/// </summary>
		private static SpawnerDefinitionDto ToSpawnerDefinitionDto(SpawnerDefinition spawner)
		{
			return new SpawnerDefinitionDto
			{
				spawnChance = spawner.spawnChance,
				spawnTurnInsurance = spawner.spawnTurnInsurance,
				minTurnsBetweenSpawns = spawner.minTurnsBetweenSpawns,
				randomUnits = spawner.randomUnits,
				startDelay = spawner.startDelay,
				delayAfterDeathOfSpawnedUnit = spawner.delayAfterDeathOfSpawnedUnit,
				maxSpawnedUnits = spawner.maxSpawnedUnits,
				unitSpawnWeights = ToUnitSpawnWeightDtos(spawner.units)
			};
		}

		/// <summary>
		/// Each entry records the unit id, the unit form enum name as a string, its weight, and its
		/// instance data.
		/// </summary>
		private static List<UnitSpawnWeightDto> ToUnitSpawnWeightDtos(UnitSpawnWeight[] units)
		{
			var unitSpawnWeights = new List<UnitSpawnWeightDto>();
			foreach (var unit in units)
			{
				var unitSpawnWeight = new UnitSpawnWeightDto();
				unitSpawnWeight.unitId = unit.unitType.data.id;
				unitSpawnWeight.unitForm = unit.unitForm.ToString();
				unitSpawnWeight.weight = unit.weight;
				unitSpawnWeight.waveItemInstanceData = ToWaveItemInstanceDataDto(unit.instanceData);
				unitSpawnWeights.Add(unitSpawnWeight);
			}

			return unitSpawnWeights;
		}

		/// <summary>
		/// Flattens instance data into two lists of key/value pairs, bools first and then ints,
		/// each in the order the instance data enumerates them.
		/// </summary>
		private static WaveItemInstanceDataDto ToWaveItemInstanceDataDto(WaveItemInstanceData instanceData)
		{
			var waveItemInstanceDataDto = new WaveItemInstanceDataDto();

			foreach (var boolPair in instanceData.GetBools())
			{
				var boolPairDto = new BoolPairDto { key = boolPair.Key, value = boolPair.Value };
				waveItemInstanceDataDto.bools.Add(boolPairDto);
			}

			foreach (var intPair in instanceData.GetInts())
			{
				var intPairDto = new IntPairDto { key = intPair.Key, value = intPair.Value };
				waveItemInstanceDataDto.ints.Add(intPairDto);
			}

			return waveItemInstanceDataDto;
		}

		/// <summary>
		/// Copies only spawnRandomUnits and the wave's sizeX and sizeY into each WaveDto.
		/// </summary>
		private static List<WaveDto> ToWaveDtos(List<Wave> waves)
		{
			var waveDtos = new List<WaveDto>();
			foreach (var wave in waves)
			{
				var waveDto = new WaveDto();
				waveDto.spawnRandomUnits = wave.spawnRandomUnits;
				waveDto.sizeX = wave.sizeX;
				waveDto.sizeY = wave.sizeY;
				waveDtos.Add(waveDto);
			}

			return waveDtos;
		}

		/// <summary>
		/// Like the spawn weights, each wave item keeps the unit id and the form name; it also
		/// carries overrideStats, a full stats copy and its instance data.
		/// </summary>
		private static List<WaveItemDto> ToWaveItemDtos(WaveItem[] waveItems)
		{
			var waveItemDtos = new List<WaveItemDto>();
			foreach (var waveItem in waveItems)
			{
				var waveItemDto = new WaveItemDto();
				waveItemDto.unitId = waveItem.unitType.data.id;
				waveItemDto.unitForm = waveItem.unitForm.ToString();
				waveItemDto.overrideStats = waveItem.overrideStats;
				waveItemDto.unitStats = ToUnitStatsDto(waveItem.unitStats);
				waveItemDto.instanceData = ToWaveItemInstanceDataDto(waveItem.instanceData);
				waveItemDtos.Add(waveItemDto);
			}

			return waveItemDtos;
		}

		/// <summary>
		/// Straight field-for-field copy of the unit's combat stats.
		/// </summary>
		private static UnitStatsDto ToUnitStatsDto(UnitStats unitStats)
		{
			return new UnitStatsDto
			{
				strength = unitStats.strength,
				spellPower = unitStats.spellPower,
				growth = unitStats.growth,
				linkedBonus = unitStats.linkedBonus,
				fuseBonus = unitStats.fuseBonus,
				strengthCeiling = unitStats.strengthCeiling,
				attackDelay = unitStats.attackDelay,
				critChance = unitStats.critChance,
				critMultiplier = unitStats.critMultiplier,
				blockChance = unitStats.blockChance
			};
		}
		/// <summary>
		/// Stores each UnitElement by its enum name via ToString.
		/// </summary>
		private static List<string> ToPlayerUnitColors(List<UnitElement> playerUnitColors)
		{
			var playerUnitColorStrings = new List<string>();
			foreach (var playerUnitColor in playerUnitColors)
			{
				playerUnitColorStrings.Add(playerUnitColor.ToString());
			}

			return playerUnitColorStrings;

		}
		/// <summary>
		/// Pairs each enemy unit id with its per-unit enemy level adjustment.
		/// </summary>
		private static List<UnitDifficultyDto> ToUnitDifficultyDtos(List<GameLogic.UnitDifficulty> levelDifficulties)
		{
			var unitDifficultyDtos = new List<UnitDifficultyDto>();
			foreach (var levelDifficulty in levelDifficulties)
			{
				unitDifficultyDtos.Add(new UnitDifficultyDto
				{
					unitId = levelDifficulty.type.data.id,
					enemyLevelAdjustment = levelDifficulty.enemyLevelAdjustment
				});
			}

			return unitDifficultyDtos;
		}
		/// <summary>
		/// Copies each moves turn's turn number, move count, turn-sequence flag and
		/// end-when-all-matched flag.
		/// </summary>
		private static List<MoveTurnDto> ToMoveTurnDtoList(List<MovesTurn> moveTurns)
		{
			var moveTurnDtos = new List<MoveTurnDto>();
			foreach (var moveTurn in moveTurns)
			{
				moveTurnDtos.Add(new MoveTurnDto
				{
					turn = moveTurn.turn,
					moves = moveTurn.moves,
					showTurnSequence = moveTurn.showTurnSequence,
					endWhenAllUnitsMatched = moveTurn.endWhenAllUnitsMatched
				});
			}

			return moveTurnDtos;
		}

		/// <summary>
		/// Each quest is keyed by its id. Start and claim locations become null when unset, and the
		/// name-based hints passed to the lock and loot converters identify the quest in log
		/// output.
		/// </summary>
		private static void AddQuestsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var quest in universe.quests)
			{
				var questDto = new QuestConfigurationDto();
				questDto.questId = quest.id;
				questDto.questType = ToQuestType(quest.category);
				questDto.@lock = ToLockDto(quest.unlockCriteria, "quest " + quest.name);
				questDto.questStartLocationId = quest.startCriteria.location == null ? null : quest.startCriteria.location.id;
				questDto.questClaimLocationId = quest.end.location == null ? null : quest.end.location.id;
				questDto.devQuest = quest.devOnly;
				questDto.questReward.requiresOnline = quest.reward.requiresOnline;
				questDto.questReward.lootReward = ToLootRewardDto(quest.reward.lootReward, "quest with id: " + quest.id);

				// Each supported objective type becomes its own DTO subclass with a type string.
				// That string does not always match the enum name: RaidLocation is written as
				// "RaidLocations".
				foreach (var objective in quest.objectives)
				{
					switch (objective.questObjectiveType)
					{
						case QuestObjective.QuestObjectiveType.PlayLocations:
							var completeLocationsObjective = new PlayLocationsQuestObjectiveConfigurationDto();
							completeLocationsObjective.type = "PlayLocations";
							completeLocationsObjective.locationCount = objective.completeNumLocations;
							completeLocationsObjective.requiresLocationComplete = objective.requiredLocationsComplete;
							// Both lists are converted element-wise, so an unsupported difficulty
							// throws from ToDifficultyString in the middle of this conversion.
							completeLocationsObjective.difficulties = objective.validDifficulties.ConvertAll<string>(d => ToDifficultyString(d));
							completeLocationsObjective.locationIds = objective.validLocations.ConvertAll<string>(l => l.id);
							questDto.objectives.Add(completeLocationsObjective);
							break;
						case QuestObjective.QuestObjectiveType.KillEnemyUnitTypes:
							var killEnemyObjective = new KillEnemyUnitTypesQuestObjectiveConfigurationDto();
							killEnemyObjective.type = "KillEnemyUnitTypes";
							killEnemyObjective.killCount = objective.killCount;
							// The DTO takes a list, but it is filled with exactly one unit id,
							// from killEnemy.
							killEnemyObjective.killUnits = new List<string>() { objective.killEnemy.data.id };
							questDto.objectives.Add(killEnemyObjective);
							break;
						case QuestObjective.QuestObjectiveType.ReachPlayerLevel:
							// An objective of this type stops the whole serialization instead of
							// being skipped.
							throw new NotSupportedException("NO SUPPORT FOR 'REACH PLAYER LEVEL' QUEST OBJECTIVE TYPE ON SERVER. YET.");
						// Undefined objectives are silently dropped, so a quest can end up with
						// fewer objectives than its source.
						case QuestObjective.QuestObjectiveType.Undefined:
							break;
						case QuestObjective.QuestObjectiveType.CompleteAllDailyQuests:
							var completeAllDailyQuestsObjective = new CompleteAllDailyQuestsObjectiveConfigurationDto();
							completeAllDailyQuestsObjective.type = "CompleteAllDailyQuests";
							questDto.objectives.Add(completeAllDailyQuestsObjective);
							break;
						case QuestObjective.QuestObjectiveType.SlotOrUpgradeUnit:
							var slotOrUpgradeUnitQuestObjectiveConfigurationDto = new SlotOrUpgradeUnitQuestObjectiveConfigurationDto();
							slotOrUpgradeUnitQuestObjectiveConfigurationDto.type = "SlotOrUpgradeUnit";
							questDto.objectives.Add(slotOrUpgradeUnitQuestObjectiveConfigurationDto);
							break;
						case QuestObjective.QuestObjectiveType.RaidLocation:
							var raidLocationsQuestObjectiveConfigurationDto = new RaidLocationsQuestObjectiveConfigurationDto();
							raidLocationsQuestObjectiveConfigurationDto.type = "RaidLocations";
							raidLocationsQuestObjectiveConfigurationDto.raidCount = objective.raidCount;
							questDto.objectives.Add(raidLocationsQuestObjectiveConfigurationDto);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				universeConfiguration.quests.Add(quest.id, questDto);
			}
		}

		/// <summary>
		/// Only Main (written as "STORY") and Daily (written as "DAILY") are exportable; Event and
		/// Optional quests throw ArgumentException, and any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static string ToQuestType(QuestCategory category)
		{
			switch (category)
			{
				case QuestCategory.Main:
					return "STORY";
				case QuestCategory.Daily:
					return "DAILY";
				case QuestCategory.Event:
					throw new ArgumentException("trying to serialize an event quest, which we know nothing of right now.");
				case QuestCategory.Optional:
					throw new ArgumentException("trying to serialize an optional quest, which we know nothing of right now.");
				default:
					throw new ArgumentOutOfRangeException("category", category, null);
			}
		}

		/// <summary>
		/// Components whose item is null are logged and skipped. For example, a recipe with three
		/// components where one is null exports two components. The single result is always written
		/// as a one-entry results list.
		/// </summary>
		private static void AddRecipesToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var recipe in universe.recipes)
			{
				var recipeConfigurationDto = new RecipeConfigurationDto();
				recipeConfigurationDto.recipeId = recipe.id;

				foreach (var component in recipe.components)
				{
					if (component.item == null)
					{
						SPLogger.LogWarning("Recipe with id: " + recipe.id + " has a component with a null-item (or is null). Skipping that item");
						continue;
					}

					recipeConfigurationDto.components.Add(new ItemAmountConfigurationDto(component.item.id, component.itemAmount));
				}
				recipeConfigurationDto.results.Add(new ItemAmountConfigurationDto(recipe.result.item.id, recipe.result.itemAmount));

				universeConfiguration.recipes.Add(recipeConfigurationDto);
			}
		}

		/// <summary>
		/// Only SchedulerType.Generic can be exported; any other scheduler type throws, aborting
		/// the export.
		/// </summary>
		private static void AddSchedulersToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var scheduler in universe.schedulers)
			{
				var schedulerConfigurationDto = new SchedulerConfigurationDto();
				schedulerConfigurationDto.openForMinimumMinutes = scheduler.openForMinimumMinutes;
				schedulerConfigurationDto.schedulerId = scheduler.id;
				SchedulerDataConfigurationDto schedulerData;
				switch (scheduler.type)
				{
					case SchedulerType.Generic:
						schedulerData = ToGenericSchedulerDto(scheduler);
						// The type string is set after the converter returns, so the generic DTO
						// carries this label in the output.
						schedulerData.type = "GenericSchedulerData";
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				schedulerConfigurationDto.schedulerData = schedulerData;

				universeConfiguration.schedulers.Add(schedulerConfigurationDto);
			}
		}

		/// <summary>
		/// Dungeon entrances copy their own completion, reset and pug flags. Timed events that are
		/// not dungeon entrances get fixed values: complete true, reset true, pug false. Every
		/// other location leaves dungeonProperties at the DTO's default.
		/// </summary>
		private static void AddLocationsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var location in universe.locations)
			{
				var locationConfiguration = new LocationConfigurationDto();
				// The dungeon check comes first, so a location that is both a dungeon entrance and
				// a timed event keeps its own flags.
				if (location.isDungeonEntrance)
				{
					locationConfiguration.dungeonProperties = new DungeonPropertiesConfigurationDto();
					locationConfiguration.dungeonProperties.completeOnCompletingLocations = location.completeOnCompletingLocations;
					locationConfiguration.dungeonProperties.resetLocationsOnComplete = location.resetLocationsOnComplete;
					locationConfiguration.dungeonProperties.pug = location.pug;
				}
				else if (location.IsTimedEvent)
				{
					locationConfiguration.dungeonProperties = new DungeonPropertiesConfigurationDto();
					locationConfiguration.dungeonProperties.completeOnCompletingLocations = true;
					locationConfiguration.dungeonProperties.resetLocationsOnComplete = true;
					locationConfiguration.dungeonProperties.pug = false;
				}

				locationConfiguration.locationId = location.id;
				locationConfiguration.locationMarkerId = location.locationMarkerId;
				locationConfiguration.locationOrder = location.order;
				locationConfiguration.@lock = ToLockDto(location.unlockCriteria, "location " + location.name);

				// Locations without a level get no encounters and no trainingLevel value;
				// otherwise each encounter of the level becomes one entry, in index order.
				if (location.level)
				{
					locationConfiguration.trainingLevel = location.level.data.trainingLevel;
					for (int i = 0; i < location.level.encounters.Count; i++)
					{
						var encounterConfigurationDto = ToEncounterConfigurationDto(universe, location, location.level, i);
						locationConfiguration.encounters.Add(encounterConfigurationDto);
					}
				}
				universeConfiguration.locations.Add(locationConfiguration);
			}
		}

		/// <summary>
		/// Builds one encounter's DTO. Only encounters after the first get a raid configuration and
		/// the universe-wide raid scheduler id. For example, with three encounters, index 0 has
		/// neither, and indexes 1 and 2 both get numRaidsPerRestart and the same schedulerId.
		/// </summary>
		private static EncounterConfigurationDto ToEncounterConfigurationDto(Game.Universe universe, Location location, GameLogic.Level level, int encounterIndex)
		{
			var encounter = level.encounters[encounterIndex];
			var encounterConfigurationDto = new EncounterConfigurationDto();

			encounterConfigurationDto.afterCompleteState = ToAfterCompleteState(location.afterCompleteState);
			if (encounterIndex > 0)
			{
				encounterConfigurationDto.raidConfiguration = new RaidConfigurationDto();
				encounterConfigurationDto.raidConfiguration.numRaidsPerRestart = universe.raidConfiguration.numRaidsPerRestart;
				encounterConfigurationDto.schedulerId = universe.raidConfiguration.scheduler.id;
			}

			// levelId is null when level tests false.
			encounterConfigurationDto.levelId = level ? level.data.id : null;

			encounterConfigurationDto.energyCost = encounter.energyCost;
			encounterConfigurationDto.baseEnemyLevelFollowsPlayerLevel = location.baseDifficultyFollowsPlayerLevel;
			encounterConfigurationDto.enemyLevel = encounter.enemyLevel;
			// The hint names the location, and the first-time reward's hint is prefixed with
			// "first time" so warnings say which of the two rewards is affected.
			var logHint = "location with id: " + location.id;
			encounterConfigurationDto.encounterReward = ToEncounterRewardDto(encounter.reward, logHint);
			encounterConfigurationDto.startRequiresOnline = location.startRequiresOnline;

			return encounterConfigurationDto;
		}

		/// <summary>
		/// Writes the enum name as a string for the three known states; any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static string ToAfterCompleteState(Location.AfterCompleteState afterCompleteState)
		{
			switch (afterCompleteState)
			{
				case Location.AfterCompleteState.Available:
					return "Available";
				case Location.AfterCompleteState.Hidden:
					return "Hidden";
				case Location.AfterCompleteState.Locked:
					return "Locked";
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Converts both the normal and the first-time loot rewards, but returns a reward DTO only
		/// when the converted normal reward is non-null; otherwise the encounter's reward is null.
		/// </summary>
		private static EncounterRewardConfigurationDto ToEncounterRewardDto(EncounterReward encounterReward, string logHint)
		{
			var lootReward = ToLootRewardDto(encounterReward.lootReward, logHint);
			var firstTimeLootReward = ToLootRewardDto(encounterReward.firstTimeLootReward, "first time " + logHint);
			if (lootReward != null)
			{
				return new EncounterRewardConfigurationDto
				{
					lootReward = lootReward,
					firstTimeLootReward = firstTimeLootReward,
					requiresOnline = encounterReward.requiresOnline
				};
			}

			return null;
		}

		/// <summary>
		/// Chest and or-loot references become ids, or null when unset. Guaranteed items become id
		/// and amount pairs. For example, numChests = 2 with no chest gives chestId null and
		/// numChests 2, and logs a warning that includes the hint.
		/// </summary>
		private static LootRewardConfigurationDto ToLootRewardDto(LootReward lootReward, string logHint)
		{
			var lootRewardConfigurationDto = new LootRewardConfigurationDto();
			lootRewardConfigurationDto.chestId = lootReward.chest != null ? lootReward.chest.id : null;
			lootRewardConfigurationDto.numChests = lootReward.numChests;
			lootRewardConfigurationDto.xp = lootReward.xp;
			lootRewardConfigurationDto.guaranteedItems = lootReward.guaranteed.ConvertAll<ItemAmountConfigurationDto>(x => ToItemAmountDto(x));
			lootRewardConfigurationDto.orLootNodeId = lootReward.orLoot != null ? lootReward.orLoot.id : null;

			if (lootReward.numChests > 0 && lootReward.chest == null)
			{
				SPLogger.LogWarning("LootReward for " + logHint + " has numChests > 0, but no chest defined. FIX IT!!");
			}

			return lootRewardConfigurationDto;
		}

		/// <summary>
		/// Each loot node keeps its roll count bounds. Each roll keeps its level range, weight and
		/// roll bounds, and links to either a nested loot node or an item node.
		/// </summary>
		private static void AddLootNodesToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var lootNode in universe.lootNodes)
			{
				var lootNodeConfigurationDto = new LootNodeConfigurationDto();

				lootNodeConfigurationDto.lootNodeId = lootNode.id;
				lootNodeConfigurationDto.numRollsMax = lootNode.numRollsMax;
				lootNodeConfigurationDto.numRollsMin = lootNode.numRollsMin;

				lootNodeConfigurationDto.rolls = new List<LootRollConfigurationDto>();
				// This assignment replaces the empty list created on the previous line.
				lootNodeConfigurationDto.rolls = lootNode.rolls.ConvertAll<LootRollConfigurationDto>(x =>
					new LootRollConfigurationDto()
					{
						levelRangeMax = x.levelRangeMax,
						levelRangeMin = x.levelRangeMin,
						weight = x.weight,
						minRolls = x.minRolls,
						maxRolls = x.maxRolls,
						lootNodeId = x.lootNode != null ? x.lootNode.id : string.Empty,
						itemNode = ToItemNodeDto(x)
					});


				universeConfiguration.lootNodes.Add(lootNodeConfigurationDto);
			}
		}

		/// <summary>
		/// Every item keeps its id and name, with the category name as default. Only creature
		/// stones and statues get extra data, and two categories are renamed in the output:
		/// CreatureStone becomes "SummoningStone" and Rune becomes "UnitRune".
		/// </summary>
		private static void AddItemsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var item in universe.items)
			{
				var itemDataConfigurationDto = new ItemDataConfigurationDto() { category = item.category.ToString(), itemId = item.id, name = item.name };
				switch (item.category)
				{
					case ItemCategory.None:
						break;
					case ItemCategory.Currency:
						break;
					case ItemCategory.Materials:
						break;
					case ItemCategory.Equipment:
						break;
					case ItemCategory.CreatureStone:
						itemDataConfigurationDto.summoningStoneData = new SummoningStoneDataConfigurationDto();
						itemDataConfigurationDto.summoningStoneData.numNeeded = item.GetSummoningStoneData().numNeeded;
						// A stone records how many are needed, the rank the unit is summoned at,
						// and the unit id it unlocks.
						itemDataConfigurationDto.summoningStoneData.summonsAtRank = item.GetSummoningStoneData().unlocks.startRank;
						itemDataConfigurationDto.summoningStoneData.unitId = item.GetSummoningStoneData().unlocks.data.id;
						itemDataConfigurationDto.category = "SummoningStone";
						break;
					case ItemCategory.Rune:
						itemDataConfigurationDto.category = "UnitRune";
						break;
					case ItemCategory.QuestStarter:
						break;
					case ItemCategory.QuestObjective:
						break;
					case ItemCategory.Statue:
						itemDataConfigurationDto.statueData = new StatueDataConfigurationDto();
						itemDataConfigurationDto.statueData.requiresRank = item.GetStatueData().requiresRank;
						itemDataConfigurationDto.statueData.slot = item.GetStatueData().slot.ToString();
						break;
					case ItemCategory.Key:
						break;
					case ItemCategory.Recipe:
						break;
					case ItemCategory.Container_DEPRECATED:
						// Deprecated container items are still exported after the warning, under
						// their own category name.
						SPLogger.LogWarning("Item with id: " + item.id + " is of type 'Container', which is deprecated.");
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				universeConfiguration.items.Add(itemDataConfigurationDto);
			}
		}

		/// <summary>
		/// Copies days, hours, minutes and seconds as separate fields; it does not combine them
		/// into one total.
		/// </summary>
		private static DurationConfigurationDto ToDurationDto(Duration duration)
		{
			return new DurationConfigurationDto
			{
				days = duration.days,
				hours = duration.hours,
				minutes = duration.minutes,
				seconds = duration.seconds
			};
		}

		/// <summary>
		/// Each unit type gets a rune table from its gem table (when present), reward info, an
		/// optional rank cost, and its shard item id.
		/// </summary>
		private static void AddUnitsToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration, UniverseDatabase universeDatabase)
		{
			foreach (var unitType in universe.units)
			{
				var unitTypeConfigurationDto = new UnitTypeConfigurationDto
				{
					id = unitType.data.id
				};
				if (unitType.gemTable)
				{
					// Each rank adds its gold cost, its rank-up time, and the ids of its gem
					// items; gems that test false are logged as errors and left out.
					foreach (UnitRankGems rank in unitType.gemTable.ranks)
					{
						var runeConfigurationDto = new UnitRankRunesConfigurationDto
						{
							rankUpGoldCost = rank.rankUpGoldCost,
							rankUpTime = ToDurationDto(rank.rankUpTime)
						};
						foreach (Item item in rank.gems)
						{
							if (item)
							{
								runeConfigurationDto.runes.Add(item.id);
							}
							else
							{
								SPLogger.LogError("Missing gem in gem table for unit: " + unitType.data.id);
							}
						}
						// The rune table and its rank list are created only when the first rank is
						// added, so a unit with no gem table or no ranks keeps the DTO's defaults
						// for them.
						if (unitTypeConfigurationDto.unitRuneTable == null)
						{
							unitTypeConfigurationDto.unitRuneTable = new UnitRuneTableConfigurationDto();
						}
						if (unitTypeConfigurationDto.unitRuneTable.ranks == null)
						{
							unitTypeConfigurationDto.unitRuneTable.ranks = new List<UnitRankRunesConfigurationDto>();
						}
						unitTypeConfigurationDto.unitRuneTable.ranks.Add(runeConfigurationDto);
					}
				}

				unitTypeConfigurationDto.unitReward = new UnitRewardConfigurationDto();
				// Loot node ids are taken in list order; the drop chest becomes null when unset.
				unitTypeConfigurationDto.unitReward.lootNodeIds = unitType.loot.ConvertAll<string>(l => l.id);
				unitTypeConfigurationDto.unitReward.chestId = unitType.dropsChest != null ? unitType.dropsChest.id : null;
				unitTypeConfigurationDto.unitRankCost = ToUnitRankCostDto(unitType.unitRankCost);

				// The database lookup finds the item whose summoning stone unlocks this unit; no
				// match gives a null shard id.
				var summoningStone = universeDatabase.itemDatabase.GetSummoningStone(unitType);
				unitTypeConfigurationDto.unitShardItemId = summoningStone != null ? summoningStone.id : null;
				universeConfiguration.unitTypes.Add(unitTypeConfigurationDto);
			}
		}

		/// <summary>
		/// The start and end times are written via ToMillisSince1970; the open and closed durations
		/// use the component-wise duration DTO.
		/// </summary>
		private static SchedulerDataConfigurationDto ToGenericSchedulerDto(Scheduler scheduler)
		{
			var schedulerDataConfigurationDto = new GenericSchedulerConfigurationDto
			{
				startTime = scheduler.genericScheduler.GetStartTime().ToMillisSince1970(),
				endTime = scheduler.genericScheduler.GetEndTime().ToMillisSince1970(),
				openDuration = ToDurationDto(scheduler.genericScheduler.openDuration),
				closedDuration = ToDurationDto(scheduler.genericScheduler.closedDuration)
			};

			return schedulerDataConfigurationDto;
		}

		/// <summary>
		/// Builds unlock criteria. An owned item or spend item becomes a one-entry list with amount
		/// 1, or null when absent. The two location-id lists are created only when their source
		/// lists have entries, so empty sources give null. requiredUnitIds is always null.
		/// </summary>
		private static LockConfigurationDto ToLockDto(Lock @lock, string hintText)
		{
			LockConfigurationDto lockConfigurationDto = new LockConfigurationDto();
			lockConfigurationDto.requiredItems = @lock.itemOwned ? new List<ItemAmountConfigurationDto> { new ItemAmountConfigurationDto(@lock.itemOwned.id, 1) } : null;
			lockConfigurationDto.spendItems = @lock.unlockedByItem ? new List<ItemAmountConfigurationDto> { new ItemAmountConfigurationDto(@lock.unlockedByItem.id, 1) } : null;
			foreach (var requiredCompleteLocation in @lock.requiredCompletedOnceLocations)
			{
				if (lockConfigurationDto.requiredCompletedOnceLocationIds == null)
				{
					lockConfigurationDto.requiredCompletedOnceLocationIds = new List<string>();
				}
				// The hint text names the quest or location whose lock is being converted, so the
				// warning can be traced.
				if (requiredCompleteLocation == null)
				{
					SPLogger.LogWarning("Required completed location missing in " + hintText);
				}

				lockConfigurationDto.requiredCompletedOnceLocationIds.Add(requiredCompleteLocation.id);
			}
			foreach (var requiredCompleteLocation in @lock.requiredCurrentlyCompletedLocations)
			{
				if (lockConfigurationDto.requiredCurrentlyCompletedLocationIds == null)
				{
					lockConfigurationDto.requiredCurrentlyCompletedLocationIds = new List<string>();
				}
				if (requiredCompleteLocation == null)
				{
					SPLogger.LogWarning("Required currently completed location missing in " + hintText);
				}

				lockConfigurationDto.requiredCurrentlyCompletedLocationIds.Add(requiredCompleteLocation.id);
			}
			lockConfigurationDto.requiredHeroLevel = @lock.requiredHeroLevel;
			lockConfigurationDto.maxHeroLevel = @lock.maxHeroLevel;
			lockConfigurationDto.requiredUnitIds = null;
			// The scheduler id is null when the lock's scheduler tests false.
			lockConfigurationDto.schedulerId = @lock.scheduler ? @lock.scheduler.id : null;
			return lockConfigurationDto;
		}

		private static ItemAmountConfigurationDto ToItemAmountDto(ItemAmount itemAmount)
		{
			// Pairs the item's id with the amount.
			return new ItemAmountConfigurationDto(itemAmount.item.id, itemAmount.amount);
		}
		private static ItemNodeConfigurationDto ToItemNodeDto(LootRoll lootRoll)
		{
			// Returns null when the roll has no item node, or when its item node has no item;
			// otherwise it copies the item id and the min and max amounts.
			return lootRoll.itemNode != null && lootRoll.itemNode.item != null ? new ItemNodeConfigurationDto() { itemId = lootRoll.itemNode.item.id, max = lootRoll.itemNode.max, min = lootRoll.itemNode.min } : null;
		}

		/// <summary>
		/// Schedules are keyed by id, and the scheduler id is left at the DTO's default when no
		/// scheduler is set. Each reward item becomes its own scheduled reward with a single
		/// guaranteed item; for example, three items give three scheduled rewards of one item each.
		/// </summary>
		private static void AddRewardSchedulesToExportUniverse(Game.Universe universe, UniverseConfigurationDto universeConfiguration)
		{
			foreach (var rewardSchedule in universe.rewardSchedules)
			{
				var rewardScheduleConfigurationDto = new RewardScheduleConfigurationDto();
				if (rewardSchedule.scheduler != null)
				{
					rewardScheduleConfigurationDto.schedulerId = rewardSchedule.scheduler.id;
				}
				rewardScheduleConfigurationDto.rewardScheduleId = rewardSchedule.id;
				foreach (var reward in rewardSchedule.rewards)
				{
					var scheduledRewardConfigurationDto = new ScheduledRewardConfigurationDto();
					scheduledRewardConfigurationDto.guaranteedItems.Add(ToItemAmountDto(reward));
					rewardScheduleConfigurationDto.rewards.Add(scheduledRewardConfigurationDto);
				}

				universeConfiguration.rewardSchedules.Add(rewardSchedule.id, rewardScheduleConfigurationDto);
			}
		}
	}
}
