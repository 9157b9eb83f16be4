/*
 * Account-change kinds reported by the SDK: change the user (1) or merge users (2).
 */
namespace King.Sdk
{
    public enum AccountChangedAction
    {
        ChangeUser = 1,
        MergeUsers = 2
    }
}
