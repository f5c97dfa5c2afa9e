/*
 * Reports a source and a target storage version and performs the upgrade.
 */
namespace TaldaDor.SecureOutlook.Domain
{
    public interface IStorageVersionConverter
    {
        int GetInitialStorageVersion();

        int GetTargetStorageVersion();

        void Upgrade();

        void Replace();
    }
}
