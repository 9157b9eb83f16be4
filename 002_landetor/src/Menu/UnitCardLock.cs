/*
 * Drives the locked and unlocked look of a unit card in the menu. Init stores the user
 * progression, menu setup and avatar, looks up the unit's summoning stone and turns the crystal
 * foreground. UpdateUnlocked then toggles the text, backgrounds and foreground and, while the card
 * is locked, fills the shard counter and picks an element-specific sprite, tint and material.
 * Unlock moves the card to its unlocked state and clears the avatar tint, and EnableSummon
 * replaces the shard text with a newly spawned effect. Init must run before the other calls, since
 * they read the stored progression, stone and avatar.
 */
using landetor.GameLogic.Board;
using landetor.Content;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;
using landetor.Common;
using landetor.Game;

namespace landetor.Menu
{
    public class UnitCardLock : MonoBehaviour
    {
        public Text shardsText;
        public Image shardsProgress;
        public Transform shardsProgressEffectRoot;

        public GameObject avatar;

        [Header("assets")]
        public UnityEngine.UI.Image lockedBackground;
        public UnityEngine.UI.Image unlockedBackground;
        public GameObject lockedForegroundGO;

        public Color redLockedColor;
        public Color purpleLockedColor;
        public Color greenLockedColor;
        public Color yellowLockedColor;

        public Material redLockedColorMaterial;
        public Material purpleLockedColorMaterial;
        public Material greenLockedColorMaterial;
        public Material yellowLockedColorMaterial;


        public Sprite redLockedBackgroundSprite;
        public Sprite purpleLockedBackgroundSprite;
        public Sprite greenLockedBackgroundSprite;
        public Sprite yellowLockedBackgroundSprite;

        public GameObject canSummonFxPrefab;
        private GameObject canSummonFx;

        private UnitType unitType;
        private bool unlocked;

        private MenuSetup menuSetup;

        private Item summoningStone;

        private UserProgression userProgression;

        /// <summary>
        /// Can be called again on a reused card, and every call reapplies the visuals through
        /// UpdateUnlocked. A true hideGlow hides both background glows whatever the lock state.
        /// </summary>
        public void Init(UserProgression userProgression, ItemDatabase itemDatabase, MenuSetup menuSetup, UnitType unitType, bool unlocked, GameObject avatar, bool hideGlow)
        {
            this.menuSetup = menuSetup;
            this.avatar = avatar;
            this.userProgression = userProgression;

            if (this.unitType != unitType || this.unlocked != unlocked)
            {
                this.unlocked = unlocked;
                this.unitType = unitType;
            }

            this.summoningStone = itemDatabase.GetSummoningStone(unitType);

            // The crystal is turned about Y by the unit type's own angle.
            lockedForegroundGO.transform.localRotation = Quaternion.Euler(0, unitType.summonCrystalRotation, 0);

            UpdateUnlocked(hideGlow);
        }

        public UnitType GetUnitType()
        {
            return unitType;
        }

        /// <summary>
        /// numStones is a float but is shown truncated: 3.7 of 10 reads "3/10" while the bar fills
        /// to 0.37 and the effect root tilts to -66.6 degrees on X. A need of zero or less updates
        /// only the text, which keeps both divisions from dividing by zero.
        /// </summary>
        public void SetNumShards(float numStones, int numStonesNeeded)
        {
            if (shardsText)
            {
                this.shardsText.text = ((int)numStones) + "/" + numStonesNeeded;
            }

            if (this.shardsProgress && numStonesNeeded > 0)
            {
                this.shardsProgress.fillAmount = numStones / (float)numStonesNeeded;
            }

            if (this.shardsProgressEffectRoot && numStonesNeeded > 0)
            {
                this.shardsProgressEffectRoot.rotation = Quaternion.Euler((-numStones / numStonesNeeded) * 180, 90, -90);
            }
        }


