using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for containing data upload batch result information.
    /// </summary>
    public interface IUploadResult : IResult
    {
        /// <summary>
        /// Gets the upload identifier.
        /// </summary>
        Guid UploadId { get; }

        /// <summary>
        /// Gets the uploaded data list with Data import status. Contains also the data packet and data content.
        /// </summary>
        IDataList DataList { get; }

        /// <summary>
        /// Gets the uploaded data version list with versions import status. Contains also the data packet and data content.
        /// </summary>
        IDataVersionList DataVersionList { get; }

        /// <summary>
        /// Gets the transfer statistics during upload.
        /// </summary>
        ITransferStatistics TransferStatistics { get; }
    }
}
