namespace Tekla.DataSharing.DataTransfer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Upload packet
    /// </summary>
    public class UploadPacket : DatabaseObject, IUploadPacket
    {
        /// <summary>
        /// Constructs an UploadPacket
        /// </summary>
        public UploadPacket()
        {
        }

        /// <summary>
        /// Constructs an UploadPacket
        /// </summary>
        /// <param name="id">ID</param>
        public UploadPacket(Guid id) : base(id)
        {
        }

        /// <summary> 
        /// Upload ID 
        /// </summary>
        public Guid UploadId { get; set; }
        /// <summary>
        /// Data
        /// </summary>
        public Data Data { get; set; }
        /// <summary>
        /// Data Tags
        /// </summary>
        public Dictionary<string, string> DataTags { get; set; }
        /// <summary>
        /// Data Version
        /// </summary>
        public DataVersion DataVersion { get; set; }
        /// <summary>
        /// Previous Data Version ID
        /// </summary>
        public Guid PreviousDataVersionId { get; set; }
        /// <summary>
        /// Data Version Tags
        /// </summary>
        public Dictionary<string, string> DataVersionTags { get; set; }
        /// <summary>
        /// Data/Change Packet
        /// </summary>
        public DataPacket DataPacket { get; set; }
        /// <summary>
        /// Blob storage for the content
        /// </summary>
        public BlobStorage BlobStorage { get; set; }
    }
}
