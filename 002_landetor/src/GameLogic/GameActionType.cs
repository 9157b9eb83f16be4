namespace landetor.GameLogic
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE
    public enum GameActionType
    {
        None = -1,
        /// <summary>
        /// GameAction records persist these ordinals, so a new action takes the next free number.
        /// </summary>
        Select = 0,
        Deselect = 1,
        Drop = 2,
        Delete = 3,
        Reinforce = 4,
        EndTurn = 5,
        SkillActivate = 6,
        SkillTarget = 7,
        KillUnit = 8,
        /// <summary>
        /// The next new action would take 10.
        /// </summary>
        AddMove = 9,
    }
}
