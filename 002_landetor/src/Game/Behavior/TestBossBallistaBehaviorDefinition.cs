/*
 * Settings type passed to TestBossBallistaBehavior; it declares no fields of its own.
 */
using landetor.Assets.Source.Common;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class TestBossBallistaBehaviorDefinition : UnitBehaviorDefinition
    {
    }
}
