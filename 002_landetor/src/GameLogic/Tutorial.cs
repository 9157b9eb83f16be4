using System.Collections.Generic;
using landetor.Game.Tutorial;
using landetor.UserProgress.Data;
using UnityEngine;

namespace landetor.GameLogic
{
    /// <summary>
    /// Asset defining a tutorial's timed parts and its forced moves; completedFlag marks it done.
    /// </summary>
    public class Tutorial : ScriptableObject
    {
        public FtueProgressionData.Flags completedFlag;
        public int completedOnTurn;

        [System.Serializable]
        public class TutorialPart
        {
            [System.Serializable]
            public enum Trigger
            {
                StartOfLevel,
                StartOfTurn,
                BeforePlayerInput,
                AfterMoves,
                EndOfTurn,
                StartOfEnemyTurn,
                Never
            }

            public string name;
            public bool disabled;

            public GameObject prefab;

            [Header("Trigger")]
            public Trigger trigger;
            //run before or on turn x
            public int turn;
            //run after x moves have happened
            public int moves;
            //if two tutorial parts have the same trigger level, the one with the higher priority will run
            public int priority;
            //the number of frames to wait before actually opening the tutorial
            public int delay;

            public Dialog dialog;

            [Header("Behaviour")]
            public bool pausesGame = true;
        }
        public List<TutorialPart> modals;
        public List<ForcedMove> forcedMoves;
    }
}
