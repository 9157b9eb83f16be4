/*
 * Definition for the self targeter; it adds no settings of its own.
 */
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
    public class SelfSkillTargeterDefinition : SkillTargeterDefinition {
    }
}
