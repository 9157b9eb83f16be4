namespace landetor.Game.Skills.Buffs {
    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;

    using UnityEngine;

    /// <summary>
    /// Authored data for a buff; the concrete subtype picks the runtime buff in BuffFactory.
    /// </summary>
    public abstract class BuffDefinition : ScriptableObject {
        /*
		* Buff id is used to identify same types of buffs
		*/
        public string id;

        public GameObject effect;

        public Sprite icon;

        public string description;
    }
}
