/*
 * String keys for event handling: a polling interval setting name and the data version
 * notification type name.
 */
namespace Tekla.DataSharing.Facade
{
    public static class EventsHandlingConstants
    {
        public const string EventsPollingIntervalSeconds = "EventsPollingIntervalSeconds";

        public const string DataVersionNotificationType = "DataVersionNotification";
    }
}
