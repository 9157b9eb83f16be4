/*
 * A visual for an attack, advanced through Update and disposed of through Destroy.
 */
using UnityEngine;

namespace landetor.Game.Attacks.Views
{
    public interface IAttackView
    {
        bool Update();

        void Destroy();
    }
}
