/*
 * Builds and owns every menu and popup of the game UI under one canvas. Each menu is wrapped in a
 * Menu<T>, which creates its prefab either at once or, in lazy mode, on first access. The
 * MenuSystems constructor gives each wrapper an init callback that captures the menu's
 * dependencies, and that callback runs once, when the instance is created. Public properties hand
 * out instances through Get, so the first read of a property may instantiate and initialise a
 * menu. A shared ModalManager tracks open popups, is pruned each FixedUpdate, and tells
 * IsBlockingGameInput whether any popup is still open.
 */
using System;
using System.Collections;
using landetor.Ui;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using UnityEngine;
using Object = UnityEngine.Object;

namespace landetor.Menu
{
	/// <summary>
	/// Holds one menu of type T and can defer its creation. In lazy mode an inactive placeholder
	/// keeps the menu's slot among the parent's children, and Get later builds the real prefab
	/// using the placeholder's parent and sibling index.
	/// </summary>
	public class Menu<T> where T : MonoBehaviour
	{
		/// <summary>
		/// Null until the prefab has been instantiated, either in the constructor (eager mode) or
		/// by the first Get (lazy mode).
		/// </summary>
		T menu;
		readonly GameObject prefab;
		/// <summary>
		/// Exists only between lazy construction and the first Get; it is set back to null once the
		/// real menu replaces it.
		/// </summary>
		GameObject tempObject;
		/// <summary>
		/// Runs once on the new instance, right after it is created, so a menu receives its
		/// dependencies only when it is built.
		/// </summary>
		readonly Action<T> initCallback;

		public Menu(GameObject prefab, Action<T> initCallback, Transform transform, bool lazyInstantiateMenu)
		{
			this.prefab = prefab;
			this.initCallback = initCallback;

			// Lazy mode creates only an empty, inactive object named after the prefab. Eager mode
			// instantiates the prefab and runs the callback here, during construction.
			if (lazyInstantiateMenu)
			{
				tempObject = new GameObject(prefab.name + "(Placeholder)");
				tempObject.transform.SetParent(transform);
				tempObject.SetActive(false);
			}
			else
			{
				menu = RenderUtil.InstantiatePrefab<T>(prefab, transform, -1);
				initCallback(menu);
			}
		}

		/// <summary>
		/// Creates the menu on the first call in lazy mode, passing the placeholder's parent and
		/// sibling index to the instantiation and then destroying the placeholder. Later calls
		/// return the cached instance without running the callback again.
		/// </summary>
		public T Get()
		{
			if (menu == null && tempObject != null)
			{
				menu = RenderUtil.InstantiatePrefab<T>(prefab, tempObject.transform.parent, tempObject.transform.GetSiblingIndex());
				Object.Destroy(tempObject);
				tempObject = null;

				// menu is already assigned when the callback runs, so a call to Get from inside
				// the callback returns this same instance instead of instantiating again.
				initCallback(menu);
			}

			return menu;
		}
	}

