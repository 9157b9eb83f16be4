/*
 * Gives a player with an empty hero name a generated name and the "unit_bear" avatar. It sends
 * both through the game event service and then writes them into the local progression data. A
 * player who already has a name is left untouched, including their avatar.
 */
using landetor.Client.Services;
using landetor.UserProgress.Data;

namespace landetor.Common
{
	public class PlayerProfileManager
	{
		readonly GameEventService gameEventService;
		readonly UserProgressionData userProgressionData;
		readonly NameGenerator playerNameGenerator;

		public PlayerProfileManager(GameEventService gameEventService, UserProgressionData userProgressionData)
		{
			this.gameEventService = gameEventService;
			this.userProgressionData = userProgressionData;
			playerNameGenerator = new NameGenerator();
		}

		public void GivePlayerDefaultNameAndAvatarIfNeeded()
		{
			if (string.IsNullOrEmpty(userProgressionData.heroProgress.name))
			{
				string name = playerNameGenerator.GenerateRandomName();
				string avatar = "unit_bear";
				gameEventService.SetPlayerData(name, avatar);
				userProgressionData.heroProgress.name = name;
				userProgressionData.heroProgress.avatar = avatar;
			}
		}
	}
}
