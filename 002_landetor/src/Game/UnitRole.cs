/*
 * Unit roles; because None is declared last, the implicit values run from Tank as 0 to None as 3.
 */
namespace landetor.Game
{
    public enum UnitRole
    {
        Tank,
        Damage,
        Support,
        None
    }
}
