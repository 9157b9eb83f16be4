/*
 * Drives the floating status badge on a unit: its strength or multiplier number, bonus attack
 * label, invulnerability icon, attack-delay pips, background style and colors, plus an Animator
 * that shows or hides the badge. Awake caches the Animator and switches the backgrounds off; Init
 * then supplies the unit and setup that the update methods read. Each frame, Update decides
 * visibility, and then UpdateStatusText, UpdateView and UpdateColor compare cached values with the
 * unit and only touch renderers when something has changed. Other code can force a display mode or
 * value through SetDisplayMode and SetDisplayValue, and release them with the matching Reset
 * methods.
 */
using UnityEngine;

using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Board;

namespace landetor.Game.Board
{
    public class UnitStatus : MonoBehaviour
    {
        public enum DisplayMode
        {
            Strength,
            Wall,
            SpellPower,
            SpellPowerBig,
            Multiplier
        }

        public TextMesh statusText;
        public TextMesh bonusAttackText;
        public SpriteRenderer delay1;
        public SpriteRenderer delay2;
        public SpriteRenderer delay3;
        public SpriteRenderer attackDelayBackground;

        public SpriteRenderer strengthBackground;
        public SpriteRenderer strengthFrame;

        public SpriteRenderer shieldBackground;
        public SpriteRenderer shieldFrame;

        public SpriteRenderer spellPowerBackground;
        public SpriteRenderer spellPowerFrame;
        public SpriteRenderer spellPowerBig;

        public GameObject backgroundGrower;
        public GameObject invulnerable;
        public Transform locator;
        public Transform delayLocator;
        public GameObject delayCountdownEffectPrefab;

        private Animator animator;
        /// <summary>
        /// Hashed once so that Animator calls avoid string lookups every frame.
        /// </summary>
        static int visibleHash = Animator.StringToHash("Visible");
        static int countHash = Animator.StringToHash("Count");
        private int numTurnsUntilAttack = 0;
        /// <summary>
        /// Cached values start at -1 so the first comparison always differs; Init also forces a
        /// full refresh.
        /// </summary>
        private int bonusAttackValue = -1;
        private int statusValue = -1;
        private bool doesNotTakeDamage = false;
        /// <summary>
        /// Within this class show is only ever set to true, and hide is set back to false only by
        /// Init, so once hidden the badge stays hidden until Init runs again.
        /// </summary>
        private bool show = false;
        private bool hide = false;
        private Color frameColor = Color.white;
        private Color backgroundColor = Color.white;
        private Color textColor = Color.white;
        private DisplayMode displayMode = DisplayMode.Strength;
        private GameViewSetup gameViewSetup;
        private landetor.GameLogic.Board.Unit.Unit unit;
        /// <summary>
        /// While set, UpdateView keeps the forced mode and UpdateStatusText uses the forced value
        /// instead of reading the unit.
        /// </summary>
        private bool statusBackgroundOverridden = false;
        private bool statusValueOverridden = false;
        private bool displayModeChanged = false;
        private bool chargingAttack = false;
        private UnitStatusColorSetup unitStatusColorSetup;


        public void Init(GameViewSetup gameViewSetup, landetor.GameLogic.Board.Unit.Unit unit)
        {
            this.numTurnsUntilAttack = unit.GetAttackDelay();
            this.unit = unit;
            this.gameViewSetup = gameViewSetup;
            this.displayMode = DisplayMode.Strength;
            this.displayModeChanged = true;
            this.hide = false;

            UpdateStatusText(true);
            UpdateView(true);
        }

        public void Hide()
        {
            hide = true;
        }

        public void Show()
        {
            show = true;
        }

        public void SetDisplayMode(DisplayMode displayMode)
        {
            // Marks the badge as shown, though hide still takes precedence in Update.
            Show();
            this.displayMode = displayMode;
            this.statusBackgroundOverridden = true;
            this.displayModeChanged = true;
        }

        public void ResetDisplayMode()
        {
            // Only clears the flag; displayMode keeps the forced value until the next UpdateView
            // chooses Wall or Strength again.
            this.statusBackgroundOverridden = false;
        }

        public void SetDisplayValue(int value)
        {
            Show();
            this.statusValue = value;
            this.statusValueOverridden = true;
        }

        public void ResetDisplayValue()
        {
            this.statusValueOverridden = false;
        }

