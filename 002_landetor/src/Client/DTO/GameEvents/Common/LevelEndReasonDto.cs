/*
 * Data-transfer enum for the three ways a level ends in game events.
 */
namespace landetor.Client.DTO.GameEvents.Common
{
    public enum LevelEndReasonDto
    {
        WIN,
        LOSE,
        QUIT
    }
}
