/*
 * Spawns the menu version of a unit: Start clears unitRoot, instantiates unitPrefab beneath it and
 * switches its view definition into menu mode.
 */
using landetor.Common;
using landetor.GameLogic.Board;
using landetor.Game;
using landetor.Scripts;
using UnityEngine;

namespace landetor.Menu
{
    public class UnitInMenu : MonoBehaviour
    {
        public GameObject unitPrefab;
        public Transform unitRoot;

        private void Start()
        {
            RenderUtil.DestroyChildren(unitRoot);
            UnitViewDefinition uvd = RenderUtil.InstantiatePrefab<UnitViewDefinition>(unitPrefab, unitRoot, -1);
            uvd.SetMenu(true);
        }
    }
}