	public class MenuSystems
	{
		public readonly MenuCanvas menuCanvas;
		/// <summary>
		/// Each wrapper holds no instance until its Get runs, because the constructor always sets
		/// lazyInstantiateMenus to true.
		/// </summary>
		readonly Menu<GameModeIntro> gameModeIntro;
		readonly Menu<GameVictoryOutro> gameVictoryOutro;
		readonly Menu<EndGameSwipe> endGameSwipe;
		readonly Menu<IngameMenu> ingameMenu;
		readonly Menu<PostGameMenu> postGameMenu;
		readonly Menu<LevelUpMenu> levelUpMenu;
		readonly Menu<ReplayMenu> replayMenu;
		readonly Menu<landetor.Ui.GameHud> gameHud;
		readonly Menu<PostGameBackdrop> postGameBackdrop;
		readonly Menu<PostGameHeroXpCircleSequence> heroXpCircle;
		readonly Menu<LootOpeningMenu> lootOpeningMenu;
		readonly Menu<PreGameMenu> preGameMenu;
		readonly Menu<ActiveLockMenu> preDungeonMenu;
		readonly Menu<DungeonCompletedMenu> dungeonCompletedMenu;
		readonly Menu<MonsterEventCompletedMenu> monsterEventCompletedMenu;
		readonly Menu<MessagePopup> messagePopup;
		readonly Menu<DailyRewardMenu> dailyRewardMenu;
		readonly Menu<QuestPopup> questPopup;
		readonly Menu<NavigationPrompt> navigationPrompt;
		readonly Menu<ConnectionStatusWidget> connectionStatusWidget;
		readonly Menu<NotificationView> notificationView;
		readonly Menu<UnitProfileMenu> unitProfileMenu;
		readonly Menu<CrafterMenu> crafterMenu;
		readonly Menu<QuestMenu> questMenu;
		readonly Menu<BountyMenu> bountyMenu;
		readonly Menu<SettingsMenu> settingsMenu;
		readonly Menu<DebugSettingsMenu> debugSettingsMenu;
		readonly Menu<HeroProfileMenu> heroProfileMenu;
		readonly Menu<PlayerProfileMenu> playerProfileMenu;
		readonly Menu<WorldMenu> worldMenu;
		readonly Menu<ItemCard> itemCardPopup;
		readonly Menu<PlayerTemplatesMenu> playerTemplatesMenu;
		readonly Menu<TopBar> topBar;
		readonly Menu<PublicReplaysMenu> publicReplaysMenu;
		readonly Menu<ItemCraftingMenu> itemCraftingMenu;
		readonly Menu<MainNavigationMenus> mainNavigationMenus;
		readonly Menu<FindItemMenu> findItemMenu;
		/// <summary>
		/// A second PreGameMenu wrapper built from its own prefab entry, so it is a separate
		/// instance, reached through LevelFailedMenu.
		/// </summary>
		readonly Menu<PreGameMenu> levelFailedMenu;
		readonly Menu<StoryQuestPopup> storyQuestPopup;

		public readonly ModalManager modalManager;
		public readonly Transform canvasTransform;
		/// <summary>
		/// Read by CreateMenu for every wrapper; the constructor sets it before creating any menu.
		/// </summary>
		readonly bool lazyInstantiateMenus;

