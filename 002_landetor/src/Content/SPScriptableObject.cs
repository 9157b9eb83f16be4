using UnityEngine;

namespace landetor.Content
{
    /// <summary>
    /// Base of the game's content assets (universe, units, items, locations, levels, tables).
    /// The assets are Unity ScriptableObjects: their asset name is the name their data is read
    /// under, and they are shared by reference wherever the content refers to them.
    /// </summary>
    public class SPScriptableObject : ScriptableObject
    {
    }
}
