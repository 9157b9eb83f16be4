/*
 * Builds the runtime behavior object for a board unit from that unit's behavior wrapper. The
 * constructor fills a dictionary that maps each behavior definition type to a private creator
 * method. CreateBehavior uses the runtime type of the wrapper's definition to pick a creator and
 * returns null when the type has no entry. Each creator passes the wrapper's definition and data
 * to ObjectPopulator.CloneAndPopulate, casts the result to the matching definition type, and
 * constructs the concrete behavior with that definition and the unit. A few creators also pass the
 * GameEvents given to the constructor, and one passes the sound manager read from Globals at call
 * time.
 */
using System;
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.GameLogic.UnitBehavior
{
    /// <summary>
    /// One instance holds a single GameEvents reference and a single creator table, so every
    /// behavior it builds that receives GameEvents gets that same object.
    /// </summary>
    public class BehaviorFactory
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. It is handed only to the ColorBomb,
        /// DraugrBoss, TestBossGnomeKing and EventRelay behaviors.
        /// </summary>
        private readonly GameEvents gameEvents;

        /// <summary>
        /// The key is the exact runtime type of a definition, and the value builds the behavior for
        /// that type from the wrapper and the owning unit. Entries are added only in the
        /// constructor and read only in CreateBehavior.
        /// </summary>
        private Dictionary<Type, Func<UnitBehaviorWrapper, Board.Unit.Unit, UnitBehavior>> map =
            new Dictionary<Type, Func<UnitBehaviorWrapper, Board.Unit.Unit, UnitBehavior>>();

        /// <summary>
        /// The creators are method groups bound to this instance, so they read the gameEvents field
        /// when they are invoked, not when they are registered.
        /// </summary>
        public BehaviorFactory(GameEvents gameEvents)
        {
            this.gameEvents = gameEvents;

            // Dictionary.Add throws ArgumentException on a duplicate key, so registering one
            // definition type twice makes the constructor throw. Each definition type can have
            // only one creator, and the order of registration has no effect on lookup.
            map.Add(typeof(CatapultBehaviorDefinition), CreateCatapultBehavior);
            map.Add(typeof(ClonerBehaviorDefinition), CreateClonerBehavior);
            map.Add(typeof(ColorBombBehaviorDefinition), CreateColorBombBehavior);
            map.Add(typeof(GhostBatBehaviorDefinition), CreateGhostBatBehavior);
            map.Add(typeof(GargoyleBehaviorDefinition), CreateGargoyleBehavior);
            map.Add(typeof(HealerBehaviorDefinition), CreateHealerBehavior);
            map.Add(typeof(HitBoxBehaviorDefinition), CreateHitBoxBehavior);
            // This entry is separate from the HitBox entry above. Lookup matches exact types, so a
            // WallSmashHitBoxBehaviorDefinition reaches only CreateWallSmashHitBoxBehavior and
            // never the plain HitBox creator.
            map.Add(typeof(WallSmashHitBoxBehaviorDefinition), CreateWallSmashHitBoxBehavior);
            map.Add(typeof(KingCrockBehaviorDefinition), CreateKingCrockBehavior);
            map.Add(typeof(LifeBringerBehaviorDefinition), CreateLifeBringerBehavior);
            map.Add(typeof(PylonBehaviorDefinition), CreatePylonBehavior);
            map.Add(typeof(SpaceSnailBehaviorDefinition), CreateSpaceSnailBehavior);
            map.Add(typeof(StunnedWhenHitBehaviorDefinition), CreateStunnedWhenHitBehavior);
            map.Add(typeof(DraugrBossBehaviorDefinition), CreateDraugrBossBehavior);
            map.Add(typeof(TestBossFireGiantBehaviorDefinition), CreateTestBossFireGiantBehavior);
            map.Add(typeof(TreasureRoomGemBehaviorDefinition), CreateTreasureRoomGemBehavior);
            map.Add(typeof(WeakSpotBehaviorDefinition), CreateWeakSpotBehavior);
            map.Add(typeof(TestBossBallistaBehaviorDefinition), CreateTestBossBallistaBehavior);
            map.Add(typeof(TestBossGastBehaviorDefinition), CreateTestBossGastBehavior);
            map.Add(typeof(TestBossEyeBallBehaviorDefinition), CreateTestBossEyeBallBehavior);
            // The creator's name does not match the definition's name here. The pairing comes only
            // from this line, so search by the definition type when tracing which behavior is
            // built.
            map.Add(typeof(BlockAllDamageBehaviorDefinition), CreateBlockAllBehavior);
            map.Add(typeof(SwitchUnitBehaviorDefinition), CreateSwitchUnitBehavior);
            map.Add(typeof(TestBossRainbowBehaviorDefinition), CreateTestBossRainbowBehavior);
            map.Add(typeof(TestBossGnomeKingBehaviorDefinition), CreateTestBossGnomeKingBehavior);
            map.Add(typeof(HideAttackLocatorBehaviorDefinition), CreateHideAttackLocatorBehavior);
            // Generic building-block definitions such as Move, EventRelay, Timer and SpawnUnit are
            // registered in the same table as the unit-specific ones and follow the same lookup
            // path.
            map.Add(typeof(MoveBehaviorDefinition), CreateMoveBehavior);
            map.Add(typeof(EventRelayBehaviorDefinition), CreateEventRelayBehavior);
            map.Add(typeof(BaselineDamageBehaviorDefinition), CreateBaselineDamageBehavior);
            map.Add(typeof(SetSkillBehaviorDefinition), CreateSetSkillBehavior);
            map.Add(typeof(SetHPBehaviorDefinition), CreateSetHPBehavior);
            map.Add(typeof(CounterBehaviorDefinition), CreateCounterBehavior);
            map.Add(typeof(AnimatorBehaviorDefinition), CreateAnimatorBehavior);
            map.Add(typeof(DamageBehaviorDefinition), CreateDamageBehavior);
            map.Add(typeof(TriggerSkillBehaviorDefinition), CreateTriggerSkillBehavior);
            map.Add(typeof(SpellPowerBehaviorDefinition), CreateSpellPowerBehavior);
            map.Add(typeof(SpawnHitBoxBehaviorDefinition), CreateSpawnHitBoxBehavior);
            map.Add(typeof(TimerBehaviorDefinition), CreateTimerBehavior);
            map.Add(typeof(SpawnUnitBehaviorDefinition), CreateSpawnUnitBehavior);
            map.Add(typeof(DamageEventBehaviorDefinition), CreateDamageEventBehavior);
            map.Add(typeof(TriggerTutorialBehaviorDefinition), CreateTriggerTutorialBehavior);
            map.Add(typeof(UnitStatusBehaviorDefinition), CreateUnitStatusBehavior);
            map.Add(typeof(HUDItemBehaviorDefinition), CreateHUDItemBehavior);
            map.Add(typeof(SoundEventBehaviorDefinition), CreateSoundEventBehavior);
            // A new definition type needs both a creator method and a line in this list. Without
            // the line, CreateBehavior returns null for that type even if a creator method exists.
            map.Add(typeof(OverrideSkillTargetsBehaviorDefinition), CreateOverrideSkillTargetsBehavior);
        }

        /// <summary>
        /// Returns the created behavior, or null if the definition's type is not registered, so
        /// callers must handle null. If wrapper or wrapper.definition is null, the GetType call
        /// throws NullReferenceException before any lookup happens.
        /// </summary>
        public UnitBehavior CreateBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            UnitBehavior ret = null;

            // GetType yields the exact runtime type, so a definition whose class derives from a
            // registered type but is not registered itself is not matched through its base. For
            // example, a HealerBehaviorDefinition instance finds the CreateHealerBehavior entry
            // and yields a HealerBehavior, while an unregistered subclass of it falls through and
            // returns null.
            if (map.ContainsKey(wrapper.definition.GetType()))
            {
                // Invokes the chosen creator. Any exception it raises, such as a failed cast or a
                // failure inside CloneAndPopulate or a behavior constructor, propagates to the
                // caller uncaught.
                ret = map[wrapper.definition.GetType()](wrapper, unit);
            }

            // Still null here when the type had no entry in the map.
            return ret;
        }

        /// <summary>
        /// Every creator below follows this pattern. CloneAndPopulate receives the definition
        /// together with wrapper.data, and its result is cast to the concrete definition type,
        /// which throws InvalidCastException if the returned object is not of that type. The
        /// behavior is then constructed from the cast definition and the unit.
        /// </summary>
        private UnitBehavior CreateCatapultBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            CatapultBehaviorDefinition def =
                (CatapultBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The catapult behavior receives only the definition and the unit, not the shared
            // GameEvents.
            UnitBehavior behavior = new CatapultBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateClonerBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            ClonerBehaviorDefinition def =
                (ClonerBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new ClonerBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateColorBombBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            ColorBombBehaviorDefinition def =
                (ColorBombBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // ColorBomb is one of the four behaviors built with the shared gameEvents field as an
            // extra constructor argument.
            UnitBehavior behavior = new ColorBombBehavior(def, unit, gameEvents);

            return behavior;
        }

        private UnitBehavior CreateGhostBatBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            GhostBatBehaviorDefinition def =
                (GhostBatBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new GhostBatBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateGargoyleBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            GargoyleBehaviorDefinition def =
                (GargoyleBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new GargoyleBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateHealerBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            HealerBehaviorDefinition def =
                (HealerBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new HealerBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateHitBoxBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            HitBoxBehaviorDefinition def =
                (HitBoxBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // Reached only for definitions whose runtime type is exactly HitBoxBehaviorDefinition,
            // because of the exact-type lookup in CreateBehavior.
            UnitBehavior behavior = new HitBoxBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateWallSmashHitBoxBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            WallSmashHitBoxBehaviorDefinition def =
                (WallSmashHitBoxBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // Constructed with only the definition and the unit, the same as the plain hit box,
            // even though it has its own definition type and entry.
            UnitBehavior behavior = new WallSmashHitBoxBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateKingCrockBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            KingCrockBehaviorDefinition def =
                (KingCrockBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new KingCrockBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateLifeBringerBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            LifeBringerBehaviorDefinition def =
                (LifeBringerBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new LifeBringerBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreatePylonBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            PylonBehaviorDefinition def =
                (PylonBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new PylonBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateSpaceSnailBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SpaceSnailBehaviorDefinition def =
                (SpaceSnailBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new SpaceSnailBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateStunnedWhenHitBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            StunnedWhenHitBehaviorDefinition def =
                (StunnedWhenHitBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new StunnedWhenHitBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateDraugrBossBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            DraugrBossBehaviorDefinition def =
                (DraugrBossBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // DraugrBoss also receives the shared gameEvents field, unlike the other boss creators
            // except TestBossGnomeKing.
            UnitBehavior behavior = new DraugrBossBehavior(def, unit, gameEvents);

            return behavior;
        }

        private UnitBehavior CreateTestBossFireGiantBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TestBossFireGiantBehaviorDefinition def =
                (TestBossFireGiantBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The TestBoss creators follow the common pattern, and only GnomeKing among them adds
            // gameEvents.
            UnitBehavior behavior = new TestBossFireGiantBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateTreasureRoomGemBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TreasureRoomGemBehaviorDefinition def =
                (TreasureRoomGemBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new TreasureRoomGemBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateWeakSpotBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            WeakSpotBehaviorDefinition def =
                (WeakSpotBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // WeakSpot receives only the cast definition and the unit.
            UnitBehavior behavior = new WeakSpotBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateTestBossBallistaBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TestBossBallistaBehaviorDefinition def =
                (TestBossBallistaBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new TestBossBallistaBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateTestBossGastBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TestBossGastBehaviorDefinition def =
                (TestBossGastBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new TestBossGastBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateTestBossEyeBallBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TestBossEyeBallBehaviorDefinition def =
                (TestBossEyeBallBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new TestBossEyeBallBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateTestBossRainbowBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TestBossRainbowBehaviorDefinition def =
                (TestBossRainbowBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new TestBossRainbowBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateTestBossGnomeKingBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TestBossGnomeKingBehaviorDefinition def =
                (TestBossGnomeKingBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // GnomeKing gets the same GameEvents instance as every other event-aware behavior
            // built by this factory.
            UnitBehavior behavior = new TestBossGnomeKingBehavior(def, unit, gameEvents);

            return behavior;
        }

        private UnitBehavior CreateBlockAllBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            BlockAllDamageBehaviorDefinition def =
                (BlockAllDamageBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // This creator is registered as CreateBlockAllBehavior, but it builds the
            // BlockAllDamageBehavior type.
            UnitBehavior behavior = new BlockAllDamageBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateSwitchUnitBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SwitchUnitBehaviorDefinition def =
                (SwitchUnitBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new SwitchUnitBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateHideAttackLocatorBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            HideAttackLocatorBehaviorDefinition def =
                (HideAttackLocatorBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The definition and the unit are the only inputs, so anything else this behavior
            // needs must come from the populated definition or from the unit.
            UnitBehavior behavior = new HideAttackLocatorBehavior(def, unit);
            return behavior;
        }
        
        private UnitBehavior CreateMoveBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            MoveBehaviorDefinition def =
                (MoveBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new MoveBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateEventRelayBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            EventRelayBehaviorDefinition def =
                (EventRelayBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // EventRelay receives gameEvents, which gives it the same event hub as the ColorBomb,
            // DraugrBoss and GnomeKing behaviors.
            UnitBehavior behavior = new EventRelayBehavior(def, unit, gameEvents);

            return behavior;
        }

        private UnitBehavior CreateBaselineDamageBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            BaselineDamageBehaviorDefinition def =
                (BaselineDamageBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new BaselineDamageBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateSetSkillBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SetSkillBehaviorDefinition def =
                (SetSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new SetSkillBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateSetHPBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SetHPBehaviorDefinition def =
                (SetHPBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // SetHP follows the common pattern. Whatever values it applies come from the
            // definition as populated from wrapper.data.
            UnitBehavior behavior = new SetHPBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateCounterBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            CounterBehaviorDefinition def =
                (CounterBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            UnitBehavior behavior = new CounterBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateAnimatorBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            AnimatorBehaviorDefinition def =
                (AnimatorBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The local is typed as the concrete AnimatorBehavior rather than UnitBehavior. It
            // converts implicitly to the UnitBehavior return type, so callers of CreateBehavior
            // still see only UnitBehavior.
            AnimatorBehavior behavior = new AnimatorBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateDamageBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            DamageBehaviorDefinition def =
                (DamageBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The concrete local type is used the same way here and in the creators below it, with
            // no effect on what CreateBehavior returns.
            DamageBehavior behavior = new DamageBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateTriggerSkillBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TriggerSkillBehaviorDefinition def =
                (TriggerSkillBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            TriggerSkillBehavior behavior = new TriggerSkillBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateSpellPowerBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SpellPowerBehaviorDefinition def =
                (SpellPowerBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            SpellPowerBehavior behavior = new SpellPowerBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateSpawnHitBoxBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SpawnHitBoxBehaviorDefinition def =
                (SpawnHitBoxBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            SpawnHitBoxBehavior behavior = new SpawnHitBoxBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateTimerBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TimerBehaviorDefinition def =
                (TimerBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The timer is built from the per-unit definition only, so separate units get separate
            // TimerBehavior instances even when their wrappers share a definition type.
            TimerBehavior behavior = new TimerBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateSpawnUnitBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SpawnUnitBehaviorDefinition def =
                (SpawnUnitBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // SpawnUnit receives only the definition and the unit. This factory gives it no
            // GameEvents reference.
            SpawnUnitBehavior behavior = new SpawnUnitBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateDamageEventBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            DamageEventBehaviorDefinition def =
                (DamageEventBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            DamageEventBehavior behavior = new DamageEventBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateTriggerTutorialBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            TriggerTutorialBehaviorDefinition def =
                (TriggerTutorialBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            TriggerTutorialBehavior behavior = new TriggerTutorialBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateUnitStatusBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            UnitStatusBehaviorDefinition def =
                (UnitStatusBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The unit status behavior is built with the common definition and unit pair.
            UnitStatusBehavior behavior = new UnitStatusBehavior(def, unit);

            return behavior;
        }
        
        private UnitBehavior CreateHUDItemBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            HUDItemBehaviorDefinition def =
                (HUDItemBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            HUDItemBehavior behavior = new HUDItemBehavior(def, unit);

            return behavior;
        }

        private UnitBehavior CreateSoundEventBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            SoundEventBehaviorDefinition def =
                (SoundEventBehaviorDefinition) ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // The sound manager is read from Globals at each creation rather than stored in this
            // factory. Each SoundEventBehavior gets whatever soundManager Globals holds when this
            // creator runs.
            SoundEventBehavior behavior = new SoundEventBehavior(def, unit, Globals.Get().soundManager);

            return behavior;
        }
        
        private UnitBehavior CreateOverrideSkillTargetsBehavior(UnitBehaviorWrapper wrapper, Board.Unit.Unit unit)
        {
            OverrideSkillTargetsBehaviorDefinition def =
                (OverrideSkillTargetsBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);
            // This is the last creator. Its definition type is the final entry registered in the
            // constructor.
            OverrideSkillTargetsBehavior behavior = new OverrideSkillTargetsBehavior(def, unit);

            return behavior;
        }
    }
}
