/*
 * Displays a player profile's name and picture on a card, re-reading the stored profile every
 * frame so that a texture or name arriving after SetUserProfile shows up without another call.
 */
using static landetor.Client.Services.PlayerProfileService;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
   public class ProfileCard : MonoBehaviour {
      public Text displayName;
      public RawImage rawImage;
      private PlayerProfile playerProfile;

      public void SetUserProfile(PlayerProfile playerProfile) {
         this.playerProfile = playerProfile;
      }

      public void Update() {
         if (playerProfile == null) {
            return;
         }

         if (rawImage) {
            // The image stays hidden while the profile has no texture.
            rawImage.enabled = playerProfile.texture != null;
            if (rawImage.texture != playerProfile.texture) {
               rawImage.texture = playerProfile.texture;
            }
         }

         if (displayName) {
            displayName.text = playerProfile.displayName ?? string.Empty;
         }

      }
   }
}