		public MenuSystems(MenuSetup menuSetup, MenuCanvas menuCanvas, UserProgression userProgression, Universe universe, UniverseDatabase universeDatabase, SoundManager soundManager,
			Settings settings, ItemDatabase itemDatabase, BountyManager bountyManager, RecipeDatabase recipeDatabase, UnitDatabase unitDatabase, Client.Services.GameServices gameServices,
			ActiveBuildSettings activeBuildSettings, BuildSettings buildSettings, GameViewSetup gameViewSetup, TweakValues tweakValues, SoundSetup soundSetup,
			PublicReplayManager publicReplayManager, Client.Services.UniverseService universeService, DebugData debugData)
		{
			this.menuCanvas = menuCanvas;
			// canvasTransform and lazyInstantiateMenus must be assigned before the first
			// CreateMenu call, because every wrapper is parented to the canvas and built according
			// to that flag.
			canvasTransform = menuCanvas.canvas.transform;
			lazyInstantiateMenus = true;

			// Created before any menu, so every popup that registers through modalManager shares
			// this one instance.
			modalManager = new ModalManager();

			// These lambdas capture the constructor parameters and this; they do not run here but
			// on each menu's first Get, which can come long after construction.
			gameHud = CreateMenu(menuSetup.gameHud, menu => menu.Init(this, gameViewSetup, itemDatabase, menuCanvas, tweakValues, settings, menuSetup, universe.standardItems));
			gameModeIntro = CreateMenu(menuSetup.gameModeIntro, menu => menu.Init());
			gameVictoryOutro = CreateMenu(menuSetup.gameVictoryOutro, menu => menu.Init(soundManager, soundSetup));

			ingameMenu = CreateMenu(menuSetup.inGameMenu, menu => menu.Init(this, settings, universe, userProgression));
			worldMenu = CreateMenu(menuSetup.worldMenu, menu => menu.Init(this, menuSetup, userProgression, settings, universe.standardLocations, universe));
			topBar = CreateMenu(menuSetup.topBar, menu => menu.Init(this, menuSetup, userProgression, universe));

			postGameBackdrop = CreateMenu(menuSetup.postGameBackdrop, menu => menu.Init());
			heroXpCircle = CreateMenu(menuSetup.heroXpCircle, menu => menu.Init(this, universe, settings));
			// The replay and end-game swipe menus need no setup, so their callbacks do nothing.
			replayMenu = CreateMenu(menuSetup.replayMenu, menu => { });
			lootOpeningMenu = CreateMenu(menuSetup.lootOpeningMenu, menu => menu.Init(this, settings, userProgression, itemDatabase, menuSetup, universe.standardItems, universe.unlocks));
			navigationPrompt = CreateMenu(menuSetup.navigationPrompt, menu => menu.Init(this, menuSetup, universe, userProgression, unitDatabase, itemDatabase, settings));
			// Reading NavigationPrompt inside the callback goes through Get, so initialising the
			// post-game menu also creates the navigation prompt if it does not exist yet.
			// UnitProfileMenu in the main navigation callback and ItemCardPopup in the story quest
			// popup callback behave the same way.
			postGameMenu = CreateMenu(menuSetup.postGameMenu, menu => menu.Init(universe, userProgression, NavigationPrompt, settings, soundManager, menuSetup));
			levelUpMenu = CreateMenu(menuSetup.levelUpMenu, menu => menu.Init(userProgression, universe, this, menuSetup, gameViewSetup, itemDatabase));
			endGameSwipe = CreateMenu(menuSetup.endGameSwipe, menu => { });

			preGameMenu = CreateMenu(menuSetup.preGameMenu, menu => menu.Init(this, userProgression, universe, gameServices, settings, menuSetup, unitDatabase, soundManager, soundSetup));
			// Forces the pre-game menu to be built during construction. An eager Get like this
			// must only reach wrappers already assigned above it; this callback uses only this and
			// constructor parameters.
			preGameMenu.Get();

			levelFailedMenu = CreateMenu(menuSetup.levelFailedMenu, menu => menu.Init(this, userProgression, universe, gameServices, settings, menuSetup, unitDatabase, soundManager, soundSetup));
			preDungeonMenu = CreateMenu(menuSetup.preDungeonMenu, menu => menu.Init(this, menuSetup, userProgression, gameServices, universe, universeDatabase, soundManager));
			dungeonCompletedMenu = CreateMenu(menuSetup.dungeonCompletedMenu, menu => menu.Init(this));
			monsterEventCompletedMenu = CreateMenu(menuSetup.monsterEventCompletedMenu, menu => menu.Init(this));
			dailyRewardMenu = CreateMenu(menuSetup.dailyRewardMenu, menu => menu.Init(this, menuSetup, userProgression, settings, universe, soundManager, soundSetup));
			questMenu = CreateMenu(menuSetup.questMenu, menu => menu.Init(userProgression, settings, this, menuSetup, universe, soundManager, soundSetup));
			bountyMenu = CreateMenu(menuSetup.bountyMenu, menu => menu.Init(bountyManager, userProgression, settings, this, menuSetup, universe, soundManager, soundSetup));
			mainNavigationMenus = CreateMenu(menuSetup.mainNavigationMenus, menu => menu.Init(this, menuSetup, UnitProfileMenu, userProgression, settings, itemDatabase, universe));

			questPopup = CreateMenu(menuSetup.questPopup, menu => menu.Init(menuSetup, NavigationPrompt, modalManager, itemDatabase, userProgression));
			unitProfileMenu = CreateMenu(menuSetup.unitProfileMenu, menu => menu.Init(this, universe, unitDatabase, itemDatabase, settings, menuSetup, userProgression, soundManager, menuCanvas));
			crafterMenu = CreateMenu(menuSetup.crafterMenu, menu => menu.Init(this, menuSetup, recipeDatabase, userProgression, settings, universe, itemDatabase));
			settingsMenu = CreateMenu(menuSetup.settingsMenu, menu => menu.Init(this, activeBuildSettings, soundManager, buildSettings, gameServices));
			debugSettingsMenu = CreateMenu(menuSetup.settingsMenu2, menu => menu.Init(this, gameServices, userProgression, settings, soundManager, activeBuildSettings, buildSettings, universe, universeService, universeDatabase, debugData));
			heroProfileMenu = CreateMenu(menuSetup.heroProfileMenu, menu => menu.Init(this, userProgression, universe, settings, itemDatabase, menuSetup, soundManager, soundSetup));
			playerProfileMenu = CreateMenu(menuSetup.playerProfileMenu, menu => menu.Init(this, userProgression, universe, gameServices, settings, menuSetup, unitDatabase, itemDatabase, soundManager, soundSetup));
			itemCardPopup = CreateMenu(menuSetup.itemCard, menu =>
			{
				menu.Init(menuSetup, userProgression, true, false, false);
				menu.transform.localPosition = new Vector3(0, 0, -800); // We want it so that the following modal shows up on top
			});

			playerTemplatesMenu = CreateMenu(menuSetup.playerTemplateMenu, menu => menu.Init(this, userProgression, gameServices, universe));
			publicReplaysMenu = CreateMenu(menuSetup.publicReplaysMenu, menu => menu.Init(this, publicReplayManager));
			itemCraftingMenu = CreateMenu(menuSetup.itemCraftingMenu, menu => menu.Init(recipeDatabase, userProgression, itemDatabase, menuSetup, settings, this));
			messagePopup = CreateMenu(menuSetup.messagePopup, menu => menu.Init(this));
			connectionStatusWidget = CreateMenu(menuSetup.connectionStatusWidget, menu => menu.Init(gameServices, settings));

			notificationView = CreateMenu(menuSetup.notificationView, menu => menu.Init(menuSetup, soundSetup, buildSettings));
			// Instantiates the notification view now and hands it to modalManager, so every later
			// reorder can set its depth past all stacked modals.
			modalManager.SetNotificationView(notificationView.Get());

			findItemMenu = CreateMenu(menuSetup.findItemMenu, menu => menu.Init(this, userProgression, menuSetup, universe));
			storyQuestPopup = CreateMenu(menuSetup.storyQuestPopupMenu, menu => menu.Init(menuSetup, modalManager, ItemCardPopup, userProgression));

			// Also created eagerly, after every wrapper has been assigned.
			connectionStatusWidget.Get();
		}

