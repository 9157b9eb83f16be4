/*
 * Carries the caster and stats used when creating a skill: strength, spell power, crit settings
 * and the game-space start point. It can also carry a fixed target list that overrides normal
 * targeting. Every constructor except the parameterless one funnels into Init, which also creates
 * a fresh DamageSource for the source unit.
 */
using landetor.Game;
using System.Collections.Generic;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;

namespace landetor.GameLogic.Attacks
{
    public class SkillProperties
    {
        //logic source of this attack
        public Unit source;
        //logic source of this attack for damageLogic
        public DamageSource damageSource;
        //view source of this skill
        public IUnitListener sourceView;

        public int strength;
        public int spellPower;
        public float critChance;
        public float critMultiplier;

        public Vector2 startPosition;

		public float splitDelay;

		public bool canContinue = true;

        public List<Vector2i> overrideTargets;

        /// <summary>
        /// Leaves source, sourceView and damageSource null, for callers that fill the fields
        /// themselves.
        /// </summary>
        public SkillProperties()
        {

        }

        /// <summary>
        /// The start point is the unit's centre column, taking the left-of-centre column for even
        /// widths. Integer division gives an offset of 0 for widths 1 and 2, and 1 for widths 3 and
        /// 4. The column is converted to game space for the unit's board side.
        /// </summary>
        public SkillProperties(Unit source, int strength,int spellPower, float critChance, float critMultiplier)
        {
            Vector2i position = source.GetPosition();
            position.x += (source.size.x + 1) / 2 -1;
            Vector2 gamePosition = CoordinateConverter.BoardToGame(position, source.board.side);
            Init(source, strength, spellPower, critChance, critMultiplier, gamePosition);
        }

        /// <summary>
        /// The copy shares the same overrideTargets list instance. splitDelay and canContinue are
        /// not copied, so the copy has 0 and true.
        /// </summary>
        public SkillProperties(SkillProperties other)
        {
            Init(other.source, other.strength, other.spellPower, other.critChance, other.critMultiplier, other.startPosition);
            overrideTargets = other.overrideTargets;
        }

        /// <summary>
        /// The view is taken from the source's listener at this moment. Each instance gets its own
        /// new DamageSource.
        /// </summary>
        private void Init(Unit source, int strength, int spellPower, float critChance, float critMultiplier, Vector2 startPosition)
        {
            this.source = source;
            this.sourceView = source.listener;
            this.strength = strength;
            this.spellPower = spellPower;
            this.critChance = critChance;
            this.critMultiplier = critMultiplier;
            this.startPosition = startPosition;
            this.damageSource = new DamageSource(source);
        }
    }
}
