/*
 * Fills a unit introduction card with the unit type's level, name and description, and spawns the
 * type's first prefab playing a menu cheer. Update adds frame time, and IsDone reports when more
 * than doneTime seconds have built up. Init does not reset that counter.
 */
using landetor.Common;
using landetor.Game;
using landetor.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace landetor
{
    public class UnitIntroSequence : MonoBehaviour
    {
        public Text nameText;
        public Text levelText;
        public Text descriptionText;
        public Transform unitRoot;

        [Header("Tweak")]
        public float doneTime = 3.0f;
        private UnitViewDefinition unitView;            
        private float time;

        public void Init(UnitType unitType, int unitLevel)
        {
            // Removing the previous unit keeps repeated Init calls from stacking models under
            // unitRoot.
            RenderUtil.DestroyChildren(unitRoot);

            levelText.text = "lvl " + unitLevel;
            nameText.text = unitType.displayName;
            descriptionText.text = string.IsNullOrEmpty(unitType.description) ? "Missing description" : unitType.description;
            // Only the first entry of unitPrefabs is used, so the type needs at least one prefab.
            unitView = RenderUtil.InstantiatePrefab<UnitViewDefinition>(unitType.unitPrefabs[0], unitRoot, -1);
            unitView.mainAnimator.SetBool("Menu", true);
            unitView.mainAnimator.SetTrigger("MenuCheer");
        }

        public void Update()
        {
            time += Time.deltaTime;
        }

        public bool IsDone()
        {
            // The comparison is strict, so with the default of 3.0 the card is done only after
            // more than three seconds have built up.
            return time > doneTime;
        }
    }
}