        private void UpdateStatusText(bool forceUpdate)
        {
            // The bonus is shown separately as "+N" and hidden when it is zero or negative.
            int unitBonusAttackValue = unit.GetAttackStrengthBonus();
            if (bonusAttackValue != unitBonusAttackValue || forceUpdate)
            {
                bonusAttackValue = unitBonusAttackValue;
                bonusAttackText.text = "+" + unitBonusAttackValue;
                bonusAttackText.gameObject.SetActive(unitBonusAttackValue > 0);
            }
            if (doesNotTakeDamage != unit.unitState.doesNotTakeDamage || forceUpdate)
            {
                doesNotTakeDamage = unit.unitState.doesNotTakeDamage;
                invulnerable.SetActive(unit.unitState.doesNotTakeDamage);
                // The number is hidden for units that take no damage, and the invulnerable icon
                // appears instead.
                statusText.gameObject.SetActive(!unit.unitState.doesNotTakeDamage);
            }
            int strength = this.statusValue;
            if (!this.statusValueOverridden)
            {
                // The main number excludes the bonus; for example, attack 7 with bonus 2 shows "5"
                // and "+2".
                strength = unit.GetAttackStrength() - unit.GetAttackStrengthBonus();
            }
            else
            {
                // An overridden value is re-rendered on every call, because it matches the cached
                // statusValue and would otherwise never pass the check below.
                forceUpdate = true;
            }

            if (strength != this.statusValue || forceUpdate)
            {
                this.statusValue = strength;
                // A value of 1 or less is hidden unless the unit is matched, and Multiplier mode
                // prefixes "x", so a forced value of 3 shows "x3".
                bool active = this.statusValue > 1 || unit.IsMatched();
                string mode = this.displayMode == DisplayMode.Multiplier ? "x" : string.Empty;
                string strengthText = active ? this.statusValue.ToString() : string.Empty;

                statusText.gameObject.SetActive(active && !unit.unitState.doesNotTakeDamage);
                if (active)
                {
                    statusText.text = mode + strengthText;
                }
            }
        }

        public void Awake()
        {
            this.animator = gameObject.GetComponent<Animator>();
            this.bonusAttackText.gameObject.SetActive(false);

            ResetView();
        }

        public void Update()
        {
            if(this.unit == null || this.unit.type == null)
            {  // unit just got killed, hide status and do nothing
                this.hide = true;
            }
            else
            {
                int strength = this.statusValue;
                if (!this.statusValueOverridden)
                {
                    // Unlike the displayed number, the visibility check uses total strength with
                    // the bonus included.
                    strength  = this.unit.GetAttackStrength();
                }

                if (!this.hide)
                {
                    // Showing needs either positive strength or a unit that takes no damage, and
                    // then also a match or strength above 1; for example, strength 1 on an
                    // unmatched unit stays hidden.
                    if (strength > 0 || this.unit.type.data.doesNotTakeDamage)
                    {
                        if (unit.IsMatched() || strength > 1)
                        {
                            this.show = true;
                        }
                    }
                }

                UpdateStatusText(false);
                UpdateView(false);
                UpdateColor();
            }

            // Update animation
            animator.SetBool(visibleHash, show && !hide && !unit.IsSelected());
        }

        private void ResetView()
        {
            strengthBackground.gameObject.SetActive(false);
            shieldBackground.gameObject.SetActive(false);
            spellPowerBackground.gameObject.SetActive(false);
            spellPowerBig.gameObject.SetActive(false);
            attackDelayBackground.gameObject.SetActive(false);
        }

