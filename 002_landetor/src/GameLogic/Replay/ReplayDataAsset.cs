/*
 * Keeps replay data as a JSON string in a Unity asset, plus a small header pairing a replay name
 * with its move count and level id.
 */
using UnityEngine;

namespace landetor.GameLogic.Replay
{
    public class ReplayDataAsset : ScriptableObject
    {
        public string replayJsonData;
    }

    public class ReplayHeaderData
    {
        public string replayName;
        public int movesCount;
        public string levelId;

        public ReplayHeaderData(string replayName, int movesCount, string levelId)
        {
            this.replayName = replayName;
            this.movesCount = movesCount;
            this.levelId = levelId;
        }
    }
}
