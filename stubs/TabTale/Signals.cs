// Stand-in for the TabTale framework: the signals the game injects (one instance each per run).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>
    /// The session-start pop-up should no longer be shown.
    /// </summary>
    public class SessionStartTimeOutSignal : Signal
    {
    }

    /// <summary>
    /// Banners should be shown; the framework answers by calling PublishingEvents.ShowBanners.
    /// </summary>
    public class RequestBannersSignal : Signal
    {
    }

    public class ModelSyncStartSignal : Signal
    {
    }

    public class ModelSyncCompletedSignal : Signal
    {
    }

    public class ConnectionDisconnectedSignal : Signal<ModelSyncService.FlowDisconnectReason>
    {
    }

    /// <summary>
    /// An item was bought and added to the inventory.
    /// </summary>
    public class PurchasedItemSignal : Signal<ItemConfigData>
    {
    }

    public class SocialSyncCompletedSignal : Signal
    {
    }
}
