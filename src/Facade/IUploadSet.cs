/*
 * Extends the shared transfer state with one upload's identifier, locking flag, blob upload
 * handle, new and old content baseline dictionaries and result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorage;

namespace Tekla.DataSharing.Facade
{
    internal interface IUploadSet : ITransferSet
    {
        #region Properties

        Guid UploadId { get; set; }

        bool UseDataLocking { get; set; }

        IBlobUpload BlobUpload { get; set; }

        IDictionary<string, string> NewContentBaselines { get; set; }

        IDictionary<string, string> OldContentBaselines { get; set; }

        UploadResult UploadResult { get; set; }
        #endregion

        #region Internal properties

        /// <summary>
        /// Takes the set itself plus a Guid, so the callee gets the whole upload state.
        /// </summary>
        Func<IUploadSet, Guid, Task<IUploadResult>> SendResetUploadTimerCallback { get; set; }
        #endregion
    }
}
