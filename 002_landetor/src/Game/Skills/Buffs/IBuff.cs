namespace landetor.Game.Skills.Buffs {
    using UnityEngine;
    using CenterSpace.Free;
    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;
    using landetor.Game.Skills.Logic.SkillBehaviors;

    public abstract class IBuff {
        /*
		* Buff id is used to identify same types of buffs
		*/
        public string id;

        /*
         * Properties given by the skill
         */
        public SkillProperties skillProperties;

        /*
         * The unit the buff is applied to
         */
        public Unit target;

        /*
		* Step at the start of each turn for this unit
		*/
        public virtual void StepStartTurn() { }

        /*
		* Step at the end of each turn for this unit
		*/
        public virtual void StepEndTurn() { }

        /*
         * Called when the unitform has been changed and the unit chosen target become a new unit
         */
        public virtual void OnTargetChangeForm() { }

        /// <summary>
        /// Decides which of two buffs with the same id is kept; subclasses cast other to their own
        /// type, so only equal types may be compared.
        /// </summary>
        public abstract bool Compare(IBuff other);

        public abstract bool IsDone();

        public virtual void OnRemoved() { }

        public virtual void Destroy() {
        }

        /// <summary>
        /// Initialised with an empty delegate so raising it needs no null check.
        /// </summary>
        public event VoidFunction onTransferred = delegate { };

        public virtual void OnAdded(Unit unit) { }

        public virtual void OnDamage(DamageProperties properties) { }

        protected void OnTransferred() {
            onTransferred();
        }
    }
}
