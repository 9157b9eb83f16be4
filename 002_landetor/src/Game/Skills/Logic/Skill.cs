/*
 * Turns one cast into one or more SkillInstance objects. Each instance gets a share of the
 * caster's strength and spell power, or a full copy of them, and a staggered start delay. Each
 * SkillInstance picks a targeter from its data, builds its behaviors through the lazily created
 * SkillBehaviorFactory, starts them once its delay runs out, and then forwards fixed updates and
 * hit, done and baseline events to every behavior in definition order. A Skill counts as done only
 * when all of its instances report done.
 */
using TeltaRex.Core.Logging;
using System;
using System.Collections.Generic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.Game.Skills.Logic;
using landetor.Assets.Source.Common;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Core;
using UnityEngine;
using landetor.Game.Skills.SkillTargeter;
using landetor.Game.Skills.Buffs;
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Skills.Logic
{
    using Board = global::landetor.GameLogic.Board.Board;
    [System.Serializable]
    public class SkillSplits
    {
        /// <summary>
        /// A positive value overrides both stat-based flags.
        /// </summary>
        public int fixedNumSplits = 1;
        public bool strengthNumSplits = false;
        public bool spellPowerNumSplits = false;

        public bool divideStrength = false;
        public bool divideSpellPower = false;

        /// <summary>
        /// Seconds between instance starts. Instance i waits startDelay + i * delayBetween.
        /// </summary>
        public float delayBetween = 0f;
    }

    /// <summary>
    /// OnHit creates one HitResult per hit and passes the same object to every behavior in list
    /// order. A value set by one behavior can therefore be read by the behaviors after it.
    /// </summary>
    public class HitResult
    {
        public bool crit = false;
    }

    public class Skill
    {
        public readonly SkillData data;
        public readonly SkillProperties properties;

        public readonly List<SkillInstance> instances = new List<SkillInstance>();
        public readonly List<Unit> previouslyTargetedUnits = new List<Unit>();

        public Skill(SkillData data, SkillProperties properties, SkillTargeter.SkillTargeterFactory targeterFactory)
        {
            this.data = data;
            this.properties = properties;

            // The count is fixedNumSplits if positive, else spell power if that flag is set, else
            // strength if that flag is set, else 1. If the chosen stat is 0 or negative, the loop
            // doesn't run, no instances exist, and IsDone returns true at once.
            int splits = data.splits.fixedNumSplits > 0 ? data.splits.fixedNumSplits : (data.splits.spellPowerNumSplits ? properties.spellPower : (data.splits.strengthNumSplits ? properties.strength : 1));

            int strength = properties.strength;
            int spellPower = properties.spellPower;

            for (int i = 0; i < splits; i++)
            {
                SkillProperties splitProperties = new SkillProperties(properties);

                // This is ceiling division of what remains. Strength 10 over 3 splits gives 4
                // (remainder 6), then 3 (remainder 3), then 3, so the larger shares come first and
                // the shares add up to the total.
                int newStrength = (strength / (splits - i)) + (strength % (splits - i) == 0 ? 0 : 1);
                strength -= newStrength;
                // The remaining pool is reduced either way. The share is used only when
                // divideStrength is set; otherwise each split keeps the full value.
                splitProperties.strength = data.splits.divideStrength ? newStrength : properties.strength;

                int newSpellPower = (spellPower / (splits - i)) + (spellPower % (splits - i) == 0 ? 0 : 1);
                spellPower -= newSpellPower;
                splitProperties.spellPower = data.splits.divideSpellPower ? newSpellPower : properties.spellPower;

                splitProperties.splitDelay = i * data.splits.delayBetween;

                SkillInstance instance = new SkillInstance(data, splitProperties, targeterFactory, this);

                instances.Add(instance);
            }
        }

        public void FixedUpdate()
        {
            foreach (SkillInstance instance in instances)
                instance.FixedUpdate();
        }

        /// <summary>
        /// ANDs the result of every instance. An empty list gives true.
        /// </summary>
        public bool IsDone()
        {
            bool done = true;

            foreach (SkillInstance instance in instances)
                done &= instance.IsDone();

            return done;
        }

        /// <summary>
        /// Only marks each instance done. The instances stay in the list and are still ticked by
        /// FixedUpdate.
        /// </summary>
        public void Destroy()
        {
            foreach (SkillInstance instance in instances)
                instance.Destroy();
        }

        /// <summary>
        /// Each instance holds its own SkillProperties copy made in the constructor, so the list
        /// must be assigned to every instance as well as to the skill.
        /// </summary>
        public void SetOverrideTargets(List<Vector2i> overrideTargets)
        {
            properties.overrideTargets = overrideTargets;

            foreach (SkillInstance instance in instances)
                instance.properties.overrideTargets = overrideTargets;
        }
    }

    public class SkillInstance
    {
        public readonly Skill skill;
        public readonly SkillData definition;
        public readonly SkillProperties properties;

        public readonly Board board;
        public readonly Board enemyBoard;

        public readonly List<SkillBehavior> behaviors = new List<SkillBehavior>();

        /// <summary>
        /// Chosen once in the constructor and never replaced.
        /// </summary>
        public readonly ISkillTargeter targeter = null;

        /// <summary>
        /// Seconds remaining before Start runs. FixedUpdate counts it down.
        /// </summary>
        private float delay = 0f;
        private bool forceDone = false;

        /// <summary>
        /// Reused on every GetDamageNextHit call, so a caller that keeps the returned object sees
        /// it overwritten by the next call.
        /// </summary>
        private SkillBehaviors.DamageProperties damageNextHit = new SkillBehaviors.DamageProperties(0, 0, default(SkillBehaviors.DamageSource), default(Vector2i));

        public SkillInstance(SkillData definition, SkillProperties properties, SkillTargeter.SkillTargeterFactory targeterFactory, Skill skill)
        {
            this.definition = definition;
            this.properties = properties;

            this.skill = skill;

            board = properties.source.board;
            enemyBoard = properties.source.otherBoard;

            // The data's own start delay plus this split's stagger.
            delay = definition.startDelay + properties.splitDelay;

            for (int i = 0; i < definition.targeters.Count; i++)
            {
                // The first targeter whose MarkTargets succeeds is kept; the last one is the
                // fallback when none earlier succeeds.
                ISkillTargeter t = targeterFactory.CreateSkillTargeter(definition.targeters[i], this);

                // Because of short-circuiting, MarkTargets is never called on the last targeter.
                if (i == definition.targeters.Count - 1 || t.MarkTargets())
                {
                    targeter = t;
                    break;
                }
            }

            // The targeter stays null only when the targeter list is empty or the factory returns
            // null for the last entry.
            if (targeter == null)
            {
                SPLogger.LogError("Skill could not create targeter, are you missing a mapping in targeter factory?");
            }

            // Behaviors keep definition order. Wrappers without a definition are skipped silently,
            // and unmapped types are logged and skipped.
            foreach (SkillBehaviorWrapper wrapper in definition.behaviors)
            {
                if (wrapper.definition == null)
                    continue;

                SkillBehavior behavior = SkillBehaviorFactory.Get().CreateBehavior(wrapper, this);

                if (behavior == null)
                {
                    SPLogger.LogError("Skill could not create behavior \"" + wrapper.definition.name + "\", are you missing a mapping in behavior factory?");
                    continue;
                }

                behaviors.Add(behavior);
            }

            // With no delay the instance starts immediately; otherwise FixedUpdate starts it when
            // the delay reaches zero or below.
            if (delay <= 0f)
                Start();
        }

        private void Start()
        {
            // The targeter starts before any behavior.
            targeter.OnStart();

            foreach (SkillBehavior behavior in behaviors)
                behavior.OnStart();
        }

        public void FixedUpdate()
        {
            // On the tick where the delay crosses zero, Start runs before that tick's updates.
            if (delay > 0f)
            {
                delay -= Time.fixedDeltaTime;

                if (delay <= 0f)
                    Start();
            }

            // The targeter and behaviors are ticked on every call, including while the start delay
            // is still counting down.
            targeter.FixedUpdate();

            foreach (SkillBehavior behavior in behaviors)
                behavior.FixedUpdate();
        }

        public SkillBehaviors.DamageProperties GetDamageNextHit(Unit target)
        {
            // Only damage and critDamage are reset. The other fields keep the values they were
            // constructed with.
            damageNextHit.damage = 0;
            damageNextHit.critDamage = 0;

            // Sums the values from every behavior. Example: behaviors returning 5/10 and 3/6 give
            // 8 damage and 16 crit damage.
            foreach (var item in behaviors)
            {
                var properties = item.GetDamageNextHit(target);
                damageNextHit.damage += properties.damage;
                damageNextHit.critDamage += properties.critDamage;
            }

            return damageNextHit;
        }

        public void OnHit(List<Vector2i> targets, Board board)
        {
            HitResult result = new HitResult();
            foreach (SkillBehavior behavior in behaviors)
                behavior.OnHit(targets, board, result);
        }

        public void OnDone()
        {
            foreach (SkillBehavior behavior in behaviors)
                behavior.OnDone();
        }

        public void OnBaselineHit(int column)
        {
            foreach (SkillBehavior behavior in behaviors)
                behavior.OnBaselineHit(column);
        }

        public bool IsDone()
        {
            // True once the targeter finishes or Destroy has been called.
            return targeter.IsDone() || forceDone;
        }

        public void Destroy()
        {
            forceDone = true;
        }
    }

    /// <summary>
    /// Base class for per-instance skill logic. Every hook does nothing by default.
    /// </summary>
    public abstract class SkillBehavior
    {
        /// <summary>
        /// Not set by this base constructor. Each subclass assigns it in its own constructor.
        /// </summary>
        protected SkillInstance skill;

        protected SkillBehaviorDefinition baseDefinition;

        protected SkillBehavior(SkillBehaviorDefinition definition)
        {
            this.baseDefinition = definition;
        }

        public virtual void OnStart() { }

        public virtual void OnHit(List<Vector2i> targets, Board board, HitResult hitResult) { }

        public virtual void OnDone() { }

        public virtual void FixedUpdate() { }

        public virtual void OnBaselineHit(int column) { }

        /// <summary>
        /// A single shared zero result that is returned by behaviors that add no damage.
        /// </summary>
        private SkillBehaviors.DamageProperties dummyDamgeProperties = new SkillBehaviors.DamageProperties(0, 0, default(SkillBehaviors.DamageSource), default(Vector2i));
        public virtual SkillBehaviors.DamageProperties GetDamageNextHit(Unit target) { return dummyDamgeProperties; }
    }

    /// <summary>
    /// A singleton created on the first Get call. It maps the exact runtime type of a behavior
    /// definition to a creator method, so a subclass of a mapped definition type finds no entry.
    /// </summary>
    public class SkillBehaviorFactory
    {
        private static SkillBehaviorFactory factory;

        private readonly Dictionary<Type, Func<SkillBehaviorWrapper, SkillInstance, SkillBehavior>> map = new Dictionary<Type, Func<SkillBehaviorWrapper, SkillInstance, SkillBehavior>>();

        private SkillBehaviorFactory()
        {
            map.Add(typeof(DealDamageSkillBehaviorDefinition), CreateDealDamageBehavior);
            map.Add(typeof(AddStrengthOnEnemyKilledBehaviorDefinition), CreateAddStrengthOnEnemyKilledBehavior);
            map.Add(typeof(AddStrengthOnEnemyCritBehaviorDefinition), CreateAddStrengthOnEnemCritBehavior);
            map.Add(typeof(StunSkillBehaviorDefinition), CreateStunBehavior);
            map.Add(typeof(ActivateAttackSkillBehaviorDefinition), CreateActivateAttackBehavior);
            map.Add(typeof(ApplyBuffSkillBehaviorDefinition), CreateApplyBuffBehavior);
            map.Add(typeof(SplashDamageSkillBehaviorDefinition), CreateSplashDamageBehavior);
            map.Add(typeof(CreateSkillBehaviorDefinition), CreateCreateSkillBehavior);
            map.Add(typeof(SilentKillSkillBehaviorDefinition), CreateSilentKillSkillBehavior);
            map.Add(typeof(ApplyTileEffectSkillBehaviorDefinition), CreateApplyTileEffectSkillBehavior);
            map.Add(typeof(SpawnUnitSkillBehaviorDefinition), CreateSpawnUnitSkillBehavior);
            map.Add(typeof(ReplaceUnitSkillBehaviorDefinition), CreateReplaceUnitSkillBehavior);
        }

        public static SkillBehaviorFactory Get()
        {
            if (factory == null)
                factory = new SkillBehaviorFactory();
            return factory;
        }

        /// <summary>
        /// Returns null when the definition's type has no entry. SkillInstance logs that case and
        /// skips the behavior.
        /// </summary>
        public SkillBehavior CreateBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            SkillBehavior retBehavior = null;
            if (map.ContainsKey(wrapper.definition.GetType()))
                retBehavior = map[wrapper.definition.GetType()].Invoke(wrapper, skill);

            return retBehavior;
        }

        private SkillBehavior CreateDealDamageBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            // Every creator passes the wrapper's definition and data to
            // ObjectPopulator.CloneAndPopulate and casts the result to its concrete definition
            // type. The cast throws if the result is of another type.
            DealDamageSkillBehaviorDefinition definition = (DealDamageSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);


            SkillBehavior behavior = new DealDamageSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateAddStrengthOnEnemyKilledBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            AddStrengthOnEnemyKilledBehaviorDefinition definition = (AddStrengthOnEnemyKilledBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);


            SkillBehavior behavior = new AddStrengthOnEnemyKilledBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateAddStrengthOnEnemCritBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            AddStrengthOnEnemyCritBehaviorDefinition definition = (AddStrengthOnEnemyCritBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);


            SkillBehavior behavior = new AddStrengthOnEnemyCritBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateStunBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            // Same pattern as the other creators, for the stun behavior.
            StunSkillBehaviorDefinition definition = (StunSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new StunSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateActivateAttackBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            ActivateAttackSkillBehaviorDefinition definition = (ActivateAttackSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new ActivateAttackSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateApplyBuffBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            ApplyBuffSkillBehaviorDefinition definition = (ApplyBuffSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new ApplyBuffSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateApplyTileEffectSkillBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            ApplyTileEffectSkillBehaviorDefinition definition = (ApplyTileEffectSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new ApplyTileEffectSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateSplashDamageBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            SplashDamageSkillBehaviorDefinition definition = (SplashDamageSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new SplashDamageSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateCreateSkillBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            // Same pattern as the other creators, for the behavior that spawns child skills.
            CreateSkillBehaviorDefinition definition = (CreateSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new CreateSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateSilentKillSkillBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            SilentKillSkillBehaviorDefinition definition = (SilentKillSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new SilentKillSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateSpawnUnitSkillBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            SpawnUnitSkillBehaviorDefinition definition = (SpawnUnitSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new SpawnUnitSkillBehavior(definition, skill);

            return behavior;
        }

        private SkillBehavior CreateReplaceUnitSkillBehavior(SkillBehaviorWrapper wrapper, SkillInstance skill)
        {
            // Same pattern as the other creators, for the replace-unit behavior.
            ReplaceUnitSkillBehaviorDefinition definition = (ReplaceUnitSkillBehaviorDefinition)ObjectPopulator.CloneAndPopulate(wrapper.definition, wrapper.data);

            SkillBehavior behavior = new ReplaceUnitSkillBehavior(definition, skill);

            return behavior;
        }
    }
}
