/*
 * Renders one unit card in the menus: the unit's 3D model, name and power labels, a rank plate
 * with rune gems, a shard progress bar, rarity ornaments, a base plate glow, stamina and a pulsing
 * summon button. Init must run before anything else; it rebuilds the model only when the unit type
 * or unlock state changes, takes rank from a supplied UnitConfig or from user progression, then
 * draws the plate and rarity visuals. Update calls UpdateLiveVisuals every frame for stamina, the
 * summon pulse and model scale, while Refresh re-reads rank after progression changes. The summon
 * flow runs EnableSummon, then OnSummonButton, whose coroutine hands the unit to the unit profile
 * menu and disables the card. UnitCardBg draws the card background so it joins up with whichever
 * of its eight neighbouring cards are unlocked.
 */
using System;

using TeltaRex.Core.Logging;

using System.Collections;
using System.Collections.Generic;
using landetor.Common;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using Math = System.Math;

namespace landetor.Menu
{
    public class UnitCard : MonoBehaviour
    {
        public UnitCardLock unitCardLock;                             // UnitCardLock instance
        public UnitCardBg unitCardBg;
        public GameObject unitModelRoot;
        public GameObject unitGroup;
        public GameObject canSwitch;                                  // UnitCanSwitch instance

        public UnityEngine.UI.Text nameText;                    // Instance of 'name' label
        public UnityEngine.UI.Text powerText;                   // Instance of 'power' label
        public UnityEngine.UI.Text staminaText;                   // Instance of 'stamina' label
        public UnityEngine.UI.Button button;                    

        public GameObject avatar;                               // The avatar unit model
        /// <summary>
        /// Component on the instantiated model; replaced together with avatar whenever Init
        /// rebuilds the model.
        /// </summary>
        public Scripts.UnitViewDefinition unitView;  

        public UnityEngine.UI.Image plateFrame;
        public UnityEngine.UI.Image plate;
        public UnityEngine.UI.Image basePlate;
        /// <summary>
        /// One image per rune slot; slot i is shown only if the current rank has more than i runes
        /// and the unit is unlocked.
        /// </summary>
        public List<UnityEngine.UI.Image> gems;
        public Sprite redGemSprite;
        public Sprite purpleGemSprite;
        public Sprite greenGemSprite;
        public Sprite yellowGemSprite;
        public Sprite blackGemSprite;
        public Material redLut;
        public Material purpleLut;
        public Material greenLut;
        public Material yellowLut;
        /// <summary>
        /// One plate object per rank, indexed by the rank used in UpdatePlate; the last one also
        /// stands in for any higher rank.
        /// </summary>
        public List<GameObject> basePlates;

        public RedDot redDot;

        public UnityEngine.UI.Button summonButton;
        public UnityEngine.UI.Image summonButtonImage;

        public GameObject progressBar;
        public UnitProgressBar miniProgressBar;

        public ParticleSystem progressBarEffect;

        /// <summary>
        /// Indexed by the unit's rarity cast to int, as is rarityGlowOpacity.
        /// </summary>
        public List<UnityEngine.UI.Image> ornaments;
        public List<float> rarityGlowOpacity;

        public GameObject redBasePlateGlow;
        public GameObject purpleBasePlateGlow;
        public GameObject greenBasePlateGlow;
        public GameObject yellowBasePlateGlow;

        [NonSerialized]
        public landetor.Game.UnitType unitType;                           // UnitType associated with instance, set with Init()

        private int numUnitsOfElement;
        /// <summary>
        /// Rank used for plate materials, base plate choice and rune count; comes from unitConfig
        /// when one is given, else from progression with 0 for a missing record.
        /// </summary>
        private int rank;
        private bool showStamina;
        private bool unlocked;
        private Color initialSummonButtonColor;

        private landetor.Content.Item summoningStone;
        private landetor.UserProgress.UserProgression userProgression;
        private MenuSystems menuSystems;
        private MenuSetup menuSetup;
        private bool inChestOpeningSequence;
        private bool selectMode;
        /// <summary>
        /// When non-null, rank, filled rune slots and stats are taken from this config rather than
        /// from the player's progression.
        /// </summary>
        private UnitConfig unitConfig;
        private bool showShardProgress;
        private bool showHeader;
        /// <summary>
        /// Last scale written to the model root; starts at 0, so the first UpdateLiveVisuals
        /// applies any non-zero menu scale.
        /// </summary>
        private float unitModelScale;

