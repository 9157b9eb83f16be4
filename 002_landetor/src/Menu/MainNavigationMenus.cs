using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// The store, team, play and guild screens side by side on one strip that scrolls
	/// horizontally, one screen width per screen, in the same order as the world menu's tab
	/// buttons. The play screen in its overlay mode is the world map view.
	/// </summary>
	public class MainNavigationMenus : MonoBehaviour
	{
		private const int storeIndex = 0;
		private const int teamIndex = 1;
		private const int playIndex = 2;
		private const int guildIndex = 3;

		public StoreMenu storeMenu;
		public CollectionMenu collectionMenu;
		public PlayMenu playMenu;
		public GuildMenu guildMenu;
		/// <summary>
		/// Parent of the four screens; scrolling moves it.
		/// </summary>
		public Transform content;
		public float scrollDuration = 0.4f;

		private readonly List<MainNavigationMenu> menus = new List<MainNavigationMenu>();
		private WorldMap worldMap;
		private int current = playIndex;
		private int scrollFrom;
		private bool scrolling;
		private float scrollTime;
		private float startX;
		private float endX;

		public void Init(MenuSystems menuSystems, MenuSetup menuSetup, UnitProfileMenu unitProfileMenu, UserProgression userProgression, Settings settings, ItemDatabase itemDatabase, Universe universe)
		{
			storeMenu.Init(menuSystems, menuSetup, userProgression, universe);
			collectionMenu.Init(menuSystems, menuSetup, unitProfileMenu, userProgression, settings, itemDatabase);
			playMenu.Init(menuSystems.WorldMenu, userProgression, universe, settings, menuSystems);
			guildMenu.Init(menuSystems, universe.unlocks, userProgression, settings);

			menus.Add(storeMenu);
			menus.Add(collectionMenu);
			menus.Add(playMenu);
			menus.Add(guildMenu);

			// Starts on the play screen with the others out of view.
			for (int i = 0; i < menus.Count; i++)
			{
				if (i != playIndex)
				{
					menus[i].OnScrolledPast();
				}
			}
			menus[playIndex].OnWillScrollPast();
			SetContentX(GetScreenX(playIndex));

			gameObject.SetActive(false);
		}

		public void Show(WorldMap worldMap)
		{
			this.worldMap = worldMap;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Back to the world map: the play screen in its overlay mode.
		/// </summary>
		public void ToMap()
		{
			playMenu.SetDisplayMode(PlayMenu.DisplayMode.WorldMenuOverlay);
			ScrollTo(playIndex, false);
		}

		public void ToPlay(bool instant)
		{
			ScrollTo(playIndex, instant);
		}

		public void ToStore()
		{
			ScrollTo(storeIndex, false);
		}

		public void ToGuild()
		{
			guildMenu.Show();
			ScrollTo(guildIndex, false);
		}

		/// <summary>
		/// With a unit type given, the unit's profile opens as well.
		/// </summary>
		public void ToTeam(UnitType directlyType)
		{
			collectionMenu.Show();
			ScrollTo(teamIndex, false);
			if (directlyType != null)
			{
				collectionMenu.OpenUnit(directlyType);
			}
		}

		public bool IsOnMap()
		{
			return worldMap != null && worldMap.gameObject.activeSelf && !scrolling && current == playIndex
				&& playMenu.GetDisplayMode() == PlayMenu.DisplayMode.WorldMenuOverlay;
		}

		public bool IsInStore()
		{
			return !scrolling && current == storeIndex;
		}

		public bool IsScrolling()
		{
			return scrolling;
		}

		/// <summary>
		/// The screen left loses focus at once; it and every screen between stay shown until the
		/// scroll ends, and the target gains focus when it is in place. A scroll still running is
		/// finished first.
		/// </summary>
		private void ScrollTo(int index, bool instant)
		{
			if (scrolling)
			{
				EndScroll();
			}
			if (index == current)
			{
				menus[index].OnFocus();
				return;
			}

			menus[current].OnLoseFocus();
			int step = index > current ? 1 : -1;
			for (int i = current + step; i != index + step; i += step)
			{
				menus[i].OnWillScrollPast();
			}

			scrollFrom = current;
			current = index;
			startX = content.localPosition.x;
			endX = GetScreenX(index);
			scrollTime = 0;
			scrolling = true;

			if (instant)
			{
				EndScroll();
			}
		}

		private void EndScroll()
		{
			SetContentX(endX);
			scrolling = false;

			int step = current > scrollFrom ? 1 : -1;
			for (int i = scrollFrom; i != current; i += step)
			{
				menus[i].OnScrolledPast();
			}
			menus[current].OnFocus();
		}

		public void Update()
		{
			if (scrolling)
			{
				scrollTime += Time.deltaTime;
				if (scrollTime >= scrollDuration)
				{
					EndScroll();
				}
				else
				{
					// Eases in and out, e.g. a quarter of the time covers about 16% of the way.
					float t = scrollTime / scrollDuration;
					t = t * t * (3f - 2f * t);
					SetContentX(Mathf.Lerp(startX, endX, t));
				}
			}
		}

		private float GetScreenX(int index)
		{
			return -index * GetComponent<RectTransform>().rect.width;
		}

		private void SetContentX(float x)
		{
			Vector3 position = content.localPosition;
			position.x = x;
			content.localPosition = position;
		}
	}
}
