/*
 * Holds the state common to IDownloadSet and IUploadSet, which both extend it: the user, total
 * blob size, statistics, progress reporter, timer, cancellation, completion flag, user object and
 * any caught exception.
 */
using System;
using System.Threading;

namespace Tekla.DataSharing.Facade
{
    internal interface ITransferSet
    {
        #region Properties

        Guid UserId { get; set; }

        long CombinedBlobSize { get; set; }

        TransferStatistics TransferStatistics { get; set; }

        IProgress<TransferProgressInfo> Progress { get; set; }

        DsStopwatch TransferTimer { get; set; }

        CancellationToken CancellationToken { get; set; }

        bool IsTransferCompleted { get; set; }

        object UserObject { get; set; }

        Exception Exception { get; set; }
        #endregion

        #region Internal properties

        /// <summary>
        /// Besides the caller's CancellationToken, a separate source and its token are kept here.
        /// </summary>
        CancellationTokenSource InternalTokenSource { get; set; }

        CancellationToken InternalToken { get; set; }
		#endregion
    }
}
