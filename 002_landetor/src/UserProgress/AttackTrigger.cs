/*
 * Events that can trigger an attack, from normal and 2x2 attacks to form changes, fusing, death
 * and kamikaze.
 */
namespace landetor.UserProgress
{
	public enum AttackTrigger
	{
		NormalAttack,
		Square2x2Attack,
		OnColumnForm,
		OnTLForm,
		OnSquareForm,
		OnWallForm,
		OnFuse,
		OnDeath,
		Kamikaze,
	}
}