        // delegates
        public delegate void OnUnitClicked(UnitCard unitCard);
        /// <summary>
        /// Initialised with an empty delegate so OnClicked can invoke it with no subscribers.
        /// </summary>
        public event OnUnitClicked onUnitClicked = delegate { };

        public void Init(
                landetor.UserProgress.UserProgression userProgression,
                landetor.Content.ItemDatabase itemDatabase,
                MenuSetup menuSetup,
                MenuSystems menuSystems,
                landetor.Game.UnitType unitType,
                int numUnitsOfElement,
                bool showStamina,
                bool unlocked,
                bool hideRedDot,
                bool inChestOpeningSequence = false,
                UnitCardBg.NeighborsUnlocked neighborsUnlocked = null,
                bool selectMode = false,
                UnitConfig unitConfig = null,
                bool showShardProgress = true,
                bool showHeader = true,
                bool showGlow = true
                )
        {
            this.menuSetup = menuSetup;
            this.menuSystems = menuSystems;
            this.userProgression = userProgression;
            this.showStamina = showStamina;
            this.numUnitsOfElement = numUnitsOfElement;
            this.inChestOpeningSequence = inChestOpeningSequence;
            this.selectMode = selectMode;
            this.unitConfig = unitConfig;
            this.showShardProgress = showShardProgress;
            this.showHeader = showHeader;

            // Optional references are tested with Unity's object truth check, so cards built
            // without a red dot, background or name label still work.
            if (redDot)
            {
                redDot.InitUnit(unitType.data.id);
                redDot.gameObject.SetActive(!hideRedDot);
                redDot.UpdateAmount();
            }

            if (unitCardBg)
            {
                unitCardBg.Init(neighborsUnlocked);
            }

            // Re-initialising with the same type and unlock state keeps the existing model;
            // otherwise the old avatar is destroyed and the first prefab of the unit type is
            // instantiated under unitModelRoot.
            if (this.unitType != unitType || this.unlocked != unlocked)
            {
                this.unlocked = unlocked;
                this.unitType = unitType;
                GameObject.Destroy(avatar);
                unitView = RenderUtil.InstantiatePrefab<Scripts.UnitViewDefinition>(unitType.unitPrefabs[0], unitModelRoot.transform);
                avatar = unitView.gameObject;
                // Unlocked units are turned 10 degrees around Y; locked ones face straight ahead.
                unitModelRoot.transform.localRotation = Quaternion.Euler(0, unlocked ? -10 : 0, 0);
            }

            // Runs on every Init, even when the model was kept, so the animation always matches
            // the current unlock state.
            unitView.SetMenu(unlocked);

            unitCardLock.Init(userProgression, itemDatabase, menuSetup, unitType, unlocked, avatar, 
                selectMode || !showGlow);

            // name
            if (nameText)
            {
                nameText.gameObject.SetActive(showHeader);
                nameText.text = unitType.GetDisplayNameUpper();

                // Header text and outline colours come from the unit's element; the outline is
                // changed only if the label has an Outline component.
                nameText.color = menuSetup.GetUnitHeaderTextColor(unitType.data.element);
                var outline = nameText.gameObject.GetComponent<UnityEngine.UI.Outline>();
                if (outline)
                {
                    outline.effectColor = menuSetup.GetUnitHeaderOutlineTextColor(unitType.data.element);
                }
                
            }

            if (unitConfig == null)
            {
                // get unit and rank
                UserProgressionData.UnitProgress progress = userProgression.unitProgression.GetUnitProgress(this.unitType.data.id);
                this.rank = 0;
                if (progress != null)
                {
                    this.rank = progress.rank;
                }
            }
            else
            {
                // Use the provided config
                this.rank = unitConfig.rank;
            }

            // Shard item for this unit, read by UpdatePlate to size the mini progress bar; without
            // one the bar stays hidden.
            this.summoningStone = itemDatabase.GetSummoningStone(unitType);

            // Update visible plate based on rank and element
            UpdatePlate();

            // power level text
            powerText.gameObject.SetActive(unlocked && showHeader);

            // Power uses the column form in both cases; the config-based overload is used only
            // when a unitConfig was passed.
            UnitStats stats = unitConfig != null ?
                    UnitCalculator.GetSpawnStats(unitType, GameLogic.Board.Unit.UnitForm.Column, unitConfig) :
                    UnitCalculator.GetSpawnStats(unitType, GameLogic.Board.Unit.UnitForm.Column);

            powerText.text = string.Empty + stats.GetPower();

            // can switch
            if (canSwitch)
            {
                // The switch marker appears only when more than one unit of this element exists.
                canSwitch.SetActive(numUnitsOfElement > 1);
            }
            
            // summon button rendering
            if (summonButton)
            {
                // Saved as one end of the summon button's pulsing colour in UpdateLiveVisuals.
                initialSummonButtonColor = summonButton.colors.normalColor;
            }

            // Chest opening sequence
            if (inChestOpeningSequence && progressBar)
            {
                // During the chest sequence the bar's Progress child gets the element LUT from
                // GetLUT before the bar is shown.
                var progressBarTransform = progressBar.transform.Find("Progress");
                progressBarTransform.GetComponent<UnityEngine.UI.Image>().material = GetLUT();
                progressBar.SetActive(true);
            }

            // Runs one UpdateLiveVisuals pass immediately, so stamina, pulse and model scale are correct
            // before the first frame.
            UpdateLiveVisuals();
            // Runs last because it uses showHeader and unitType set above.
            UpdateRarity();
        }