		/// <summary>
		/// Every property delegates to its wrapper's Get: the first read instantiates and
		/// initialises the menu, and later reads return the same instance.
		/// </summary>
		public PreGameMenu PreGameMenu { get { return preGameMenu.Get(); } }
		public GameModeIntro ModeIntro { get { return gameModeIntro.Get(); } }
		public GameVictoryOutro GameVictoryOutro { get { return gameVictoryOutro.Get(); } }
		public EndGameSwipe EndGameSwipe { get { return endGameSwipe.Get(); } }
		public IngameMenu IngameMenu { get { return ingameMenu.Get(); } }
		public PostGameMenu PostGameMenu { get { return postGameMenu.Get(); } }
		public LevelUpMenu LevelUpMenu { get { return levelUpMenu.Get(); } }
		public ReplayMenu ReplayMenu { get { return replayMenu.Get(); } }
		public landetor.Ui.GameHud GameHud { get { return gameHud.Get(); } }
		public LootOpeningMenu LootOpeningMenu { get { return lootOpeningMenu.Get(); } }
		public PostGameBackdrop PostGameBackdrop { get { return postGameBackdrop.Get(); } }
		public PostGameHeroXpCircleSequence PostGameHeroXpCircleSequence { get { return heroXpCircle.Get(); } }
		/// <summary>
		/// Exposes the wrapper stored as preDungeonMenu under the ActiveLockMenu name.
		/// </summary>
		public ActiveLockMenu ActiveLockMenu { get { return preDungeonMenu.Get(); } }
		public DungeonCompletedMenu DungeonCompletedMenu { get { return dungeonCompletedMenu.Get(); } }
		public MonsterEventCompletedMenu MonsterEventCompletedMenu { get { return monsterEventCompletedMenu.Get(); } }
		public MessagePopup MessagePopup { get { return messagePopup.Get(); } }
		public DailyRewardMenu DailyRewardMenu { get { return dailyRewardMenu.Get(); } }
		public QuestPopup QuestPopup { get { return questPopup.Get(); } }
		public NavigationPrompt NavigationPrompt { get { return navigationPrompt.Get(); } }
		public ConnectionStatusWidget ConnectionStatusWidget { get { return connectionStatusWidget.Get(); } }
		public NotificationView NotificationView { get { return notificationView.Get(); } }
		public UnitProfileMenu UnitProfileMenu { get { return unitProfileMenu.Get(); } }
		public CrafterMenu CrafterMenu { get { return crafterMenu.Get(); } }
		public QuestMenu QuestMenu { get { return questMenu.Get(); } }
		public BountyMenu BountyMenu { get { return bountyMenu.Get(); } }
		public SettingsMenu SettingsMenu { get { return settingsMenu.Get(); } }
		public DebugSettingsMenu DebugSettingsMenu { get { return debugSettingsMenu.Get(); } }
		public HeroProfileMenu HeroProfileMenu { get { return heroProfileMenu.Get(); } }
		public PlayerProfileMenu PlayerProfileMenu { get { return playerProfileMenu.Get(); } }
		public WorldMenu WorldMenu { get { return worldMenu.Get(); } }
		public TopBar TopBar { get { return topBar.Get(); } }
		public ItemCard ItemCardPopup { get { return itemCardPopup.Get(); } }
		public PlayerTemplatesMenu PlayerTemplatesMenu { get { return playerTemplatesMenu.Get(); } }
		public PublicReplaysMenu PublicReplaysMenu { get { return publicReplaysMenu.Get(); } }
		public ItemCraftingMenu ItemCraftingMenu { get { return itemCraftingMenu.Get(); } }
		public MainNavigationMenus MainNavigationMenus { get { return mainNavigationMenus.Get(); } }
		public FindItemMenu FindItemMenu { get { return findItemMenu.Get(); } }
		public PreGameMenu LevelFailedMenu { get { return levelFailedMenu.Get(); } }
		public StoryQuestPopup StoryQuestPopup { get { return storyQuestPopup.Get(); } }


