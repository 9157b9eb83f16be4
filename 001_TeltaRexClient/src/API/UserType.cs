namespace TeltaRex.Client.API
{
    /// <summary>
    /// How the saved user signs in. Anonymous is the default of new user data. The game's debug
    /// menu names PG StandardUser and Facebook FacebookUser.
    /// </summary>
    public enum UserType
    {
        Anonymous = 0,
        PG,
        Facebook,
        StandardUser = PG,
        FacebookUser = Facebook
    }
}
