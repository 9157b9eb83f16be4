/*
 * Hero profile modal that shows the hero's level, XP, stats, power, equipment and
 * equipment-granted spells. UpdatePlayer rebuilds all of this from user progression: it computes
 * stats with equipment applied, compares them with base stats to colour changed values, and
 * refills the equipment view and spell grid. Equipment choices flow from EquipmentView callbacks
 * into the child item card and selection view, and every successful change calls UpdatePlayer
 * again. Update runs each frame to toggle swipe-to-close, handle Escape, and open or close the
 * hero-spell tutorial popup.
 */
using System.Linq;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class HeroProfileMenu : IModal
	{
		/// <summary>
		/// Takes the unit being replaced and the unit replacing it.
		/// </summary>
		public delegate void OnUnitSwap(UnitType oldUnit, UnitType newUnit);
		/// <summary>
		/// Starts with an empty handler so OnBackButton can raise it without a null check.
		/// </summary>
		public event VoidFunction onBack = () => { };

		public SwipeToClose swipeToClose;
		public Text headerText;

		public Text powerText;
		public Text ratingText;
		public GameObject ratingGroup;

		public HeroXpCircle xpCircle;
		public GameObject heroSpellHighlight;

		[Header("Level")]
		public Button levelUpButton;
		public Button levelDownButton;

		[Header("Grids")]
		public GameObject spellGrid;

		[Header("Stats")]
		public GameObject healthStat;
		public GameObject spellPowerStat;
		public GameObject manaStat;
		public GameObject wallPowerStat;
		public GameObject fairyPowerStat;
		public GameObject maxEnergyStat;

		public EquipmentView equipmentView;

		public GameObject statsTooltipRoot;

		private UserProgression userProgression;
		private Universe universe;
		private Settings settings;
		private ItemDatabase itemDatabase;
		private HeroStats heroStats;
		private MenuSetup menuSetup;
		private MenuSystems menuSystems;
		private SoundManager soundManager;
		private SoundSetup soundSetup;

		private Assets.Source.Menu.BasicPopupContainer tutorialPopup;
		
		private ItemCard itemCard;
		private SelectItemView selectEquipmentView;
		private AbilityCard abilityCard;

		public void Init(MenuSystems menuSystems, UserProgression userProgression, Universe universe, Settings settings, ItemDatabase itemDatabase, MenuSetup menuSetup, SoundManager soundManager, SoundSetup soundSetup)
		{
			this.menuSystems = menuSystems;
			this.userProgression = userProgression;
			this.universe = universe;
			this.settings = settings;
			this.itemDatabase = itemDatabase;
			this.menuSetup = menuSetup;
			this.soundManager = soundManager;
			this.soundSetup = soundSetup;
			// Equipment view callbacks: an empty slot opens the selection list, while a filled
			// slot opens the item card.
			equipmentView.Init(userProgression, itemDatabase, settings, menuSetup, OnSelectEquipment, OnSelectEquippedItem);
			gameObject.SetActive(false);

			// The selection view and the item card and ability card are created as children of
			// this menu, so Hide can close them together with the profile.
			selectEquipmentView = RenderUtil.InstantiatePrefab(menuSetup.selectItemView, transform);
			selectEquipmentView.Init(itemDatabase, menuSetup, userProgression, universe);
			itemCard = RenderUtil.InstantiatePrefab(menuSetup.itemCard, transform);
			itemCard.Init(menuSetup, userProgression, true, true, false);
			abilityCard = RenderUtil.InstantiatePrefab(menuSetup.abilityCard, transform);
			abilityCard.Init(menuSystems, menuSetup);
		}

		private static VoidFunction pc;
		public void Show()
		{
			// Show acts as a toggle: calling it while the profile is open closes it instead.
			if (gameObject.activeSelf) {
				Hide();
			} else {
				swipeToClose.Open(true, false);
				// UpdatePlayer runs after the modal is shown so the displayed values are fresh
				// each time it opens.
				menuSystems.modalManager.Show(this, 400, true, false, true, false);
				soundManager.SetMixerSnapshot(soundSetup.pregameMenuAudioMixerSnapshot);
				UpdatePlayer();
			}
		}

		public void Hide()
		{
			// The guard keeps a repeated Hide from restoring the map mixer snapshot twice.
			if (gameObject.activeSelf) {
				swipeToClose.Hide();
				selectEquipmentView.Hide();
				itemCard.Hide();
				abilityCard.Hide();
				UIUtils.Hide(this, false, false, true);
				soundManager.SetMixerSnapshot(soundSetup.mapAudioMixerSnapshot);
			}
		}

		private bool CanSwipe()
		{
			// Swiping to close is blocked while any card, the selection list, an open tutorial
			// popup or the stats tooltip is on screen, so a swipe over an overlay does not close
			// the whole profile.
			return
				!abilityCard.gameObject.activeSelf &&
				!selectEquipmentView.gameObject.activeSelf &&
				!itemCard.gameObject.activeSelf &&
				(tutorialPopup == null || !tutorialPopup.IsOpen()) &&
				!statsTooltipRoot.activeSelf;
		}

		public void OnBackButton()
		{
			onBack();
			Hide();
		}

		public void Update()
		{
			swipeToClose.SetEnabled(CanSwipe());

			if (Input.GetKeyDown(KeyCode.Escape)) {
				OnBackButton();
			}

			bool showHeroSpellHighlight = userProgression.ftueProgression.HeroSpellEquipTutorial();
			heroSpellHighlight.SetActive(showHeroSpellHighlight);

			// The popup is created once when the tutorial condition first holds and closed once it
			// stops holding; the shown flag is only set on that close.
			if (tutorialPopup == null && showHeroSpellHighlight) {
				// show FTUE
				tutorialPopup = new Assets.Source.Menu.BasicPopupContainer(menuSetup.heroSpellEquipAddTutorial, menuSystems, "hero_profile_spell_equip");
				tutorialPopup.Show();
			}
			else if (tutorialPopup != null && !showHeroSpellHighlight) {
				// close FTUE
				tutorialPopup.CloseAndTrack();
				tutorialPopup = null;
				userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.HeroSpellEquipTutorialShown);
			}

			// Level up and level down buttons exist only for cheat mode.
			levelUpButton.gameObject.SetActive(settings.IsCheatMode());
			levelDownButton.gameObject.SetActive(settings.IsCheatMode());
		}

		public void OnLevelUpButton()
		{
			userProgression.heroProgression.Cheat_LevelUp();
			UpdatePlayer();
		}

		public void OnLevelDownButton()
		{
			userProgression.heroProgression.Cheat_LevelDown();
			UpdatePlayer();
		}

		/// <summary>
		/// Colours every Text and Image under the stat, then treats the second Text as the value
		/// field; the stat object therefore needs at least two Text children, counting inactive
		/// ones.
		/// </summary>
		void SetStat(GameObject stat, string value, bool updated)
		{
			Text[] text = stat.GetComponentsInChildren<Text>(true);
			foreach (var displayText in text) {
				displayText.color = updated ? menuSetup.statChangedColor : menuSetup.statNormalColor;
			}

			// The value text gets its own normal colour, overriding the one set in the loop above.
			text[1].color = updated ? menuSetup.statChangedColor : menuSetup.statNumberNormalColor;

			Image[] icon = stat.GetComponentsInChildren<Image>(true);
			foreach (var displayIcon in icon) {
				displayIcon.color = updated ? menuSetup.statIconChangedColor : menuSetup.statIconNormalColor;
			}

			text[1].text = value;
		}

		private void UpdatePlayer()
		{
			// Two separate stat objects are fetched: one receives equipment bonuses and the other
			// stays at base values for comparison.
			heroStats = userProgression.heroProgression.GetHeroStats();
			heroStats.AddAllEquipment(userProgression, itemDatabase);

			HeroStats baseStats = userProgression.heroProgression.GetHeroStats();

			// XP is shown relative to the current level: with 1000 XP needed for this level, 1250
			// current XP and 1500 for the next, the circle shows 250/500.
			int levelXp = universe.playerLevelXpTable.data.GetXp(heroStats.level);
			int newXp = (userProgression.heroProgression.GetPlayerXp() - levelXp);
			int maxXp = (userProgression.heroProgression.GetPlayerMaxXp() - levelXp);

			// Old and new XP are set to the same value, so both circles show the same fill.
			xpCircle.SetOldXp(newXp, maxXp);
			xpCircle.SetXp(newXp, maxXp);
			xpCircle.SetLevel(heroStats.level);
			ratingText.text = heroStats.level.ToString();

			// A stat is highlighted only when equipment changed it, for example health 120 against
			// a base of 100.
			SetStat(healthStat, heroStats.health.ToString(), baseStats.health != heroStats.health);
			SetStat(spellPowerStat, heroStats.spellPower.ToString(), baseStats.spellPower != heroStats.spellPower);
			SetStat(manaStat, heroStats.mana.ToString(), baseStats.mana != heroStats.mana);
			// These two stats are fixed numbers and are never highlighted.
			SetStat(wallPowerStat, 3.ToString(), false);
			SetStat(fairyPowerStat, 2.ToString(), false);
			SetStat(maxEnergyStat, userProgression.userProgressionData.energyStatus.maxEnergy.ToString(), false);

			powerText.text = heroStats.GetPower().ToString();
			equipmentView.PopulateEquipment();
			PopulateHeroAbilities();
		}

		void OnSelectEquippedItem(Item selectedItem, EquipmentView.EquipmentIcon equipmentIcon)
		{
			ItemCard.OnItemAction equip = null;
			// Equip is offered only when the slot accepts additions; unequip only in cheat mode. A
			// null action is passed to the card when it is not offered.
			if (equipmentIcon.canAdd) {
				equip = (Item item) =>
				{
					itemCard.OnDismiss();
					equipmentView.Select(equipmentIcon, selectedItem);
				};
			}
			ItemCard.OnItemAction unequip = null;
			if (settings.IsCheatMode()) {
				unequip = (Item item) =>
				{
					itemCard.OnDismiss();
					userProgression.heroProgression.UnequipItem(item);
					UpdatePlayer();
				};
			}
			itemCard.Show(selectedItem, null, unequip, equip);
		}

		void OnSelectEquipment(Item selectedItem, EquipmentView.EquipmentIcon equipmentIcon)
		{
			selectEquipmentView.Show(ItemCategory.Equipment,
				OnEquip,
				DismissSelectEquipment,
				(Item item) =>
				{
					// Null items and items for other slots are hidden; items above the hero's
					// level appear but are marked unavailable. The level comes from the last
					// UpdatePlayer.
					if (item && item.IsEquipmentForSlot(equipmentIcon.slot)) {
						if (item.GetEquipmentData().levelRequirement > heroStats.level) {
							return SelectItemView.ItemFilterResult.ShowUnavailable;
						}

						return SelectItemView.ItemFilterResult.Show;
					}
					return SelectItemView.ItemFilterResult.Hide;
				}, selectedItem);
		}

		public void OnEquip(Item item)
		{
			if (item) 
			{
				equipmentView.Deselect();
				// In cheat mode one copy is granted when none is owned, before the equip is
				// attempted.
				if (settings.IsCheatMode() && userProgression.itemProgression.GetAmountOf(item.id) == 0)
				{
					userProgression.itemProgression.Cheat_AddItem(item.id, 1);
				}
				// The display and red dots are refreshed only when ApplyEquipment reports success.
				if (userProgression.heroProgression.ApplyEquipment(item)) {
					UpdatePlayer();
					Game.Events.GlobalEvents.RequestRedDotUpdate();
				}
			}
		}

		public void DismissSelectEquipment()
		{
			equipmentView.Deselect();
			UpdatePlayer();
		}

		#region PopulateHeroAbilities

		private void PopulateHeroAbilities()
		{
			// The grid is rebuilt from scratch on every UpdatePlayer.
			RenderUtil.DestroyChildren(spellGrid);

			for (int i = 0; i < heroStats.skills.Count; i++) {
				SkillDefinition skill = heroStats.skills[i].definition;
				// Skills without a definition get no icon; each icon uses rank 0 artwork.
				if (skill) {
					ItemIcon skillIcon = RenderUtil.InstantiatePrefab(menuSetup.icon, spellGrid.transform);
					skillIcon.Init(skill.skillRanks[0].metadata.icon);
					// skill is declared inside the loop, so each closure keeps its own skill.
					skillIcon.AddButtonListener(() =>
					{
						OnHeroAbilityClicked(skill);
					});
				}
			}
		}

		private void OnHeroAbilityClicked(SkillDefinition skill)
		{
			var skillMetadata = skill.skillRanks[0].metadata;
			abilityCard.Show(menuSetup.icon, skillMetadata.iconPrefab, true, skill.GetDisplayName(), skillMetadata.GetDescription(), null, null, null, false);
		}

		#endregion
	}
}