        /// <summary>
        /// Applies element and rank materials, picks the base plate, colours the rune gems and
        /// sizes the mini progress bar; it reads the rank field, so rank must be set before calling
        /// it.
        /// </summary>
        private void UpdatePlate()
        {
            UserProgressionData.UnitProgress progress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);

            // Update Plate
            if (plate)
            {
                plate.material = menuSetup.GetUnitColorMaterial(unitType.data.element);
            }

            // Update Border
            if (plateFrame)
            {
                plateFrame.material = menuSetup.GetUnitRankMaterial(rank);
            }

            // Update base plate
            if (basePlate)
            {
                basePlate.material = menuSetup.GetUnitRankMaterial(rank);
            }

            // Update which base plate spot based on rank
            int plateRank = Math.Max(rank, unitType.startRank);
            for (int i = 0; i < basePlates.Count; i++)
            {
                basePlates[i].SetActive(i == plateRank);

                // So that more 'rarity' stars will show if the unit shouldn't be on the last underneath plate
                if (i == basePlates.Count - 1 && plateRank > i)
                {
                    basePlates[i].SetActive(true);
                }
            }

            // Black is the default sprite, used both for empty slots and for elements outside the
            // four listed.
            Sprite gemSprite = blackGemSprite;

            if (unitType.data.element == GameLogic.Board.Unit.UnitElement.RED)
            {
                gemSprite = redGemSprite;
            }
            else if (unitType.data.element == GameLogic.Board.Unit.UnitElement.PURPLE)
            {
                gemSprite = purpleGemSprite;
            }
            else if (unitType.data.element == GameLogic.Board.Unit.UnitElement.GREEN)
            {
                gemSprite = greenGemSprite;
            }
            else if (unitType.data.element == GameLogic.Board.Unit.UnitElement.YELLOW)
            {
                gemSprite = yellowGemSprite;
            }

            // Number of runes in the current rank; with 3 runes and 5 gem images, slots 0 to 2 are
            // shown and 3 to 4 hidden.
            List<Content.Item> itemsInRank = unitType.gemTable.GetRunesInCurrentRank(rank);
            int count = itemsInRank.Count;

            for (int i = 0; i < gems.Count; i++)
            {

                // A config decides filled slots by its index list; without a config, the player's
                // progress record decides, and with neither every slot counts as empty.
                bool filled = unitConfig != null && unitConfig.filledRuneSlots.Contains(i);
                
                // i is an index into gems array
                if (unitConfig == null && progress != null)
                {
                    filled = progress.IsRuneSlotFilled(i);
                }

                // if there is no gem for this slot since this rank doesn't have one
                gems[i].gameObject.SetActive(i < count && unlocked);
                    
                if (filled)
                {
                    gems[i].sprite = gemSprite;
                }
                else
                {
                    gems[i].sprite = blackGemSprite;
                }
            }

