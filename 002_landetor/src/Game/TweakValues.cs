/*
 * Holds designer-tuned values in a Unity ScriptableObject asset: board reinforcement weights,
 * board layout spacing, unit scales, turn and state delays, camera and final-hit moves, and
 * tutorial hint settings. It holds no logic. Values come from the serialized asset edited in the
 * inspector, and field initializers only supply the starting values of a newly created asset.
 */
using UnityEngine;

namespace landetor.Game
{
	public class TweakValues : ScriptableObject
	{
        /// <summary>
        /// Header and Tooltip attributes only group and label fields in the inspector; they do not
        /// change what is serialized.
        /// </summary>
        [Header("Board Reinforce weights")]
        public float columnWeight;
        public float yWeight;
        public float yOffsetFraction;
	    public float yOffsetLargeFraction;
        public float baselineDistance;
        public float baselineEnemyDistance;
        public float baselineUnitDistance;
        /// <summary>
        /// slotWeight starts at 1 in a new asset, while the other weights in this group start at 0.
        /// </summary>
        public float slotWeight = 1f;

        [Header("Convenience")]
        public bool disableTutorials;
	    public bool disableIntro;

        [Header("Board Layout")]
	    public float gridSpacingX = 2f;
        public float gridSpacingY = 2f;
        public float boardSpacing = 0.2f;

        [Header("-")]
        public float regularUnitScale = 1f;
        public float attackingUnitScale = 1f;

        [Header("Delays")]
        [Tooltip("Delay between starting the attack of each unit")]
        public int attackDelay = 34;
        public int attackDelayForIntroSequence = 70;
        [Tooltip("Time it takes to merge in seconds")]
        public float mergeTime = 0.2f;
        [Tooltip("Delay before acting after spawn")]
        public int spawnDelay = 40;
        public float walkSpeed = 0.15f;
        [Tooltip("Delay before starting a merge")]
        public int mergeStartDelay;
        public int enemyTurnDelay = 25;
        [Tooltip("Delay between changing turn to enemy and the enemy wave spawning")]
        public int startEnemyTurnDelay;
        public float firstTimeTurnChangeSequenceDelaySeconds = 1.3f;

        /// <summary>
        /// Most state delays have no initializer, so they are zero in a new asset until set.
        /// </summary>
        [Header("State Delays")] public int playerTurnIndicatorDelay = 0;
        public int startEnemiesDelay;
        public int startEnemiesDelayForIntroSequence;
        public int startFriendliesDelay;
        public int startFriendliesDelayForIntroSequence;
        public int startPlayerTurnDelay;
        public int playerBeforeDotsDelay;
        public int playerBeforeGrowDelay;
	    public int playerAttackDelay;
	    public int playerAttackDelayForIntroSequence;
        public int endPlayerTurnDelay;
        public int enemyBeforeDotsDelay;
        public int enemyBeforeGrowDelay;
        public int minFramesInEnemyTurn;
        public int minFramesInEnemyTurnForIntroSequence;
        public int enemyGrowDelay;
        public int introGrowDelay;
	    public int delayBeforeAiAttackInIntro;

	    public Vector2 playerFirstDamagePosition;
        
        [Header("Game Camera & game end victory")]
		public Vector3 defaultCameraPosition;
        public AnimationCurve moveEase;
        public AnimationCurve switchTargetsMoveEase;
        public AnimationCurve introEase;

        public float finalHitSecondsTilImpact;
        public float finalHitSecondsAfterImpact;
        public AnimationCurve finalHitZoomInEase;
	    public AnimationCurve finalHitZoomOutEase;
	    public float finalHitLookAtFractionX;
	    public float finalHitLookAtFractionY;
	    public float finalHitZoomInDistance;
	    public float finalHitZoomOutDelay;	

	    public float zoomOnHeroDistance;
	    public float zoomOnHeroDelay;
	    public float zoomedOnHeroDuration;
	    public float chestDroppedScreenPositionY;

        [Header("Tutorials")]
        public int movesBeforeDynamicMoveTutorial = 2;
        public int spamInputCountBeforeTutorial = 4;
        public float tutorialButtonDisabledTime = 1f;
        public float moveHintDelay = 5f;
        public float moveHintTime = 1f;
	}
}
