/*
 * Catapult settings: the sound played when it turns to aim, and the target area size (default 1 by
 * 1).
 */
using landetor.GameLogic.Core;
using landetor.Sound;

namespace landetor.Game.Behavior
{
    public class CatapultBehaviorDefinition : UnitBehaviorDefinition
    {
        public SoundEvent turnSFX;
        public Vector2i aoe = new Vector2i(1, 1);  
    }
}
