using landetor.Game;

namespace landetor.Assets.Source.Game
{
	/// <summary>
	/// Localization parameters read from the running game, for tutorial texts shown during a
	/// level: MOVES_LEFT, TURNS_LEFT (-1 without a turn limit), TURN and MAX_MANA. While a level
	/// runs it is the current instance; Destroy, called when the level is left, clears that.
	/// </summary>
	public class GameLogicLocalizationParameters : ILocalizationParams
	{
		public static GameLogicLocalizationParameters current { get; private set; }

		private readonly landetor.GameLogic.GameLogic gameLogic;

		public GameLogicLocalizationParameters(landetor.GameLogic.GameLogic gameLogic)
		{
			this.gameLogic = gameLogic;
			current = this;
		}

		public string GetParameterValue(string parameterName)
		{
			switch (parameterName)
			{
				case "MOVES_LEFT":
					return gameLogic.GetNumMovesLeft().ToString();
				case "TURNS_LEFT":
					return gameLogic.GetNumTurnsLeft().ToString();
				case "TURN":
					return gameLogic.GetTurn().ToString();
				case "MAX_MANA":
					return gameLogic.GetMaxMana().ToString();
				default:
					return null;
			}
		}

		public void Destroy()
		{
			if (current == this)
			{
				current = null;
			}
		}
	}
}
