/*
 * Settings for TriggerTutorialBehavior: when triggerEvent reaches the unit, the named tutorial is
 * requested, with showOnce passed along unchanged.
 */
using System;
using landetor.Game.Skills;
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class TriggerTutorialBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public string triggerEvent;
        [Exposed]
        public string tutorialName;
        [Exposed]
        public bool showOnce;
    }
}
