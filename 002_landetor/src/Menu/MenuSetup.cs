/*
 * Holds, as one ScriptableObject, the references the menus use plus serialized lookup lists that
 * the Get methods search. Rarity, element and crest lookups use List.Find, which takes the first
 * entry whose key matches, and return that entry's field. Race and role names are read by casting
 * the enum to an index, and rank materials by an index clamped to the last entry. None of the
 * lookups falls back to a default, so every key used at run time needs its entry in the asset.
 */
using System;
using System.Collections.Generic;
using landetor.Assets.Source.Game;
using landetor.Assets.Source.Ui;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.Game.Tutorial;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.Ui;
using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// Shared menu asset (part of GlobalData): the prefab of every menu and menu element, the
	/// tutorial popups shown from the menus, and the colours, materials and display names the
	/// menus use for rarities, unit elements, ranks and encounter crests.
	/// </summary>
	public class MenuSetup : ScriptableObject
	{
		/// <summary>
		/// A rarity key with its colour and name; when two entries share a rarity, the getters only
		/// ever see the first one.
		/// </summary>
		[Serializable]
		public class RaritySetup
		{
			public Rarity rarity;
			public Color color;
			public string displayName;
		}

		/// <summary>
		/// The look of one unit element, from its unit material to the three summon background
		/// colours; each element getter returns one field of the first entry whose element matches.
		/// </summary>
		[Serializable]
		public class ElementSetup
		{
			public UnitElement element;
			public Material unitColorMaterial;
			public Color unitHeaderTextColor;
			public Color unitHeaderOutlineTextColor;
			public Color summonBackgroundTopColor;
			public Color summonBackgroundMiddleColor;
			public Color summonBackgroundBottomColor;
		}

		/// <summary>
		/// Three materials per crest type, each returned by its own getter through GetCrestSetup.
		/// </summary>
		[Serializable]
		public class CrestSetup
		{
			public CrestType crestType;
			public Material crestMaterial;
			public Material backgroundMaterial;
			public Material lutMaterial;
		}

		[Header("Canvas and menus")]
		public MenuCanvas canvas;
		public GameHud gameHud;
		public GameModeIntro gameModeIntro;
		public GameVictoryOutro gameVictoryOutro;
		public IngameMenu inGameMenu;
		public WorldMenu worldMenu;
		public TopBar topBar;
		public PostGameBackdrop postGameBackdrop;
		public PostGameHeroXpCircleSequence heroXpCircle;
		public ReplayMenu replayMenu;
		public LootOpeningMenu lootOpeningMenu;
		public NavigationPrompt navigationPrompt;
		public PostGameMenu postGameMenu;
		public LevelUpMenu levelUpMenu;
		public EndGameSwipe endGameSwipe;
		public PreGameMenu preGameMenu;
		/// <summary>
		/// The same PreGameMenu type as preGameMenu, kept as a second reference.
		/// </summary>
		public PreGameMenu levelFailedMenu;
		public ActiveLockMenu preDungeonMenu;
		public DungeonCompletedMenu dungeonCompletedMenu;
		public MonsterEventCompletedMenu monsterEventCompletedMenu;
		public DailyRewardMenu dailyRewardMenu;
		public QuestMenu questMenu;
		public BountyMenu bountyMenu;
		public MainNavigationMenus mainNavigationMenus;
		public QuestPopup questPopup;
		public UnitProfileMenu unitProfileMenu;
		public CrafterMenu crafterMenu;
		public SettingsMenu settingsMenu;
		/// <summary>
		/// Typed DebugSettingsMenu; the SettingsMenu is the settingsMenu field.
		/// </summary>
		public DebugSettingsMenu settingsMenu2;
		public HeroProfileMenu heroProfileMenu;
		public PlayerProfileMenu playerProfileMenu;
		public PlayerTemplatesMenu playerTemplateMenu;
		public PublicReplaysMenu publicReplaysMenu;
		public ItemCraftingMenu itemCraftingMenu;
		public MessagePopup messagePopup;
		public ConnectionStatusWidget connectionStatusWidget;
		public NotificationView notificationView;
		public FindItemMenu findItemMenu;
		public StoryQuestPopup storyQuestPopupMenu;

		[Header("Elements")]
		public ItemIcon icon;
		public ItemCard itemCard;
		public AbilityCard abilityCard;
		public SelectItemView selectItemView;
		public CrafterElement crafterElement;
		public QuestElement questElement;
		public QuestObjectiveElement questObjectiveElement;
		public StoreElement storeElement;
		public NotificationElement notificationElement;
		/// <summary>
		/// One curve for swiping a menu closed and one for swiping it open; this class only stores
		/// them.
		/// </summary>
		public LootDrop lootDrop;
		public Chest defaultChest;
		public Sprite emblaMapIcon;
		public MovieOverlay movieOverlayPrefab;
		public FirstSummonFtue summonFtuePrefab;
		public ForcedMoveComponent forcedMove;

		[Header("Tutorial popups")]
		public TutorialContainer tutorialContainer;
		public TutorialPopup tutorialPopup;
		public TutorialPopup conversationPopup;
		public TutorialPopup storytellingPopup;
		public BasicPopup basicPopupContainer;
		public TutorialVignette tutorialPopupVignette;
		public float tutorialPopupPartStartDelay;
		public float tutorialPopupPartFadeInDelay;

		[Header("Tutorials")]
		public MetaTutorial abilityCardForceTutorial;
		public MetaTutorial abilityTutorial;
		public MetaTutorial bonusLevelTutorial1;
		public MetaTutorial bonusLevelTutorial2;
		public MetaTutorial bountyNavigationPromptTutorial;
		public MetaTutorial collectionTutorial;
		public MetaTutorial dailyQuestClaimTutorial;
		public MetaTutorial dailyQuestClaimTutorial2;
		public MetaTutorial dailyQuestStartTutorial;
		public MetaTutorial dailyQuestTutorialInfo;
		public MetaTutorial goToCollectionTutorial;
		public MetaTutorial goToStoreTutorial;
		public MetaTutorial heroicLevelTutorial;
		public MetaTutorial heroSpellEquipAddTutorial;
		public MetaTutorial heroSpellEquipTutorial;
		public MetaTutorial lastLocationCompletedTutorial;
		public MetaTutorial levelUpTutorial;
		public MetaTutorial lootRewardNavigationPromptTutorial;
		public MetaTutorial postGameMenuNavigationPromptTutorial;
		public MetaTutorial questMenuNavigationPromptTutorial;
		public MetaTutorial raidLevelTutorial;
		public MetaTutorial raidTutorial;
		public MetaTutorial rankUpUnitTutorial;
		public MetaTutorial repeatBasicSkillsTutorial;
		public MetaTutorial selectUnitTutorial;
		public MetaTutorial slotThirdUnitTutorial;
		public MetaTutorial storeTutorial;
		public MetaTutorial switchUnitTutorial;
		public MetaTutorial tryUnitInBattleTutorial;
		public MetaTutorial upgradeUnitTutorial;
		public MetaTutorial upgradeUnitTutorial2;

		[Header("Swipe to close")]
		public AnimationCurve swipeToCloseCurve;
		public AnimationCurve swipeToOpenCurve;

		[Header("Colours")]
		public Color costTextColorCanAfford;
		public Color costTextColorCantAfford;
		public Color costTextOutlineColorCanAfford;
		public Color costTextOutlineColorCantAfford;
		/// <summary>
		/// The locked and stat colours below come in a plain version and red, green, yellow and
		/// purple versions; no method in this class chooses between them.
		/// </summary>
		public Color redLockedColor;
		public Color greenLockedColor;
		public Color yellowLockedColor;
		public Color purpleLockedColor;
		public Color statNormalColor;
		public Color statChangedColor;
		public Color statNumberNormalColor;
		public Color statIconNormalColor;
		public Color statIconChangedColor;
		public Color statNormalColorRed;
		public Color statNormalColorGreen;
		public Color statNormalColorYellow;
		public Color statNormalColorPurple;
		public Color statChangedColorRed;
		public Color statChangedColorGreen;
		public Color statChangedColorYellow;
		public Color statChangedColorPurple;
		public Color statNumberNormalColorRed;
		public Color statNumberNormalColorGreen;
		public Color statNumberNormalColorYellow;
		public Color statNumberNormalColorPurple;
		public Color statIconNormalColorRed;
		public Color statIconNormalColorGreen;
		public Color statIconNormalColorYellow;
		public Color statIconNormalColorPurple;
		public Color statIconChangedColorRed;
		public Color statIconChangedColorGreen;
		public Color statIconChangedColorYellow;
		public Color statIconChangedColorPurple;

		[Header("Rarities, elements, ranks and crests")]
		public List<RaritySetup> rarities = new List<RaritySetup>();
		public List<ElementSetup> elements = new List<ElementSetup>();
		/// <summary>
		/// One material per unit rank; ranks past the end use the last one.
		/// </summary>
		public List<Material> unitRankMaterials = new List<Material>();
		public List<CrestSetup> crests = new List<CrestSetup>();
		/// <summary>
		/// Indexed by the UnitRace and UnitRole values.
		/// </summary>
		public List<string> unitRaceDisplayNames = new List<string>();
		public List<string> unitRoleDisplayNames = new List<string>();

		/// <summary>
		/// List.Find returns null when no entry has this rarity, and reading .color on it then
		/// throws NullReferenceException; there is no default colour.
		/// </summary>
		public Color GetRarityColor(Rarity rarity)
		{
			return rarities.Find(r => r.rarity == rarity).color;
		}

		/// <summary>
		/// Fails the same way as GetRarityColor when a rarity has no entry.
		/// </summary>
		public string GetRarityDisplayName(Rarity rarity)
		{
			return rarities.Find(r => r.rarity == rarity).displayName;
		}

		/// <summary>
		/// The enum value is the list index, so entries must follow the enum's order: the race with
		/// value 2 reads element 2. A value at or past Count throws ArgumentOutOfRangeException.
		/// </summary>
		public string GetUnitRaceDisplayName(UnitRace race)
		{
			return unitRaceDisplayNames[(int)race];
		}

		/// <summary>
		/// The same index rule as for races, applied to unitRoleDisplayNames.
		/// </summary>
		public string GetUnitRoleDisplayName(UnitRole role)
		{
			return unitRoleDisplayNames[(int)role];
		}

		/// <summary>
		/// Each element getter goes through GetElementSetup and throws NullReferenceException when
		/// the element has no entry.
		/// </summary>
		public Material GetUnitColorMaterial(UnitElement element)
		{
			return GetElementSetup(element).unitColorMaterial;
		}

		public Color GetUnitHeaderTextColor(UnitElement element)
		{
			return GetElementSetup(element).unitHeaderTextColor;
		}

		public Color GetUnitHeaderOutlineTextColor(UnitElement element)
		{
			return GetElementSetup(element).unitHeaderOutlineTextColor;
		}

		public Color GetSummonBackgroundTopColor(UnitElement element)
		{
			return GetElementSetup(element).summonBackgroundTopColor;
		}

		public Color GetSummonBackgroundMiddleColor(UnitElement element)
		{
			return GetElementSetup(element).summonBackgroundMiddleColor;
		}

		public Color GetSummonBackgroundBottomColor(UnitElement element)
		{
			return GetElementSetup(element).summonBackgroundBottomColor;
		}

		/// <summary>
		/// The index is clamped only at the top. With three materials, rank 5 reads index
		/// Math.Min(5, 2) = 2 and rank 1 reads index 1. A negative rank, or an empty list where
		/// Count - 1 is -1, throws ArgumentOutOfRangeException.
		/// </summary>
		public Material GetUnitRankMaterial(int rank)
		{
			return unitRankMaterials[Math.Min(rank, unitRankMaterials.Count - 1)];
		}

		/// <summary>
		/// The three crest getters share GetCrestSetup, so a crest type with no entry throws
		/// NullReferenceException in each of them.
		/// </summary>
		public Material GetCrestMaterial(CrestType crestType)
		{
			return GetCrestSetup(crestType).crestMaterial;
		}

		public Material GetBackgroundMaterial(CrestType crestType)
		{
			return GetCrestSetup(crestType).backgroundMaterial;
		}

		public Material GetLUTMaterial(CrestType crestType)
		{
			return GetCrestSetup(crestType).lutMaterial;
		}

		/// <summary>
		/// Forwards to UIUtils.AddItemToGrid with this setup as the first argument and the other
		/// arguments unchanged, returning the icon it gives back.
		/// </summary>
		public ItemIcon AddItemToGrid(Transform grid, Item item, int amount, ItemCard itemCardPopup, bool useFrame, bool enableRotation)
		{
			return UIUtils.AddItemToGrid(this, grid, item, amount, itemCardPopup, useFrame, enableRotation);
		}

		/// <summary>
		/// Returns null rather than a default when no entry matches, and every caller dereferences
		/// the result at once.
		/// </summary>
		private ElementSetup GetElementSetup(UnitElement element)
		{
			return elements.Find(e => e.element == element);
		}

		/// <summary>
		/// The first entry with this crest type, or null when there is none.
		/// </summary>
		private CrestSetup GetCrestSetup(CrestType crestType)
		{
			return crests.Find(c => c.crestType == crestType);
		}
	}
}
