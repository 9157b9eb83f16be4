/*
 * Social network identifiers starting at 1, so the default value 0 names no member.
 */
namespace King.Sdk
{
    public enum SocialNetwork
    {
        Unknown = 1,
        Kingdom = 2,
    }
}
