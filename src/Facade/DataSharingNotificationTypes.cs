// ReSharper disable once CheckNamespace
namespace Tekla.DataSharing.Facade
{
    using System;
    using System.Collections.Generic;

    /// <inheritdoc cref="IDataSharingNotification"/>
    public abstract class DataSharingNotification : BaseObject, IDataSharingNotification
    {
        /// <inheritdoc />
        protected DataSharingNotification(DateTime eventTimeUtc, Guid id) : base(id)
        {
            // The event time is stored as given; no conversion to UTC or check of its Kind happens
            // here.
            this.EventTimeUtc = eventTimeUtc;
            // Parameters starts as an empty dictionary rather than null, so readers need no null
            // check; the private setter fixes the instance while its entries stay mutable.
            this.Parameters = new Dictionary<string, string>();
        }

        /// <inheritdoc />
        public DateTime EventTimeUtc { get; private set; }

        /// <inheritdoc />
        public Dictionary<string, string> Parameters { get; private set; }
    }

    /// <inheritdoc cref="IDataVersionNotification" />
    public class DataVersionNotification : DataSharingNotification, IDataVersionNotification
    {
        /// <inheritdoc />
        public DataVersionNotification(DateTime eventTimeUtc, Guid dataId, DataVersionEventType eventType, Guid id)
            : base(eventTimeUtc, id)
        {
            // The base constructor has already run by this point; an empty Guid counts as a
            // missing data id and is rejected.
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }

            // DataId and EventType are set only here, and their private setters keep them fixed
            // afterwards.
            this.DataId = dataId;
            this.EventType = eventType;
        }

        /// <inheritdoc />
        public Guid DataId { get; private set; }

        /// <inheritdoc />
        public DataVersionEventType EventType { get; private set; }
    }
}
