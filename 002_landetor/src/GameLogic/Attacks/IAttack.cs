/*
 * An attack that is stepped through FixedUpdate, polled with IsDone and disposed of through
 * Destroy.
 */
namespace landetor.GameLogic.Attacks
{
    public interface IAttack
    {
        void FixedUpdate();
        bool IsDone();
        void Destroy();
        bool IsDieAfterAttack();
    }
}
