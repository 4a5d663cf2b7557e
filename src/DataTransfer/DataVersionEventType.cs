namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Event kinds as they travel in DataVersionNotification.DataVersionEventType; the values of
    /// the facade's DataVersionEventType.
    /// </summary>
    public static class DataVersionEventType
    {
        public const int NotDefined = 0;
        public const int DataVersionAdded = 1;
        public const int FullDataPacketAdded = 2;
    }
}
