/*
 * SDK configuration keys with explicit, non-contiguous numbers; 106 is skipped and
 * GooglePlayPublicKey is 401.
 */
namespace King.Sdk
{
    public enum ConfigKey
    {
        ScreenWidth = 100,
        ScreenHeight = 101,
        KingAppId = 102,
        ClientVersion = 103,
        ServerUrl = 104,
        SslPemFilePath = 105,
        RatkoServerUrl = 107,
        GooglePlayPublicKey = 401
    }
}
