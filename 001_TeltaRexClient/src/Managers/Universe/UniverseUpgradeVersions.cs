/*
 * JSON metadata recording which built-in version a downloaded universe version replaces.
 */
namespace TeltaRex.Client.Managers.Universe
{
    public class UniverseUpgradeVersions
    {
        public string upgradesFrom;
        public string upgradesTo;
    }
}
