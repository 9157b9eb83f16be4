/*
 * A behavior phase, either normal (0) or vulnerable (1).
 */
namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public enum Phase
    {
        PhaseNormal = 0,
        PhaseVulnerable = 1
    }
}
