/*
 * Places units on a board from predetermined waves and from randomly generated reinforcement
 * waves. Enemy waves are copied lazily from the grid definition on the first SpawnWave(board,
 * turn) call, which also places the first wave's preset obstacles, so GenerateNextEnemyWave and
 * GetEnemyWave expect that call to have happened. GenerateRandomWave and FillRandomWave build
 * random waves, picking columns by weight and unit types at random, while a MatchGrid mirror of
 * the board checks that placements form no forbidden matches. The wave-item SpawnWave then turns
 * wave cells into board units with staggered delays, levels and bounty configs, and may chain into
 * SpawnReinforcements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using landetor.Game;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

using landetor.GameLogic.Match;
using landetor.GameLogic.Match.MatchTypes;

using landetor.Sound;
using landetor.UserProgress;
using Newtonsoft.Json;
using CenterSpace.Free;
using TeltaRex.Core;
using TeltaRex.Core.Logging;


namespace landetor.GameLogic.Board
{
	public class WaveSpawner
	{
		GameLogicConfig gameLogicConfig;

		LevelEditorState levelEditorState;
						
		/// <summary>
		/// Per-turn copies of the grid definition's waves, null until
		/// GenerateEnemyWavesAndSpawnObstacles runs; SpawnWave with removeFromWave clears items
		/// from these copies as units are placed.
		/// </summary>
		List<Wave> enemyWaves;

		/// <summary>
		/// Holds only the match types the config does not allow to be populated; a match it finds
		/// makes a random placement unstable.
		/// </summary>
		readonly MatchFinder matchFinder = new MatchFinder();
		/// <summary>
		/// Checks rows alone, used to keep rows from forming when the board had none to begin with.
		/// </summary>
		readonly MatchFinder onlyRowsFinder = new MatchFinder();
		MatchFinder kindFinder = new MatchFinder();

		private readonly GameRoundValues gameRoundValues;

		public WaveSpawner(GameLogicConfig gameLogicConfig, LevelEditorState levelEditorState, GameRoundValues gameRoundValues)
		{
			this.gameLogicConfig = gameLogicConfig;
			this.levelEditorState = levelEditorState;
			this.gameRoundValues = gameRoundValues;

			if(!gameLogicConfig.allow2x2Populating)
			{
				matchFinder.AddMatchType(new MatchType2x2());
			}
			if(!gameLogicConfig.allowColumnsPopulating)
			{
				matchFinder.AddMatchType(new MatchTypeColumn());
			}
			if(!gameLogicConfig.allowRowsPopulating)
			{
				matchFinder.AddMatchType(new MatchTypeRow());
			}

			onlyRowsFinder.AddMatchType(new MatchTypeRow());

			kindFinder = new MatchFinder();
			// Column match types are added only when the level sets kindReinforceColums.
			if(gameRoundValues.level.data.kindReinforceColums)
			{
				kindFinder.AddMatchType(new MatchTypeColumn());
				kindFinder.AddMatchType(new MatchTypeFuseColumn());
			}

		}

		/// <summary>
		/// Adds spawnRandomUnits random units into the stored wave for this turn, so they are
		/// placed when SpawnWave later processes that wave; turns past the last wave do nothing.
		/// enemyWaves must already be built.
		/// </summary>
		public void GenerateNextEnemyWave(Board board, int turn)
		{
			if(turn < enemyWaves.Count)
			{
				var wave = enemyWaves[turn];
				if(wave.spawnRandomUnits > 0)
				{
					GenerateRandomWave(board, wave.spawnRandomUnits, (gameRoundValues.level.data.aiBattle || gameRoundValues.level.data.pvp) , wave);
				}
			}
		}

		/// <summary>
		/// Spawns predetermined reinforcement number reinforceNo first when one is given, then
		/// random units for the count left. For example, numUnits 5 and a reinforcement costing 3
		/// leave 2 random units; on the initial call with disableFirstReinforce the count starts at
		/// 0, so only the predetermined units appear. Stability is requested only for the player
		/// board or AI-battle and PvP levels, and only when requireStable is set.
		/// </summary>
		public void SpawnReinforcements(Board board, int numUnits, bool requireStable, int reinforceNo = -1, bool initial = false)
		{
			bool ignored;
			if (reinforceNo >= 0 && IsPredeterminedWavesOk(board))
            {
				var wave = board.GetReinforcement(reinforceNo);

				if(initial && gameRoundValues.level.data.disableFirstReinforce)
				{
					numUnits = 0;
				}

                numUnits -= SpawnWave(wave, board, false, out ignored);
            }

			var randomWave = GenerateRandomWave(board, numUnits, ((board.side == Side.Player) || gameRoundValues.level.data.aiBattle || gameRoundValues.level.data.pvp) && requireStable);
			SpawnWave(randomWave, board, false, out ignored);
		}

        /// <summary>
        /// False only for the player board of a level already completed whose data sets
        /// disablePlayerWavesIfCompleted.
        /// </summary>
        private bool IsPredeterminedWavesOk(Board board)
        {
            return board.side != Side.Player || !gameRoundValues.previouslyCompleted || !gameRoundValues.level.data.disablePlayerWavesIfCompleted;
        }

        /// <summary>
        /// Returns whether units were spawned.
        /// </summary>
        public bool SpawnWave(Board board, int turn)
		{
            bool spawnedUnits = false;

            Wave wave = IsPredeterminedWavesOk(board) ? board.GetWave(turn) : null;
            // For an enemy board outside the editor, units come from enemyWaves instead of the
            // board's own wave for the turn.
            var inBattle = board.side == Side.Enemy && !levelEditorState.enabled;

			if(enemyWaves == null)
			{
				GenerateEnemyWavesAndSpawnObstacles(board);
			}

			// Clamps to the last enemy wave: turn 3 with 2 waves gives 1, and no waves gives -1,
			// so the loop spawns nothing.
			int maxToSpawn = Math.Min(turn, enemyWaves.Count - 1);
			if(inBattle)
			{
				// Each wave from 0 up to turn is retried with removeFromWave, so units placed
				// earlier are cleared from their wave and only leftovers that did not fit before
				// are tried again. spawnedUnits keeps the result of the last wave handled.
				for (int i = 0; i <= maxToSpawn; i++)
				{
					wave = enemyWaves[i];
					SpawnWave(wave, board, true, out spawnedUnits);

				}
			}
			else
			{
				// A null wave, from IsPredeterminedWavesOk, spawns nothing and leaves spawnedUnits
				// false.
				SpawnWave(wave, board, false, out spawnedUnits);
			}

			return spawnedUnits;
		}

		/// <summary>
		/// Swaps a type for one in the player's units or the bounty villain's setup that has the
		/// same element but a different id. If several qualify, the last in the collection wins;
		/// with no match or no collection the input comes back unchanged. The editor skips the
		/// swap.
		/// </summary>
		public UnitType GetUnitType(UnitType typeToCheck, bool player)
		{
			UnitType result	 = typeToCheck;

			if (levelEditorState.enabled)
			{
				return result;
			}

			var collection = player ? gameRoundValues.playerUnits : (gameRoundValues.bounty != null ? gameRoundValues.bounty.villain.unitSetup : null);
			if(collection != null)
			{
				for(int i = 0; i < collection.Count; ++i)
				{
					if(collection[i].data.element == typeToCheck.data.element && collection[i].data.id != typeToCheck.data.id)
					{
						result = collection[i];
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Copies each definition wave into fresh WaveItem objects sized to the grid, so clearing
		/// items during spawning leaves the definition's items untouched.
		/// </summary>
		public void GenerateEnemyWavesAndSpawnObstacles(Board board)
		{
			if(enemyWaves == null)
			{
				enemyWaves = new List<Wave>();
				for (int t = 0; t < board.unitGrid.gridDefinition.waves.Count; ++t)
				{
					Wave currentWave = board.unitGrid.gridDefinition.waves[t];
					Wave waveInstance = new Wave(board.unitGrid.size.x, board.unitGrid.size.y);
					for (int item = 0; item < currentWave.units_new.size; ++item)
					{
						WaveItem wi = currentWave.units_new[item];
						if (wi != null)
						{
							waveInstance.units_new[item] = new WaveItem();
							waveInstance.units_new[item].Set(wi);
						}
					}
					// Only the first wave's units flagged alreadyOnLevelInFirstWave are placed
					// now, and removeFromWave clears them so later passes over wave 0 skip them.
					if (t == 0)
					{
						bool spawned;
						SpawnWave(waveInstance, board, true, out spawned, true);


					}
					enemyWaves.Add(waveInstance);
				}

			}
		}

		/// <summary>
		/// Spawns each filled cell of the wave as a board unit and returns the summed spawn cost;
		/// didSpawn reports whether any unit or random reinforcement was placed. A null wave
		/// returns 0.
		/// </summary>
		public int SpawnWave(Wave wave, Board board, bool removeFromWave, out bool didSpawn, bool onlyObstacles = false)
		{
			didSpawn = false;

			int costSum = 0;
			if (wave != null)
			{
				// Per-column running total used to stagger the spawn delays of units in the same
				// column.
				var ySums = new float[board.unitGrid.size.x];

				int population = board.side == Side.Player ? gameRoundValues.level.data.reinforcementPool : gameRoundValues.level.data.enemyReinforcementPool;
                // Pool left on this board before this wave, reduced by each spawned unit's cost
                // and later used to gate random reinforcements.
                int remainingPopulation = population - board.population;

				// The outer loop runs over y, so within a column the lower y gets its delay first.
				for (int y = 0; y < board.unitGrid.size.y; ++y)
				{
                    for (int x = 0; x < board.unitGrid.size.x; ++x)
					{
						var wi = wave.GetUnit(x, y);

                        if (wi != null && wi.unitType != null)
						{
							if(onlyObstacles && !wi.unitType.data.alreadyOnLevelInFirstWave)
							{
								continue;
							}

							var bottom = y;

							bool fromBehind = wi.unitType.data.spawnFromBehind && !levelEditorState.enabled;
							// Units spawning from behind start past the last unit in every column
							// their width covers, then move to the first non-void row from there.
							if (fromBehind)
							{
								for (int i = 0; i < UnitCalculator.GetSize(wi.unitType, wi.unitForm).x; ++i)
								{
									{
										//shift position if size > 1
										var blockingUnit = board.GetLastUnitInColumn(x + i);
										// Takes the highest top edge over the covered columns; for
										// example, a blocking unit at y 2 with height 3 puts
										// bottom at 5.
										bottom = Math.Max(bottom, (blockingUnit != null ? blockingUnit.GetPosition().y +blockingUnit.size.y  : y));
										int newbottom = bottom;

										for (int ny = bottom; ny < board.unitGrid.size.y; ++ny)
										{
											if (!board.unitGrid[x + i, ny].IsVoid())
											{
												//bound to grid top
												newbottom = ny;
												break;
											}
										}
										bottom = newbottom;
									}
								}
							}

							var size = UnitCalculator.GetSize(wi.unitType, wi.unitForm);
							bool canFitUnit = CanFitUnit(x, bottom, size, board);

							// In the editor a unit is placed even when it does not fit, and an
							// error is logged.
							if (canFitUnit || levelEditorState.enabled)
							{

								if(levelEditorState.enabled && !canFitUnit)
								{
									SPLogger.LogError("HEY! the " + wi.unitType.name + " does not fit!! at " + x + "," + y);
								}

								// The delay is the column's running total plus NextFloat() scaled
								// by 2.6. A draw of 0.5 in an empty column gives 1.3, and a unit
								// of height 2 then raises the column total to 3.3 for the next
								// unit above.
								float spawnDelay = ySums[x] + board.GetGameRandom().NextFloat() * 2.6f;


								ySums[x] = spawnDelay + UnitCalculator.GetSize(wi.unitType, wi.GetUnitFormToSpawn()).y;
								//calculate wi.unitType.data.level diff with level

								int lvl = 0;

								// Enemy units outside PvP get a per-type enemy level; all others
								// use 0, or editorPlayerLevel in the editor or when settings ask
								// for the editor level.
								if(board.side == Side.Enemy && !gameRoundValues.level.data.pvp)
								{
									lvl = gameRoundValues.level.GetEnemyLevel(wi.unitType, gameRoundValues.GetEnemyLevel());
								}
								else
								{
									lvl = 0;
									if(levelEditorState.enabled || Globals.Get().settings.UseEditorLevel())
									{
										lvl = gameRoundValues.level.data.editorPlayerLevel;
									}
								}


								var unit = GetUnitType(wi.unitType, board.side == Side.Player);

								UnitConfig uc = null;
								// A bounty supplies the unit config at the index the unit has in
								// the villain setup, when that index exists in the villain entry's
								// configs.
								if(gameRoundValues.bounty != null)
								{
									int setupIndex = gameRoundValues.bounty.villain.unitSetup.IndexOf(unit);
									if(setupIndex >= 0 && setupIndex < gameRoundValues.bounty.GetVillainEntry().unitConfig.Count)
									{
										uc = gameRoundValues.bounty.GetVillainEntry().unitConfig[setupIndex];
									}
								}
								board.SpawnUnit(new Vector2i(x, bottom), unit, lvl, uc, fromBehind, false, spawnDelay, wi.GetUnitFormToSpawn(), (wi.overrideStats) ? wi.unitStats : null, wi.instanceData);

								int cost = UnitCalculator.GetSpawnCost(unit, gameLogicConfig);
								costSum += cost;
								remainingPopulation -= cost;

								didSpawn = true;

							    // Clearing the type keeps the same item from spawning again when
							    // this wave is processed later.
							    if (removeFromWave)
							    {
							        wi.unitType = null;
							    }
							}
						}
					}
				}

				// Random units are added only if the pool still has room. Pool 10, board
				// population 6 and cost 2 spawned here leave 2; min with spawnRandomUnits 3 stays
				// 2, so 3 random units are requested, because the count passed is spawnRandomUnits
				// itself.
				remainingPopulation = Math.Min(wave.spawnRandomUnits, remainingPopulation);
				if (remainingPopulation > 0 && !levelEditorState.enabled)
				{
                    SpawnReinforcements(board, wave.spawnRandomUnits, false);
				    if (removeFromWave)
				    {
				        // Zeroed so a later pass over the same wave does not add its random units
				        // again.
				        wave.spawnRandomUnits = 0;
				    }
                    didSpawn = true;
				}
				
				if(!levelEditorState.enabled)
				{
					board.Sort();
				}
			}

			return costSum;
		}

		/// <summary>
		/// A cell takes a new unit only if its column has a free slot fitting a unit at a y no
		/// greater than this one, the added wave has no unit there, and the cell is not void.
		/// Because &amp;&amp; binds tighter than ||, the void check applies with or without
		/// addedWave.
		/// </summary>
		private bool CanSpawnUnit(Vector2i atPosition, Board board, Wave addedWave = null)
		{
			Vector2i firstEmptySlot;
			if(
				!board.GetFirstEmptySlotInColumnThatCanFitUnit(atPosition.x, null, false, out firstEmptySlot) ||
				firstEmptySlot.y > atPosition.y ||
				(addedWave != null &&
					addedWave.GetUnit(atPosition.x, atPosition.y) != null && 
					addedWave.GetUnit(atPosition.x, atPosition.y).unitType != null ||
					board.unitGrid[atPosition.x, atPosition.y].definition.isVoid
				)
			)
			{
				//either no empty slot, unit is placed far from the desired position, or not allowed to place here
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds random units into a new wave or into intoWave. The MatchGrid starts as the board
		/// and gets intoWave's units, so new picks are checked against them too.
		/// </summary>
		private Wave GenerateRandomWave(Board board, int numUnitsToSpawn, bool requireStable, Wave intoWave = null)
		{
			var wave = new Wave(board.unitGrid.size.x, board.unitGrid.size.y);
			if (intoWave != null) wave = intoWave;

			MatchGrid matchGrid = new MatchGrid(board.unitGrid);

			requireStable |= gameRoundValues.level.data.banReinforceMatches;

			if(intoWave)
			{
				for (int y = 0; y < intoWave.sizeY; ++y)
				{
					for (int x = 0; x < intoWave.sizeX; ++x)
					{
						var wi = intoWave.GetUnit(x, y);
						if(wi != null && wi.unitType != null)
						{
							matchGrid.matchUnits[x, y].canMatch = true;
							matchGrid.matchUnits[x, y].element = wi.unitType.data.element;
							matchGrid.matchUnits[x, y].form = wi.GetUnitFormToSpawn();
						}
					}
				}
			}

			// Stability is dropped when the board already holds a forbidden match, since every
			// candidate would still report that match and be rejected.
			requireStable = requireStable && !matchFinder.HasMatches(matchGrid);

			// When rows already exist, the unstable case skips row checks; otherwise rows are
			// still prevented.
			bool allowRows = onlyRowsFinder.HasMatches(matchGrid);

			wave = FillRandomWave(board, numUnitsToSpawn, requireStable, gameRoundValues.level.data.kindReinforceColums, wave, allowRows, matchGrid);

			return wave;
		}

		/// <summary>
		/// Places up to numUnitsToSpawn units one at a time and returns the wave, stopping early
		/// after retryCountMax rounds in which nothing could be placed.
		/// </summary>
		private Wave FillRandomWave(Board board, int numUnitsToSpawn, bool requireStable, bool helpful, Wave wave, bool allowRows, MatchGrid matchGrid)
		{
			const int retryCountMax = 40;


			int[] firstSpawnableY = new int[board.unitGrid.size.x];
			double[] columnSpawnWeights = new double[board.unitGrid.size.x];
			double totalWeights = SetupSpawnWeights(board, ref firstSpawnableY, ref columnSpawnWeights);

			List<UnitElement> bannedElements = new List<UnitElement>();
			int numSpawnedUnits = 0;
			int retryCount = 0;
			while (numSpawnedUnits < numUnitsToSpawn && retryCount < retryCountMax)
			{
				int remainingCount = numUnitsToSpawn - numSpawnedUnits;

				// Each round starts from a weighted random column at its first spawnable y.
				int column = PickRandomColumn(board, columnSpawnWeights, totalWeights);
				int y = GetFirstSpawnableY(board, wave, column, firstSpawnableY[column]);

				UnitElement elementToPick = UnitElement.NONE;



				// In helpful mode, with one unit left, a column holding two same-element matchable
				// cells in sequence (non-matchable cells between are skipped) sets that element as
				// the pick. Otherwise a column is taken when its free y is at least 2 below the
				// chosen y, such as 2 against 5, or, with two left and y 0, when its free y is
				// above 0.
				if (helpful)
				{
					int bestStableColumn = -1;
					bool allowTwoRowFix = remainingCount == 2;
					for(int i = 0; i < board.unitGrid.size.x; ++i)
					{
						//search for 2 equal adjacent elements if 1 remains
						if(remainingCount == 1)
						{
							UnitElement prevElement = UnitElement.NONE;
							bool foundMatch = false;
							for(int j = 0; j < board.unitGrid.size.y; ++j)
							{
								MatchUnit mu = matchGrid.matchUnits[i, j];
								if(mu.canMatch)
								{
									if(prevElement == mu.element)
									{
										if (bestStableColumn < 0)
										{
											elementToPick = prevElement;
											bestStableColumn = i;
											i = -1;
										}

										foundMatch = true;
										break;
									}
									prevElement = mu.element;
								}
							}

							//didnt find it, move on
							if(!foundMatch && bestStableColumn > 0)
							{
								column = i;
								y = GetFirstSpawnableY(board, wave, column, firstSpawnableY[column]);
							}
						}
						else
						{
							//process the normal case, check for empty cells
							int emptyY = GetFirstSpawnableY(board, wave, i, firstSpawnableY[column]);
							bool tworow = allowTwoRowFix && y == 0 && emptyY > 0;
							bool onerow = (y - emptyY) >= 2 && (!allowTwoRowFix || (emptyY > 0));
							if(tworow || onerow)
							{
								column = i;
								y = emptyY;
								break;
							}
						}
					}
				}

				bool spawned = false;
				int retrySpawnCount = 0;
				bannedElements.Clear();
				// Up to 5 tries per round, each with a new random type; elements that formed a
				// match stay banned for the rest of the round.
				while(!spawned && retrySpawnCount < 5)
				{
					// With at most 4 units left, the pick copies the element of the cell below so
					// units stack by kind. If the two cells below already share an element, a new
					// random column is chosen and no element is preferred.
					if (helpful && elementToPick == UnitElement.NONE && y > 0 && numUnitsToSpawn - numSpawnedUnits <= 4)
					{
						MatchUnit mu = matchGrid.matchUnits[column, y-1];
						bool foundMu = mu.canMatch;
						if(y >= 2)
						{
							MatchUnit mu2 = matchGrid.matchUnits[column, y-2];
							if(mu.canMatch && mu2.canMatch && mu.element == mu2.element)
							{
								//next unit should be different type, because thats good for combos
                                column = PickRandomColumn(board, columnSpawnWeights, totalWeights);
							    y = GetFirstSpawnableY(board, wave, column, firstSpawnableY[column]);

								foundMu = false;
							}
						}
						if(foundMu)
						{
							elementToPick = mu.element;
						}
					}


					UnitType newUnitType = GetRandomUnitType(board, gameRoundValues.playerUnits, gameRoundValues.level.enemyUnits, gameRoundValues.level.data.enemyMirrorUnits, bannedElements, gameRoundValues.bounty, elementToPick);
					Vector2i newUnitSize = UnitCalculator.GetSize(newUnitType, newUnitType.data.startingForm);
					if(!CanFitUnit(column, y, newUnitSize, board, wave))
					{
						++retrySpawnCount;
					}
					else
					{
						bool isStable = true;
						// With requireStable, every forbidden match type is checked; otherwise
						// only rows are checked, and only when the board had none.
						MatchFinder currentMatchFinder = requireStable ? matchFinder : (!allowRows ? onlyRowsFinder : null);
						if (currentMatchFinder != null)
						{

							// The candidate is written into the match grid so HasMatches sees it.
							// On success it stays there for later placements; on failure the cell
							// is reset below.
							matchGrid.matchUnits[column, y].canMatch = true;
							matchGrid.matchUnits[column, y].element = newUnitType.data.element;
							matchGrid.matchUnits[column, y].form = newUnitType.data.startingForm;

							isStable = !currentMatchFinder.HasMatches(matchGrid);

							if (!isStable)
							{
								//cant spawn this here, the board would have matches, try another
								bannedElements.Add(newUnitType.data.element);

								matchGrid.matchUnits[column, y].canMatch = false;
								matchGrid.matchUnits[column, y].element = UnitElement.NONE;
								matchGrid.matchUnits[column, y].form = UnitForm.Invalid;
								++retrySpawnCount;
							}
						}
						if (isStable && numSpawnedUnits < numUnitsToSpawn)
						{
							var wi = new WaveItem();
							wi.unitType = newUnitType;

							wave.SetUnit(column, y, wi);

							numSpawnedUnits++;

							// The cell's weight leaves its column and the total, so that column
							// becomes less likely, and the column's first spawnable y moves past
							// the new unit.
							double weight = GetWeight(y, board.unitGrid.size.y);
							columnSpawnWeights[column] -= weight;
							firstSpawnableY[column] = y + newUnitSize.y;
								
							totalWeights -= weight;
							spawned = true;
						}
					}
				}

				//in case random didnt find a great spot, try again - so we dont run into infinite loops
				if(!spawned)
				{
					// Only rounds with no placement count toward the cap, so the loop ends even
					// when no stable spot exists.
					retryCount++;
				}
			}

			//to many missing matches
			if (retryCount >= retryCountMax)
			{
				// The cap stopped the loop here, so the wave may hold fewer units than requested.
				SPLogger.LogWarning("trycount for stable OVER MAX COUNT(" + retryCount + ") - BAILING");
			}
			else if (retryCount > 15)
			{
                SPLogger.LogWarning("trycount for stable OVER FIFTEEN (" + retryCount + ")");
			}

			return wave;
		}

		// firstSpawnableY: The first Y coordinate in each column that can spawn a unit
		// columnSpawnWeights: The sum of all possible spawn weights in each column
		// returns: the sum of all possible spawn weights (sum of columnWeights[0-borardWidth])
		private double SetupSpawnWeights(Board board, ref int[] firstSpawnableY, ref double[] columnSpawnWeights)
		{
			double totalSpawnWeights = 0;
			Vector2i cell = new Vector2i(0, 0);
			while (cell.x < board.unitGrid.size.x)
			{
				// Defaults to the top row when no cell qualifies.
				firstSpawnableY[cell.x] = board.unitGrid.size.y - 1;

				bool columnSpawnable = false;
				bool columnHadVoids = false;
				// Scanning from the top down, each spawnable cell adds its weight, and
				// firstSpawnableY ends at the lowest spawnable y reached before any blocker void.
				cell.y = board.unitGrid.size.y - 1;
				while (cell.y >= 0)
				{
					if(board.unitGrid[cell.x, cell.y].definition.isBlockerVoid)
					{
						columnHadVoids = true;
					}

					if (CanSpawnUnit(cell, board))
					{
						double weight = GetWeight(cell.y, board.unitGrid.size.y);

						columnSpawnWeights[cell.x] += weight;
						totalSpawnWeights += weight;

						columnSpawnable = true;

						if(!columnHadVoids)
						{
							firstSpawnableY[cell.x] = cell.y;
						}
					}

					cell.y--;
				}

				if (columnSpawnable)
				{
					// Every spawnable column gets the same bonus; the 0.01 keeps it nonzero when
					// columnWeight is 0.
					double columnBonus = Globals.Get().tweakValues.columnWeight + 0.01f;
					columnSpawnWeights[cell.x] += columnBonus;
					totalSpawnWeights += columnBonus;
				}

				cell.x++;
			}
			return totalSpawnWeights;
		}

		/// <summary>
		/// Returns the first y at or after startY that can take a unit with the wave's items
		/// counted, or the grid height if none can.
		/// </summary>
		private int GetFirstSpawnableY(Board board, Wave wave, int x, int startY)
		{
			//find topmost y position in this row
			int firstYEnd = startY;
			while (firstYEnd < board.unitGrid.size.y)
			{
				if (CanSpawnUnit(new Vector2i(x, firstYEnd), board, wave))
				{
					break;
				}
				firstYEnd++;
			}
			return firstYEnd;
		}

		/// <summary>
		/// Cumulative pick: weights 1, 3, 2 with a draw of 3 reach a sum of 4 at column 1, which is
		/// returned. If no running sum exceeds the draw, as with all weights 0, the grid width is
		/// returned.
		/// </summary>
		private int PickRandomColumn(Board board, double[] columnSpawnWeights, double totalWeights)
		{
			//pick random column (use column weights for better distribution)
			var randomWeight = board.GetGameRandom().NextDouble() * totalWeights;
			double columnWeightSum = 0;
			int column = 0;
			while (column < board.unitGrid.size.x)
			{
				columnWeightSum += columnSpawnWeights[column];
				if (columnWeightSum > randomWeight) break;

				column++;
			}
			return column;
		}
		/// <summary>
		/// The weight rises by yWeight per row as y falls: slotWeight 1, yWeight 0.5, maxY 8 and y
		/// 2 give 1 + 0.5 * 6 = 4.
		/// </summary>
		private double GetWeight(int y, int maxY)
		{
			int offs = maxY - y;
			float yWeight = Globals.Get().tweakValues.yWeight;
			return Globals.Get().tweakValues.slotWeight + yWeight * offs;
		}

		/// <summary>
		/// Fills order with 0 to count-1, then shuffles it by swapping each position with a
		/// randomly chosen one at or after it.
		/// </summary>
		private void RandomizeOrder(int[] order, int count, IntBasedMersenneTwister random)
		{
			for (int i = 0; i < count; ++i)
			{
				order[i] = i;
			}
			for (int i = 0; i < count - 1; ++i)
			{
				int j = random.Next(count - i);
				var t = order[i];
				order[i] = order[i + j];
				order[i + j] = t;
			}
		}

		/// <summary>
		/// Chooses the first type in a shuffled order whose element is not banned. It draws from
		/// the bounty villain setup or the level's enemy units for a non-mirroring enemy board, and
		/// from the player's units otherwise. If every candidate is banned or none exists, a
		/// warning is logged and the result may be banned or null.
		/// </summary>
		private UnitType GetRandomUnitType(Board board, List<UnitType> playerUnits, List<UnitDifficulty> enemyUnits, bool enemyMirrorUnits, List<UnitElement> bannedElements, landetor.Content.Bounty bounty, UnitElement preferElement)
		{
			const int MAX_UNIT_COUNT = 5;
			int[] order = new int[MAX_UNIT_COUNT];

			int count;
			bool useEnemyDifficulty = board.side == Side.Enemy && !enemyMirrorUnits;
            if (useEnemyDifficulty)
			{
				count = bounty != null ? bounty.villain.unitSetup.Count : enemyUnits.Count;
			}
			else
			{
				count = playerUnits.Count;
			}
			RandomizeOrder(order, count, board.GetGameRandom());


			// Each entry with the preferred element is swapped to the front, so the last one found
			// is tried first; only player unit lists take a preference.
			if (preferElement != UnitElement.NONE && !useEnemyDifficulty)
			{
				for (int i = 0; i < count; ++i)
				{
					var item = order[i];

					if (playerUnits[item].data.element == preferElement)
					{
						order[i] = order[0];
						order[0] = item;
					}
				}
			}

			UnitType result = null;
			int j = 0;
			for (; j < count && (result == null || bannedElements.Contains(result.data.element)); ++j)
			{
				if (useEnemyDifficulty)
				{
					if(bounty != null)
					{
						result = bounty.villain.unitSetup[order[j]];
					}
					else
					{
						if (enemyUnits.Count > 0) result = enemyUnits[order[j]].type;
					}
				}
				else
				{
					if(playerUnits.Count > 0) result = playerUnits[order[j]];
				}
			}
			if (result == null || bannedElements.Contains(result.data.element))
			{
                SPLogger.LogWarning("Could not pick a random unit that was not from a banned element, its gonna be impossible to get a stable board");
			}

			return result;
		}

		/** check if unit fits - can ignore existing wave entries */
		public static bool CanFitUnit(int x, int y, Vector2i unitSize, Board board, Wave addedWave = null)
		{
			//bounds check
			for (int dx = 0; dx < unitSize.x && (x + dx) < board.unitGrid.size.x; ++dx)
				for (int dy = 0; dy < unitSize.y && (y + dy) < board.unitGrid.size.y; ++dy)
				{
					// Any void cell under the footprint, clipped to the grid, rejects the spot
					// before overlaps are checked.
					if (board.unitGrid[x + dx, y + dy].IsVoid())
					{
						return false;
					}
				}

			// Rects use inclusive maxima: a 2x1 unit at (2,3) covers x 2 to 3 and y 3 to 3.
			Rect rt = new Rect(x, y, unitSize.x-1, unitSize.y-1);
			Rect rt2 = new Rect();

			// The footprint must lie fully inside the grid.
			bool result = ((x + unitSize.x) <= board.unitGrid.size.x) && !((y + unitSize.y) > board.unitGrid.size.y);

			if (result)
			{
				// Cells are scanned until one overlaps: a board unit gives its full rectangle, and
				// a wave item with a type gives its spawn size from that cell.
				for (int dx = 0; result && dx < board.unitGrid.size.x; ++dx)
					for (int dy = 0; result && dy < board.unitGrid.size.y; ++dy)
					{
						var u = board.GetUnit(dx, dy);
						var waveItem = addedWave ? addedWave.GetUnit(dx, dy) : null;

						rt2.xMin = dx;
						rt2.yMin = dy;

						if (u)
						{
							var usize = u.size;
							rt2.Set(u.GetPosition().x,  u.GetPosition().y, usize.x - 1, usize.y - 1);
						}
						else if(waveItem != null && waveItem.unitType != null) 
						{
							var s = UnitCalculator.GetSpawnSize(waveItem.unitType);
							rt2.xMax = dx + s.x - 1;
							rt2.yMax = dy + s.y - 1;
						}

						if (u != null || (waveItem != null && waveItem.unitType != null))
						{
							if(Intersects(rt, rt2))
							{
								result = false;
							}
						}
					}
			}

			return result;
		}

		/// <summary>
		/// Overlap is inclusive, so rectangles sharing even one cell intersect, such as xMax 3
		/// against xMin 3.
		/// </summary>
		private static bool Intersects(Rect r1, Rect r2)
		{
			return !(r2.xMin > r1.xMax ||
					r2.xMax < r1.xMin ||
					r2.yMin > r1.yMax ||
					r2.yMax < r1.yMin);
		}

		/// <summary>
		/// With futureTurns 0, merges waves 0 through currentTurn + 1, clamped to the last wave,
		/// into one view. Cells filled by an earlier wave win because that wave is applied last,
		/// and the merged wave holds the same WaveItem objects. Otherwise it returns the single
		/// wave futureTurns after the next turn, or null past the end.
		/// </summary>
		public Wave GetEnemyWave(int currentTurn, int futureTurns)
		{
			if (enemyWaves.Count <= 0) return null;

			var wantedTurn = Math.Min(currentTurn + 1, enemyWaves.Count - 1);

			if (futureTurns == 0)
			{
				Wave current = new Wave(enemyWaves[0].sizeX, enemyWaves[0].sizeY);
				for (int i = wantedTurn; i >= 0; --i)
				{
					Wave turnWave = enemyWaves[i];
					for (int item = 0; item < turnWave.units_new.size; ++item)
					{
						if (turnWave.units_new[item] != null && turnWave.units_new[item].unitType != null)
						{
							current.units_new[item] = turnWave.units_new[item];
						}
					}
				}
				return current;
			}
			else if ((currentTurn + 1 + futureTurns) < enemyWaves.Count)
			{
				return enemyWaves[(currentTurn + 1 + futureTurns)];
			}
			return null;
		}
	}
}
