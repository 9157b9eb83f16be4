/*
 * Drives a Bot against the running game from the fixed update loop. StartBot sets the bot and side
 * and unpauses. Each FixedUpdate asks the bot for one action when the game logic accepts input for
 * that side, and records it through the commander. It pauses once the bot returns no action.
 */
using UnityEngine;
using landetor.GameLogic;
using landetor.GameLogic.Replay;
using landetor.Game.Tutorial;

public class BotManager
{
    private readonly GameCommander commander;
    private readonly landetor.GameLogic.GameLogic gameLogic;

    /// <summary>
    /// Counts the actions the bot has performed; StartBot does not reset it.
    /// </summary>
    public int currentStep = 0;

    private Bot bot;
    private bool paused;

    private Side playingSide;

    public BotManager(GameCommander commander, landetor.GameLogic.GameLogic gameLogic)
    {
        this.commander = commander;
        this.gameLogic = gameLogic;
    }

    public void StartBot(Bot bot, Side playingSide)
    {
        this.playingSide = playingSide;
        this.bot = bot;
        paused = false;
    }

    /// <summary>
    /// Returns false only on the update where the bot gave no action. That also sets paused, so
    /// later calls return true until TogglePause or StartBot.
    /// </summary>
    public bool FixedUpdate()
    {
        if (!gameLogic.IsGameRunning())
        {
            return true;
        }

        if (!paused && bot != null)
        {
            var r = Step();
            if (!r) paused = true;
            return r;
        }
        return true;
    }

    public void TogglePause()
    {
        paused = !paused;
    }

    public bool Step()
    {
        if (gameLogic.AcceptsUserInput(playingSide))
        {
            GameAction action = bot.GetNextAction();
            if (action != null)
            {
                action.side = playingSide;
                commander.DoAndRecord(action);
                ++currentStep;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public bool IsRunning()
    {
        return bot != null;
    }

    public static implicit operator bool(BotManager botManager)
    {
        return botManager != null;
    }

}
