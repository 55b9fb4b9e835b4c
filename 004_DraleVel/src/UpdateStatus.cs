/*
 * Results of the update flow; UpdaterBL.CheckForUpdate returns ProductExpired, ConnectionError,
 * UpdateFailed, NoUpdate or NewVersionAvailable.
 */
namespace DraleVel
{
    public enum UpdateStatus
    {
        NewVersionAvailable,
        UpdateFailed,
        ConnectionError,
        NoUpdate,
        ChangeVersion,
        CloseCADApp,
        SetupUpdated,
        ProductExpired,
        SubscribeVersion,
        PerpetualWithoutSubscription,
        NewSetupWithinSubscription
    }
}