            // Update mini progress bar
            if (miniProgressBar)
            {

                // The bar needs a summoning stone; it is then shown only if the player owns shards
                // or has the unit, more shards are still needed, and the card is not in chest or
                // select mode.
                if (showShardProgress && summoningStone)
                {
                    int needForNext = userProgression.unitProgression.GetShardsNeededForUpgrade(unitType, summoningStone);
                    int amountOwned = userProgression.itemProgression.GetAmountOf(summoningStone.id);
                    bool hasUnlockedOrHasSomeShards = (amountOwned > 0 || this.unlocked);
                    bool showProgressBar = hasUnlockedOrHasSomeShards && 
                            needForNext > 0 &&
                            !inChestOpeningSequence && 
                            !selectMode;

                    miniProgressBar.gameObject.SetActive(showProgressBar);
                    if (showProgressBar)
                    {
                        miniProgressBar.Init(menuSetup, unitType.data.element, string.Empty);
                        miniProgressBar.SetProgress(amountOwned, needForNext);
                    }
                }
                else
                {
                    miniProgressBar.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns the glow object for the four coloured elements and null for any other, which
        /// makes UpdateRarity skip the glow.
        /// </summary>
        private GameObject GetBasePlateGlow(GameLogic.Board.Unit.UnitElement element)
        {
            if (element == GameLogic.Board.Unit.UnitElement.RED)
            {
                return redBasePlateGlow;
            }
            else if (element == GameLogic.Board.Unit.UnitElement.PURPLE)
            {
                return purpleBasePlateGlow;
            }
            else if (element == GameLogic.Board.Unit.UnitElement.GREEN)
            {
                return greenBasePlateGlow;
            }
            else if (element == GameLogic.Board.Unit.UnitElement.YELLOW)
            {
                return yellowBasePlateGlow;
            }
            return null;
           
        }

        /// <summary>
        /// Shows only the ornament matching the unit's rarity, tinted with the element LUT, and the
        /// element's base plate glow.
        /// </summary>
        private void UpdateRarity()
        {
            if (ornaments != null)
            {
                for (int i = 0; i < ornaments.Count; i++)
                {
                    ornaments[i].gameObject.SetActive(false);
                }

                // Index guard: a rarity value at or beyond the ornament count leaves all ornaments
                // hidden.
                if (showHeader && ornaments.Count > (int)unitType.data.rarity)
                {
                    ornaments[(int)unitType.data.rarity].gameObject.SetActive(true);
                    ornaments[(int)unitType.data.rarity].material = GetLUT();
                }
            }
            GameObject basePlateGlow = GetBasePlateGlow(unitType.data.element);
            if (basePlateGlow)
            {
                // Every glow is cleared before the element's one is considered, so no glow from an
                // earlier unit stays on.
                redBasePlateGlow.SetActive(false);
                purpleBasePlateGlow.SetActive(false);
                greenBasePlateGlow.SetActive(false);
                yellowBasePlateGlow.SetActive(false);
                UserProgressionData.UnitProgress progress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);
                // The glow appears only when the player has a progress record for this unit; its
                // first effect's alpha is set from the rarity's opacity entry.
                if (progress != null)
                {
                    basePlateGlow.GetComponent<Scripts.Effects>().effects[0].components[0].color.a = rarityGlowOpacity[(int)unitType.data.rarity];
                    basePlateGlow.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Green, purple and red map to their own LUTs; any other element falls through to
        /// yellowLut.
        /// </summary>
        private Material GetLUT()
        {
            return unitType.data.element == GameLogic.Board.Unit.UnitElement.GREEN ? 
                greenLut : 
                unitType.data.element == GameLogic.Board.Unit.UnitElement.PURPLE ? 
                purpleLut :
                unitType.data.element == GameLogic.Board.Unit.UnitElement.RED ? 
                redLut : 
                yellowLut;
        }

        /***********************
         * External functions
         ***********************/

        public void Refresh()
        {
            // Re-reads rank from the player's progression; when a record exists the lock overlay
            // is also unlocked, then the plate is redrawn.
            UserProgressionData.UnitProgress progress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);
            this.rank = 0;
            if (progress != null)
            {
                this.rank = progress.rank;
                unitCardLock.Unlock();
            }
            UpdatePlate();
        }

        public void UpdateAnimationState()
        {
            // Animationn state should match the unlocked state
            unitView.SetMenu(unlocked);
        }

        /***********************
         * UI
         ***********************/

        public void OnClicked()
        {
            onUnitClicked(this);
        }

        // On-going updates
        public void Update()
        {
            // Runs every frame so stamina and scale follow progression changes without a Refresh
            // call.
            UpdateLiveVisuals();
        }

        /***********************
        * Logic
        ***********************/

        private void UpdateLiveVisuals()
        {
            if (staminaText)
            {
                // Stamina defaults to 0 when there is no unit type or no progress record for it.
                if (showStamina)
                {
                    int stamina = 0;
                    if (unitType)
                    {
                        UserProgressionData.UnitProgress unitProgress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);
                        if (unitProgress != null)
                        {
                            stamina = unitProgress.crusadeStamina;
                        }
                    }

                    staminaText.text = stamina.ToString();
                }

                // Toggling only on change avoids calling SetActive every frame.
                if (staminaText.gameObject.activeSelf != showStamina)
                {
                    staminaText.gameObject.SetActive(showStamina);
                }
            }

            if (summonButtonImage && summonButtonImage.gameObject.activeSelf && summonButton)
            {
                Color pressedColor = summonButton.colors.pressedColor;

                // p oscillates between 0 and 1 about every 1.26 s; at p = 1 the image has the
                // saved normal colour, at p = 0 the pressed colour.
                float p = Mathf.Sin(Time.time * 5) * 0.5f + 0.5f;
                Color newColor = initialSummonButtonColor * p + pressedColor * (1 - p);
                summonButtonImage.color = newColor;
            }

            // Locked units use the separate in-crystal scale; the transform is written only when
            // the chosen scale changes.
            float unitScale = unlocked ? unitType.menuScale : unitType.menuInCrystalScale;
            if (unitModelScale != unitScale)
            {
                unitModelScale = unitScale;
                unitModelRoot.transform.localScale = new Vector3(unitModelScale, unitModelScale, unitModelScale);
            }
        }

        public void SetProgressBarEffectEnabled(bool enabled)
        {
            if (progressBarEffect)
            {
                if (enabled)
                {
                    progressBarEffect.Play();
                }
                else
                {
                    progressBarEffect.Stop();
                }
            }
        }

        /// <summary>
        /// Puts the card in the waiting-to-summon state that IsWaitingToSummon reports, hiding the
        /// red dot and showing the summon button.
        /// </summary>
        public void EnableSummon()
        {
            unitCardLock.EnableSummon();

            redDot.gameObject.SetActive(false);
            summonButton.gameObject.SetActive(true);
        }

        public bool IsWaitingToSummon()
        {
            return summonButton.gameObject.activeSelf;
        }

        public void OnSummonButton()
        {
            // The coroutine runs up to its first yield before this call returns, so the summon
            // button is already hidden and the profile menu opened when the progress bar is hidden
            // and the plate redrawn.
            StartCoroutine(SummonSequence());

            progressBar.gameObject.SetActive(false);

            UpdatePlate();
        }

        private IEnumerator SummonSequence()
        {
            summonButton.gameObject.SetActive(false);
            nameText.gameObject.SetActive(false);

            if (plate)
            {
                plate.gameObject.SetActive(false);
            }

            // The profile menu opens first with a 1.5 s value; the target transform is read one
            // frame later, then the unit group moves and scales to it over 1 s.
            var summonMenu = menuSystems.UnitProfileMenu;
            summonMenu.ShowIntoSummon(unitType, 1.5f);
            yield return null;
            var unitTransform = summonMenu.GetUnitGroupTransform();
            iTween.MoveTo(unitGroup, unitTransform.position, 1);
            iTween.ScaleTo(unitGroup, unitTransform.localScale, 1);
            // The wait matches the 1.5 s given to ShowIntoSummon; the card is deactivated only
            // after that.
            yield return new WaitForSeconds(1.5f);

            gameObject.SetActive(false);
        }
    }

    public class UnitCardBg: MonoBehaviour
    {
        public GameObject filled;
        public GameObject fill;

        public GameObject leftFilled;
        public GameObject leftBorder;
        public GameObject rightFilled;
        public GameObject rightBorder;

        public GameObject bottomFilled;
        public GameObject bottomBorder;

        public GameObject bottomLeftBorder;
        public GameObject bottomLeftBorderBottom;
        public GameObject bottomLeftCorner;
        public GameObject bottomLeftFilled;

        public GameObject bottomRightBorder;
        public GameObject bottomRightBorderBottom;
        public GameObject bottomRightCorner;
        public GameObject bottomRightFilled;

        public GameObject topLeftBorder;
        public GameObject topLeftCorner;
        public GameObject topLeftFilled;

        public GameObject topRightBorder;
        public GameObject topRightCorner;
        public GameObject topRightFilled;

        /// <summary>
        /// Starts from a blank background; nothing is drawn when no neighbour data is given or this
        /// card's own unit is locked.
        /// </summary>
        public void Init(NeighborsUnlocked u)
        {
            HideAll();

            if (u != null && u.self)
            {
                // When all seven surrounding neighbours are unlocked, the single solid piece
                // replaces every edge and corner piece.
                bool toPassFilled = (u.tl && u.tr && u.l && u.r && u.bl && u.b && u.br);

                filled.SetActive(toPassFilled);

                if (!toPassFilled)
                {
                    fill.SetActive(true);
                    // Each side shows a filled piece toward an unlocked neighbour and a border
                    // toward a locked one.
                    leftFilled.SetActive(u.l);
                    leftBorder.SetActive(!u.l);
                    rightFilled.SetActive(u.r);
                    rightBorder.SetActive(!u.r);
                    bottomFilled.SetActive(u.b);
                    bottomBorder.SetActive(!u.b);

                    // Bottom-left: l, b and bl unlocked give the filled piece, neither l nor b
                    // gives the corner, b alone gives the side border, l alone the bottom border;
                    // l and b unlocked with bl locked shows none of the four.
                    bottomLeftBorder.SetActive(u.b && !u.bl && !u.l);
                    bottomLeftBorderBottom.SetActive(u.l && !u.b && !u.bl);
                    bottomLeftCorner.SetActive(!u.l && !u.b);
                    bottomLeftFilled.SetActive(u.l && u.b && u.bl);

                    bottomRightBorder.SetActive(u.b && !u.br && !u.r);
                    bottomRightBorderBottom.SetActive(u.r && !u.b && !u.br);
                    bottomRightCorner.SetActive(!u.r && !u.b);
                    bottomRightFilled.SetActive(u.r && u.b && u.br);

                    // The top corners depend only on the side and diagonal flags, since there is
                    // no flag for the card directly above.
                    topLeftBorder.SetActive(!u.l && !u.tl);
                    topLeftCorner.SetActive(!u.l && u.tl);
                    topLeftFilled.SetActive(u.l && u.tl);

                    topRightBorder.SetActive(!u.r && !u.tr);
                    topRightCorner.SetActive(!u.r && u.tr);
                    topRightFilled.SetActive(u.r && u.tr);
                }
            }
        }

        /// <summary>
        /// Unlock flags for this card and its eight surrounding positions, filled by Make from
        /// HasUnlockedUnit of the unit in each matching position.
        /// </summary>
        public class NeighborsUnlocked
        {
            public bool tl;
            public bool tr;
            public bool l;
            public bool self;
            public bool r;
            public bool bl;
            public bool b;
            public bool br;

            public static NeighborsUnlocked Make(UnitProgression unitProgression, 
                landetor.Game.UnitType topLeftUnit, 
                landetor.Game.UnitType topRightUnit, 
                landetor.Game.UnitType leftUnit,
                landetor.Game.UnitType selfUnit,
                landetor.Game.UnitType rightUnit,
                landetor.Game.UnitType bottomLeftUnit,
                landetor.Game.UnitType bottomUnit,
                landetor.Game.UnitType bottomRightUnit)
            {
                NeighborsUnlocked res = new NeighborsUnlocked();
                res.tl = unitProgression.HasUnlockedUnit(topLeftUnit);
                res.tr = unitProgression.HasUnlockedUnit(topRightUnit);
                res.l = unitProgression.HasUnlockedUnit(leftUnit);
                res.self = unitProgression.HasUnlockedUnit(selfUnit);
                res.r = unitProgression.HasUnlockedUnit(rightUnit);
                res.bl = unitProgression.HasUnlockedUnit(bottomLeftUnit);
                res.b = unitProgression.HasUnlockedUnit(bottomUnit);
                res.br = unitProgression.HasUnlockedUnit(bottomRightUnit);
                return res;
            }
        }


        /// <summary>
        /// Resets every background piece, so parts from an earlier Init never remain visible.
        /// </summary>
        private void HideAll()
        {
            fill.SetActive(false);

            filled.SetActive(false);
            leftFilled.SetActive(false);
            leftBorder.SetActive(false);
            rightFilled.SetActive(false);
            rightBorder.SetActive(false);
            bottomFilled.SetActive(false);
            bottomBorder.SetActive(false);
            bottomLeftBorder.SetActive(false);
            bottomLeftBorderBottom.SetActive(false);
            bottomLeftCorner.SetActive(false);
            bottomLeftFilled.SetActive(false);
            bottomRightBorder.SetActive(false);
            bottomRightBorderBottom.SetActive(false);
            bottomRightCorner.SetActive(false);
            bottomRightFilled.SetActive(false);
            topLeftBorder.SetActive(false);
            topLeftCorner.SetActive(false);
            topLeftFilled.SetActive(false);
            topRightBorder.SetActive(false);
            topRightCorner.SetActive(false);
            topRightFilled.SetActive(false);
        }
    }
}
