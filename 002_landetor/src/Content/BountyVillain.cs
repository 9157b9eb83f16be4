using System.Collections.Generic;
using landetor.Assets.Source.Server;
using landetor.Game;
using UnityEngine;

namespace landetor.Content
{
    /// <summary>
    /// Designer asset for a bounty villain: the units it fights with, the locations a bounty on it
    /// is played at (bounty encounters) and its strength steps, in ascending level.
    /// </summary>
    public class BountyVillain : SPScriptableObject
    {
        public string title;
        public Sprite portrait;
        public List<UnitType> unitSetup = new List<UnitType>();
        public List<Location> encounters = new List<Location>();
        public List<VillainEntry> entries = new List<VillainEntry>();
    }
}
