namespace landetor.GameLogic.Attacks
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE
    public enum AttackType
    {
        /// <summary>
        /// Ranged is 0 and is therefore the default of an unset field.
        /// </summary>
        Ranged = 0, Melee = 1
    }
}
