namespace landetor.Content
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE

    public enum EquipmentSlot
    {
        /// <summary>
        /// The values are fixed explicitly, so reordering the names does not change the stored
        /// ordinals.
        /// </summary>
        Weapon = 0, Head = 1, Body = 2, Hands = 3, Waist = 4, Feet = 5
    }
}
