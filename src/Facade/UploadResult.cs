/*
 * Collects an upload's outcome: the upload id, data and version lists that start empty, and
 * transfer statistics built with the lock object given to the constructor.
 */
using System;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    public class UploadResult : Result, IUploadResult
    {
        /// <summary>
        /// Must be non-null; the constructor throws ArgumentNullException for null before creating
        /// any list.
        /// </summary>
        private object _sync;

        internal UploadResult(object sync, Guid uploadId)
            : base(uploadId)
        {
            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }

            _sync = sync;

            if (uploadId == Guid.Empty)
            {
                throw new ArgumentNullException("uploadId");
            }

            UploadId = uploadId;
            DataList = new DataList();
            DataVersionList = new DataVersionList();

            TransferStatistics = new TransferStatistics(_sync);
        }

        public Guid UploadId { get; internal set; }

        public IDataList DataList { get; internal set; }

        public IDataVersionList DataVersionList { get; internal set; }

        public ITransferStatistics TransferStatistics { get; internal set; }
    }
}
