/*
 * Bundles one upload's Data, version and packet objects with their tag dictionaries and blob
 * storage. It extends IBaseObject, not ITransferSet, so it carries no progress or cancellation
 * state.
 */
using System;
using System.Collections.Generic;
using Tekla.DataSharing.BlobStorage;

namespace Tekla.DataSharing.Facade
{
    internal interface IUploadPacket : IBaseObject
    {
        #region Properties

        Guid UploadId { get; set; }

        IData Data { get; set; }

        IDictionary<string, string> DataTags { get; set; }

        IDataVersion DataVersion { get; set; }

        /// <summary>
        /// Matches the previousDataVersionId given to the version upload methods of IDataSharing.
        /// </summary>
        Guid PreviousDataVersionId { get; set; }

        IDictionary<string, string> DataVersionTags { get; set; }

        IDataPacket DataPacket { get; set; }

        /// <summary>
        /// Set by service when blob service is used
        /// </summary>
        IBlobStorage BlobStorage { get; set; }
        #endregion
    }
}