        void UpdateUnlocked(bool hideBgGlow)
        {

            if (shardsText)
            {
                this.shardsText.gameObject.SetActive(!this.unlocked);
            }

            if (this.unlockedBackground)
            {
                this.unlockedBackground.gameObject.SetActive(this.unlocked && !hideBgGlow);
            }
            if (this.lockedBackground)
            {
                this.lockedBackground.gameObject.SetActive(!this.unlocked && !hideBgGlow);
            }

            if (this.lockedForegroundGO)
            {
                this.lockedForegroundGO.gameObject.SetActive(!this.unlocked);
            }

            if (!this.unlocked)
            {

                // Without a summoning stone there is nothing to count, so the text reads N/A and
                // the fill bar keeps its previous amount.
                if (this.summoningStone)
                {
                    var amount = userProgression.itemProgression.GetAmountOf(summoningStone.id);
                    SetNumShards(amount, this.summoningStone.GetSummoningStoneData().numNeeded);
                }
                else if (this.shardsText)
                {
                    this.shardsText.text = "N/A";
                }

                // Yellow is the fallback. An element outside the four listed keeps the yellow
                // colour and material but leaves the background sprite unchanged. The colours are
                // read from menuSetup, not from this card's own colour fields.
                if (this.lockedForegroundGO && this.lockedBackground)
                {
                    Color color = menuSetup.yellowLockedColor;
                    Material material = yellowLockedColorMaterial;

                    if (unitType.data.element == GameLogic.Board.Unit.UnitElement.RED)
                    {
                        lockedBackground.sprite = redLockedBackgroundSprite;
                        color = menuSetup.redLockedColor;
                        material = redLockedColorMaterial;
                    }
                    else if (unitType.data.element == GameLogic.Board.Unit.UnitElement.PURPLE)
                    {
                        lockedBackground.sprite = purpleLockedBackgroundSprite;
                        color = menuSetup.purpleLockedColor;
                        material = purpleLockedColorMaterial;
                    }
                    else if (unitType.data.element == GameLogic.Board.Unit.UnitElement.GREEN)
                    {
                        lockedBackground.sprite = greenLockedBackgroundSprite;
                        color = menuSetup.greenLockedColor;
                        material = greenLockedColorMaterial;
                    }
                    else if (unitType.data.element == GameLogic.Board.Unit.UnitElement.YELLOW)
                    {
                        lockedBackground.sprite = yellowLockedBackgroundSprite;
                        color = menuSetup.yellowLockedColor;
                        material = yellowLockedColorMaterial;
                    }

                    ColorAvatar(color);

                    RenderUtil.SetRendererMaterial(lockedForegroundGO, material);
                }
            }
        }

        /// <summary>
        /// Sets the shader colour on every material of every skinned mesh under the avatar,
        /// inactive ones included. Reading renderer.materials gives per-renderer material
        /// instances, so other objects sharing the source material are not tinted.
        /// </summary>
        private void ColorAvatar(Color color)
        {
            var renderers = this.avatar.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var renderer in renderers)
            {
                foreach (var material in renderer.materials)
                {
                    material.SetColor("_GlobalTintColor", color);
                }
            }
        }

        /// <summary>
        /// The white tint undoes the element colour applied while locked, and passing false lets
        /// the unlocked glow show.
        /// </summary>
        public void Unlock()
        {
            this.unlocked = true;
            ColorAvatar(Color.white);
            UpdateUnlocked(false);
        }

        public void EnableSummon()
        {
            if (this.shardsText)
            {
                this.shardsText.gameObject.SetActive(false);
            }

            // Any earlier effect is destroyed first, so repeated calls leave only one instance.
            Destroy(this.canSummonFx);
            this.canSummonFx = Instantiate(this.canSummonFxPrefab);
            // Passing false keeps the prefab's local position, rotation and scale under the card.
            this.canSummonFx.transform.SetParent(this.transform, false);
        }
    }
}
