/*
 * Resolves a named localization parameter to its string value.
 */
namespace landetor.Game
{
    public interface ILocalizationParams
    {
        string GetParameterValue(string parameterName);
    }

}
