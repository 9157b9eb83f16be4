/*
 * Abstract asset base whose runtime type selects the targeter that SkillTargeterFactory builds.
 */
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter
{
	public abstract class SkillTargeterDefinition : ScriptableObject
	{

	}
}