		/// <summary>
		/// True while at least one modal in modalManager's list is open, whether or not FixedUpdate
		/// has pruned the closed ones yet.
		/// </summary>
		public bool IsBlockingGameInput()
		{
			return modalManager.IsModalVisible();
		}

		/// <summary>
		/// Prunes closed modals and reorders the rest each fixed step. Reading ReplayMenu here
		/// means the replay menu is instantiated by the first FixedUpdate, even if nothing else
		/// asked for it.
		/// </summary>
		public void FixedUpdate()
		{
			modalManager.Update();
			ReplayMenu.UpdateStatus();
		}

		/// <summary>
		/// Takes a component prefab and stores its GameObject; the instance, or its placeholder, is
		/// parented to the canvas.
		/// </summary>
		Menu<T> CreateMenu<T>(T prefab, Action<T> initCallback) where T : MonoBehaviour
		{
			return new Menu<T>(prefab.gameObject, initCallback, canvasTransform, lazyInstantiateMenus);
		}

		/// <summary>
		/// Shows a throwaway instance of prefab outside the cached wrappers. The coroutine runs on
		/// owner, so its lifetime follows owner's coroutines rather than this object.
		/// </summary>
		public void ShowAndDestroy<T>(GameObject prefab, MonoBehaviour owner, Predicate<T> isDone) where T : MonoBehaviour
		{
			owner.StartCoroutine(ShowAndDestoryFlow(prefab, isDone));
		}

		/// <summary>
		/// Instantiates on the canvas, checks isDone once per frame, and destroys the instance when
		/// it returns true. If isDone is already true on the first check, no frame is yielded
		/// before Destroy is called.
		/// </summary>
		IEnumerator ShowAndDestoryFlow<T>(GameObject prefab, Predicate<T> isDone) where T : MonoBehaviour
		{
			var menu = RenderUtil.InstantiatePrefab<T>(prefab, canvasTransform, -1);
			while (!isDone(menu))
				yield return null;
			Object.Destroy(menu.gameObject);
		}
	}

}
