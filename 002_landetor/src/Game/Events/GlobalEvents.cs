/*
 * Static, app-wide events for player level-ups, replays and red-dot refreshes, plus StartReplay,
 * which checks a replay's level before switching the app into replay playback.
 */
using landetor.Content;
using landetor.GameLogic.Replay;

namespace landetor.Game.Events
{
    public static class GlobalEvents
    {
        public delegate void OnLocationCompleted(Location location);
        public delegate void OnQuestCompleted(Quest quest);
        public delegate void OnStartReplay(ReplayData replay);
        public static event VoidFunction onPlayerLeveledUp = () => { };
        public static event OnStartReplay onStartReplay = (ReplayData replay) => { };
        public static event VoidFunction onPauseReplay = () => {};
        public static event VoidFunction onRequestRedDotUpdate = () => { };

        public static void StartReplay(ReplayData replay)
        {
            var universe = Globals.Get().universe;
            var menuSystems = Globals.Get().menuSystems;
            var soundManager = Globals.Get().soundManager;
            // The level is found through the universe by the level id in the replay's start state.
            // Without both a location and its level, no event is raised, no replay is set, and
            // only a developer error shows for 10 seconds.
            var location = universe.GetLocationForLevel(replay.startState.levelId);
            if (location != null && location.level != null)
            {
                // Subscribers run before activeReplay is assigned, so during onStartReplay it
                // still holds its earlier value. Music is stopped and the menus are hidden before
                // the level loads.
                onStartReplay(replay);
                ApplicationModel.activeReplay = replay;
                soundManager.StopPlaying(Sound.SoundCategory.Music);
                menuSystems.TopBar.Hide();
                menuSystems.WorldMenu.Hide();
                menuSystems.PreGameMenu.Hide();
                Main.LoadLevel(location.level);
            }
            else
            {
                menuSystems.NotificationView.ShowDevErrorNotification("failed to find level for replay " + replay.name, 10.0f);
            }
        }

        public static void PauseReplay()
        {
            onPauseReplay();
        }

        public static void RequestRedDotUpdate()
        {
            onRequestRedDotUpdate();
        }
    }
}
