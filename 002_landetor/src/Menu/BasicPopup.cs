/*
 * Modal shell that holds a tutorial reference and hides by deactivating its object.
 */
using UnityEngine;
using landetor.GameLogic;

namespace landetor.Menu{
    public class BasicPopup : IModal
    {
        [Header("Read only tutorial")]
        public MetaTutorial metaTutorial;

        
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
