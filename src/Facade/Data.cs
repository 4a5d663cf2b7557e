/*
 * Represents a typed data item with tags, company, access and deletion details and optional blob
 * storage, and inherits name, history and id. Both constructors demand a non-blank data type and
 * start with an empty tag dictionary. One constructor generates the id and the other takes it.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    public class Data : NamedObject, IData
    {
        public Data(string dataType)
        {
            // A null, empty or whitespace-only type throws ArgumentNullException, even when the
            // string itself is not null.
            if (string.IsNullOrWhiteSpace(dataType))
            {
                throw new ArgumentNullException("dataType");
            }

            DataType = dataType;
            Tags = new Dictionary<string, string>();
        }

        public Data(string dataType, Guid id) : base(id)
        {
            if (string.IsNullOrWhiteSpace(dataType))
            {
                throw new ArgumentNullException("dataType");
            }

            DataType = dataType;

            Tags = new Dictionary<string, string>();
        }
        
        public string DataType { get; internal set; }

        public Guid CompanyId { get; internal set; }
        public String CompanyName { get; set; }

        public IDictionary<string, string> Tags { get; internal set; }

        #region HasDelete, HasCreateInfo, HasUpdateInfo
        public IOperationInfo DeleteInfo { get; internal set; }
        // Created related data members are part of HistoryObject...
        #endregion

        #region IHasAuthorizationInfo
        public IOperationInfo AuthorizationInfo { get; internal set; }
        #endregion

        #region ITemporaryAccessInfo

        /// <summary>
        /// Stays DateTime.MinValue unless code in this assembly sets it.
        /// </summary>
        public DateTime AccessExpirationTimeUtc { get; internal set; }

        public AccessLevel AccessLevel { get; internal set; }

        #endregion

        #region Optional

        #region ISoftDeletable

        /// <summary>
        /// Stays false unless set internally; the setter is not public.
        /// </summary>
        public bool IsDeleted { get; internal set; }

        #endregion

        #region ILargeObjectStorage

        public IBlobStorage BlobStorage { get; set; }

        #endregion

        #endregion
    }
}
