using System;


namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Upload content info
    /// </summary>
    public class UploadContentInfo : BaseObject, IUploadContentInfo
    {
        /// <summary>
        /// Constructs an UploadContentInfo
        /// </summary>
        public UploadContentInfo()
        {
        }

        /// <summary>
        /// Constructs an UploadContentInfo
        /// </summary>
        /// <param name="id">ID</param>
        public UploadContentInfo(Guid id) : base(id)
        {
        }

        /// <summary>
        /// Upload ID
        /// </summary>
        public Guid UploadId { get; set; }
        /// <summary>
        /// Upload packet ID
        /// </summary>
        public Guid UploadPacketId { get; set; }
        /// <summary>
        /// Data content ID
        /// </summary>
        public Guid DataContentId { get; set; }
        /// <summary>
        /// Blob checksum (hex numbers) 
        /// </summary>
        public string DataContentChecksum { get; set; }
        /// <summary>
        /// Blob size in bytes
        /// </summary>
        public long DataContentSize { get; set; }
    }
}