        private void UpdateView(bool forceUpdate)
        {
            // Update background
            if (!this.statusBackgroundOverridden)
            {
                // Without an override, wall units use Wall mode and all other units use Strength.
                DisplayMode newDisplayMode = unit.IsWall() ?
                                    DisplayMode.Wall : DisplayMode.Strength;
                if (newDisplayMode != displayMode)
                {
                    displayMode = newDisplayMode;
                    this.displayModeChanged = true;
                }
            }

            if (this.displayModeChanged || forceUpdate)
            {
                this.displayModeChanged = false;
                // Update visible components
                shieldBackground.gameObject.SetActive((displayMode == DisplayMode.Wall));
                spellPowerBackground.gameObject.SetActive((displayMode == DisplayMode.SpellPower));
                spellPowerBig.gameObject.SetActive((displayMode == DisplayMode.SpellPowerBig));
            }
            strengthBackground.gameObject.SetActive(
                    ((displayMode == DisplayMode.Strength || displayMode == DisplayMode.Multiplier) && unit.IsMatched())
            );

            bool charging = unit.IsChargingAttack();
            // Reacts to a change in either the delay count or the charging state.
            if (this.numTurnsUntilAttack != unit.GetAttackDelay() || 
                this.chargingAttack != charging || 
                forceUpdate)
            {
                this.numTurnsUntilAttack = unit.GetAttackDelay();
                this.chargingAttack = charging;

                // A forced refresh from Init sets the pips silently, while a real change plays the
                // Count animation and spawns a countdown effect at the badge's position.
                if (!forceUpdate)
                {
                    this.animator.SetTrigger(countHash);
                    var instance = (GameObject)GameObject.Instantiate(this.delayCountdownEffectPrefab);
                    instance.transform.position = this.gameObject.transform.position;
                }

                // Three pips show the delay, and only while charging: delay 1 lights delay1, 2
                // lights delay2, and 3 or more lights delay3; the frame appears for any delay of
                // at least 1.
                this.attackDelayBackground.gameObject.SetActive(chargingAttack && this.numTurnsUntilAttack >= 1);
                this.delay1.gameObject.SetActive(chargingAttack && this.numTurnsUntilAttack== 1);
                this.delay2.gameObject.SetActive(chargingAttack && this.numTurnsUntilAttack== 2);
                this.delay3.gameObject.SetActive(chargingAttack && this.numTurnsUntilAttack >= 3);
            }
        }

        private void UpdateColor()
        {
            Color frameColor, backgroundColor, textColor;
            // Walls use the dedicated wall palette; all other units use the palette for their
            // type's element.
            var setup = displayMode == DisplayMode.Wall ?
                                gameViewSetup.wallUnitColor :
                                gameViewSetup.GetUnitStatusColorSetup(unit.type.data.element);

            if (displayMode == DisplayMode.Wall)
            {
                backgroundColor = setup.background;
                frameColor = setup.frame;
                textColor = setup.text;
            }
            else if (displayMode == DisplayMode.Multiplier)
            {
                frameColor = gameViewSetup.unitStatusMultiplierFrameColor;
                backgroundColor = gameViewSetup.unitStatusMultiplierBackgroundColor;
                textColor = gameViewSetup.unitStatusMultiplierTextColor;
            }
            else if (this.numTurnsUntilAttack == 0)
            {
                frameColor = setup.frame;
                backgroundColor = setup.background;
                textColor = setup.text;
            }
            else
            {
                frameColor = setup.inactiveFrame;
                backgroundColor = setup.inactiveBackground;
                textColor = setup.inactiveText;
            }
            if (textColor != this.textColor)
            {
                this.textColor = textColor;
                this.statusText.color = textColor;
            }

            // Growing units with a pending delay pulse their text. Brightness is 0.6 + (sin + 1) /
            // 2, which spans 0.6 to 1.6 and is clamped at 1, so it dips to 0.6 at sin = -1 and
            // stays full from sin = -0.2 up. This writes statusText.color directly each frame,
            // outside the textColor cache.
            if (unit.unitState.stats.growth > 0 && unit.unitState.stats.attackDelay> 0)
            {
                float brightness = Mathf.Sin(Time.realtimeSinceStartup * 5.0F);
                brightness = 0.6F + (brightness + 1.0F) / 2.0F;
                brightness = brightness >= 1.0F ? 1.0F : brightness;
                this.statusText.color = new Color(brightness, brightness, brightness) * textColor;
            }

            if (backgroundColor != this.backgroundColor)
            {
                this.backgroundColor = backgroundColor;
                shieldBackground.color = backgroundColor;
                strengthBackground.color = backgroundColor;
                spellPowerBackground.color = backgroundColor;
            }

            if (frameColor != this.frameColor)
            {
                this.frameColor = frameColor;
                shieldFrame.color = frameColor;
                strengthFrame.color = frameColor;
                spellPowerFrame.color = frameColor;
            }

            // The setup is compared as a reference, so delay colors are reapplied only when a
            // different palette object is in use.
            if (this.unitStatusColorSetup != setup)
            {
                this.unitStatusColorSetup = setup;
                this.attackDelayBackground.color = setup.delayFrame;
                this.delay1.color = setup.delayMarker;
                this.delay2.color = setup.delayMarker;
                this.delay3.color = setup.delayMarker;
            }
        }
    }
}
