/*
 * Holds the animators, effects and transforms that make up a unit's visual, and drives its menu
 * presentation through animator parameters. SetMenu puts both animators into the menu state, fires
 * the locked trigger when the unit is not unlocked, moves the whole hierarchy onto the UI layer
 * and hides the shadow. The trigger methods each fire a single trigger on the main animator.
 */
using System.Collections.Generic;

using landetor.Common;

using UnityEngine;

namespace landetor.Scripts
{
    public class UnitViewDefinition : MonoBehaviour
    {
        public Animator mainAnimator;
        public Animator rootAnimator;
        public Effects effects;
        public Vector3 unitStatusOffset;
        public List<Transform> attackLocators;
        public Transform scaleTransform;
        public GameObject unitShadow;

        public void SetMenu(bool unlocked)
        {
            rootAnimator.SetBool(Menu, true);
            mainAnimator.SetBool(Menu, true);
            if (!unlocked)
                mainAnimator.SetTrigger(MenuLocked);
            RenderUtil.SetLayerRecursive(gameObject, LayerMask.NameToLayer("UI"));
            HideShadow();
        }

        public void HideShadow()
        {
            if (unitShadow)
            {
                unitShadow.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Parameter names are hashed once per type, so each call skips the string-to-ID lookup.
        /// </summary>
        private static readonly int Delete = Animator.StringToHash("Delete");
        private static readonly int MenuCheer = Animator.StringToHash("MenuCheer");
        private static readonly int MenuUnlocked = Animator.StringToHash("MenuUnlocked");
        private static readonly int MenuLocked = Animator.StringToHash("MenuLocked");
        private static readonly int Menu = Animator.StringToHash("Menu");

        public void TriggerUnlocked()
        {
            if (mainAnimator)
            {
                mainAnimator.SetTrigger(MenuUnlocked);
            }
        }

        public void TriggerCheer()
        {
            mainAnimator.SetTrigger(MenuCheer);
        }

        public void TriggerDelete()
        {
            if (mainAnimator)
            {
                mainAnimator.SetTrigger(Delete);
            }
        }
    }
}
