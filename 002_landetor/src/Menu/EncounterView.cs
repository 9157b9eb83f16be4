/*
 * Shows the crest, level icon and materials for one encounter type at a location. Init must run
 * first: it stores MenuSetup and keeps the icon sprites assigned in the scene as fallbacks.
 * UpdateEncounter hides every crest and icon, enables the ones that match the CrestType,
 * optionally swaps the level icons for win icons, applies that type's crest, background and LUT
 * materials, and picks the icon sprites from the location or the bounty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using landetor.Game;

using landetor.Content;

namespace landetor.Menu
{
    public class EncounterView : MonoBehaviour
    {
        public Transform normalCrest;
        public Transform bonusCrest;
        public Transform bossCrest;
        public Transform dungeonCrest;
        public Transform bountyCrest;
        public Transform eliteCrest;
        public Image smallLevelIcon;
        public Image bigLevelIcon;
        public Image smallWinIcon;
        public Image bigWinIcon;
        public List<Image> crestImages;
        public List<Image> backgroundImages;
        public List<Image> lUTImages;

        MenuSetup menuSetup;
        Sprite defaultSmallIcon;
        Sprite defaultBigIcon;

        /// <summary>
        /// Call once before UpdateEncounter. The sprites captured here are the fallbacks used
        /// whenever a location's experiment level has no icon, so they have to be read before
        /// UpdateEncounter overwrites them.
        /// </summary>
        public void Init(MenuSetup menuSetup)
        {
            this.menuSetup = menuSetup;
            defaultSmallIcon = smallLevelIcon.sprite;
            defaultBigIcon = bigLevelIcon.sprite;
        }

        /// <summary>
        /// Starts by deactivating every crest and both level icons, so only the matching set is
        /// visible afterwards. bountyCrest may be unassigned, which is why this reset step checks
        /// it for null.
        /// </summary>
        public void UpdateEncounter(CrestType crestType, Location location, Bounty bounty = null)
        {
            normalCrest.gameObject.SetActive(false);
            bonusCrest.gameObject.SetActive(false);
            bossCrest.gameObject.SetActive(false);
            if (bountyCrest != null)
            {
                bountyCrest.gameObject.SetActive(false);
            }
            dungeonCrest.gameObject.SetActive(false);
            eliteCrest.gameObject.SetActive(false);
            smallLevelIcon.gameObject.SetActive(false);
            bigLevelIcon.gameObject.SetActive(false);
            Material crestMaterial = menuSetup.GetCrestMaterial(crestType);
            Material backgroundMaterial = menuSetup.GetBackgroundMaterial(crestType);
            Material lutMaterial = menuSetup.GetLUTMaterial(crestType);

            // Normal and Elite use the small level icon; Bonus, Boss, Dungeon and Bounty use the
            // big one. A CrestType outside these cases leaves every crest hidden.
            switch (crestType)
            {
                case CrestType.Normal:
                    normalCrest.gameObject.SetActive(true);
                    smallLevelIcon.gameObject.SetActive(true);
                    break;
                case CrestType.Elite:
                    eliteCrest.gameObject.SetActive(true);
                    smallLevelIcon.gameObject.SetActive(true);
                    break;
                case CrestType.Bonus:
                    bonusCrest.gameObject.SetActive(true);
                    bigLevelIcon.gameObject.SetActive(true);
                    break;
                case CrestType.Boss:
                    bossCrest.gameObject.SetActive(true);
                    bigLevelIcon.gameObject.SetActive(true);
                    break;
                case CrestType.Dungeon:
                    dungeonCrest.gameObject.SetActive(true);
                    bigLevelIcon.gameObject.SetActive(true);
                    break;
                case CrestType.Bounty:
                    bountyCrest.gameObject.SetActive(true);
                    bigLevelIcon.gameObject.SetActive(true);
                    break;
            }

            // When both win icons are assigned, they replace the level icons, and the level icons
            // chosen above are hidden again. Bounty has no case here, so in that setup a bounty
            // shows its crest but neither icon.
            if (bigWinIcon && smallWinIcon)
            {
                bigWinIcon.gameObject.SetActive(false);
                smallWinIcon.gameObject.SetActive(false);

                bigLevelIcon.gameObject.SetActive(false);
                smallLevelIcon.gameObject.SetActive(false);

                switch (crestType)
                {
                    case CrestType.Normal:
                        smallWinIcon.gameObject.SetActive(true);
                        break;
                    case CrestType.Elite:
                        smallWinIcon.gameObject.SetActive(true);
                        break;
                    case CrestType.Bonus:
                        bigWinIcon.gameObject.SetActive(true);
                        break;
                    case CrestType.Boss:
                        bigWinIcon.gameObject.SetActive(true);
                        break;
                    case CrestType.Dungeon:
                        bigWinIcon.gameObject.SetActive(true);
                        break;
                }
            }

            for (int i = 0; i < crestImages.Count; i++)
            {
                crestImages[i].material = crestMaterial;
            }

            // Unlike the crest and LUT images, each background image gets a fresh copy of the
            // material on every call.
            for (int i = 0; i < backgroundImages.Count; i++)
            {
                //On the first few frames when changing the crest on the same object alot it fails and uses a stale material.
                backgroundImages[i].material = Instantiate(backgroundMaterial);
            }

            for (int i = 0; i < lUTImages.Count; i++)
            {
                lUTImages[i].material = lutMaterial;
            }

            // Unity's object truth test treats a missing or destroyed icon as false, which falls
            // back to the defaults captured in Init. Both sprites are set even while their image
            // is hidden.
            smallLevelIcon.sprite = location.GetExperimentLevel().icon ? location.GetExperimentLevel().icon : defaultSmallIcon;
            bigLevelIcon.sprite = location.GetExperimentLevel().icon ? location.GetExperimentLevel().icon : defaultBigIcon;

            // A bounty overrides the big icon with its villain portrait, whatever the crest type.
            if (bounty != null)
            {
                bigLevelIcon.sprite = bounty.villain.portrait;
            }
        }
    }
}
