using System;
using System.Collections.Generic;

namespace landetor.Game
{
    /// <summary>
    /// Timing of the scripted intro battle (IntroMain2), in seconds unless named otherwise.
    /// </summary>
    [Serializable]
    public class IntroSetup
    {
        /// <summary>
        /// A story popup: shown delay seconds after the previous one; it closes itself after
        /// duration seconds, or waits for a click when duration is 0.
        /// </summary>
        [Serializable]
        public class Dialog
        {
            public GameLogic.MetaTutorial metaTutorial;
            public float delay;
            public float duration;
        }

        public float delayBeforeStart;
        /// <summary>
        /// Entry 0 is the pause after the first enemy wave; the others are the replay's step
        /// delays.
        /// </summary>
        public List<float> stepDelaySeconds = new List<float>();
        public float delayBeforeEnemiesInPortal;
        public float delayBeforeCloseUp;
        public float closeUpDuration;
        public float delayBeforeEnemiesStepOutOfPortal;
        public float delayBeforeAttack;
        public float emblaPickupWeaponDelay;

        /// <summary>
        /// The dragon comes in on the player's turn once this turn is reached.
        /// </summary>
        public int dragonTriggerTurn;
        public float dragonDelay;
        public float dragonSlowdownDelay;
        public float dragonSlowdownFactor;
        public float dragonSlowdownDuration;

        public float fastForwardOverlayDarkening;
        public float fastForwardTransitionDuration;

        public List<Dialog> dialogs = new List<Dialog>();
    }
}
