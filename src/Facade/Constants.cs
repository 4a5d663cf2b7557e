/*
 * Shared identifiers: three Guid values exposed as properties, and string key names grouped in a
 * session-info region.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public static class Constants
    {
        /// <summary>
        /// Each get parses the fixed string into a new Guid. Guid is a value type, so results from
        /// separate calls compare equal with ==.
        /// </summary>
        public static Guid BusinessLogicApplicationId
        {
            get { return new Guid("B23CC4EC-C29A-45CE-A0FB-77E5D85A4998"); }
        }

        public static Guid FullDataPacket
        {
            get { return new Guid("263095CA-6D9F-49DD-9737-1FE310EF6585"); }
        }

        public static Guid DataChangePacket
        {
            get { return new Guid("A7ADA798-C4B9-4D01-B5E8-639076D5B075"); }
        }

        /// <summary>
        /// These are const, so their text is copied into calling assemblies at compile time.
        /// Changing one requires rebuilding those callers, and any lookup made with the old text
        /// stops matching.
        /// </summary>
        public const string Requested = "Requested";

        #region SessionInfoKey

        public const string SessionIdKey = "SessionId";
        public const string DomainIdentifierKey = "DomainIdentifier";
        public const string DomainFacadeVersionKey = "DomainFacadeVersion";
        public const string SessionTimerTicksKey = "SessionTimerTicks";
        public const string CacheServiceKey = "CacheService";
        public const string CacheServiceErrorKey = "CacheServiceError";
        public const string LocalStorageKey = "LocalStorage";
        public const string LocalStorageErrorKey = "LocalStorageError";
        public const string CacheServiceBytesKey = "CacheServiceBytes";
        public const string OperationDurationTicksKey = "OperationDurationTicks";
        public const string PacketInfoKey = "PacketInfo";
        public const string BytesLoadedKey = "BytesLoaded";
        public const string DataPacketIdsKey = "DataPacketIds";
        public const string DataPacketTypesKey = "DataPacketTypes";
        public const string DataPacketCountKey = "DataPacketCount";

        public const string EventSubscriptionDataIdKey = "EventSubscriptionDataId";
        
        public const string ClientApplicationNameKey = "ClientApplicationName";
        public const string ClientApplicationVersionKey = "ClientApplicationVersion";
        #endregion
    }
}
