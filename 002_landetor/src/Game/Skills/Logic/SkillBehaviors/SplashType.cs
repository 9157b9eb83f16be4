/*
 * Shape of a skill's splash area: one row, one column or a square.
 */
namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public enum SplashType
    {
        Row,
        Column,
        Square
    }
}
