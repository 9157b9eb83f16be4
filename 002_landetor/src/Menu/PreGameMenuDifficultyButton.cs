/*
 * Presents one difficulty choice: the glow object marks selection, and enabling switches the
 * button's interactivity while tinting its border white, or grey when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
   public class PreGameMenuDifficultyButton : MonoBehaviour {
      public Button button;
      public Image glow;
      public Image icon;
      public Image border;

      public void SetSelected(bool selected) {
         glow.gameObject.SetActive(selected);
      }

      public void SetEnabled(bool enabled) {
         if (button.interactable != enabled) {
            button.interactable = enabled;
         }
         border.color = enabled ? Color.white : Color.grey;
      }

      public void SetCompleted(bool completed) {
      }
   }
}
