/*
 * Abstract asset base for behavior settings; each behavior casts it to its own subclass.
 */
using UnityEngine;

namespace landetor.Game.Skills
{
	public abstract class SkillBehaviorDefinition : ScriptableObject
	{

	}
}
