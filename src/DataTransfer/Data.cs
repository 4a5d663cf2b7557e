namespace Tekla.DataSharing.DataTransfer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Data
    /// </summary>
    public class Data : NamedObject, IData
    {
        /// <summary>
        /// Constructs a Data.
        /// </summary>
        public Data()
        {
            // Tags start as an empty dictionary, so tags can be added without a null check. Both
            // constructors set this.
            this.Tags = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructs a Data.
        /// </summary>
        /// <param name="id">ID</param>
        public Data(Guid id) : base(id)
        {
            // Same default as the parameterless constructor. The id only passes through to the
            // base class.
            this.Tags = new Dictionary<string, string>();
        }

        /// <summary>
        /// Data type
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// Company ID
        /// </summary>
        public Guid CompanyId { get; set; }
        /// <summary>
        /// Company name
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// Tags
        /// </summary>
        public Dictionary<string, string> Tags { get; set; }
        /// <summary>
        /// Delete info
        /// </summary>
        public OperationInfo DeleteInfo { get; set; }
        /// <summary>
        /// Authorization info
        /// </summary>
        public OperationInfo AuthorizationInfo { get; set; }
        /// <summary>
        /// Data access expiration time in UTC ticks
        /// </summary>
        public long AccessExpirationTimeUtcTicks { get; set; }
        /// <summary>
        /// Access level
        /// </summary>
        public AccessLevel AccessLevel { get; set; }
        /// <summary>
        /// Is data deleted
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Alternative blob storage for the data content
        /// </summary>
        public BlobStorage AlternativeBlobStorage { get; set; }
    }
}
