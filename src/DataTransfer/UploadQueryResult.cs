/*
 * Upload reply carrying the upload id and the data item, plus either a finished DataVersion with
 * users or a container shared access signature string, depending on which SetProperties overload
 * is called. The constructor creates an empty Users dictionary.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class UploadQueryResult : QueryResult, IUploadQueryResult
    {
        public UploadQueryResult()
        {
            Users = new Dictionary<Guid, User>();
        }

        public void SetProperties(Guid uploadId, Data data, DataVersion dataVersion, Dictionary<Guid, User> users)
        {
            // All four arguments are checked before anything is assigned, so a failed call changes
            // nothing.
            if(uploadId == Guid.Empty) { throw new ArgumentNullException("uploadId"); }
            if(data == null) { throw new ArgumentNullException("data"); }
            if(dataVersion == null) { throw new ArgumentNullException("dataVersion"); }
            if(users == null) { throw new ArgumentNullException("users"); }
            
            UploadId = uploadId;
            Data = data;
            DataVersion = dataVersion;
            Users = users;
        }

        /// <summary>
        /// This overload sets only UploadId, Data and ContainerSas; DataVersion and Users keep
        /// whatever they held, and containerSas is stored even if it is null.
        /// </summary>
        public void SetProperties(Guid uploadId, Data data, string containerSas)
        {
            if (uploadId == Guid.Empty) { throw new ArgumentNullException("uploadId"); }
            if (data == null) { throw new ArgumentNullException("data"); }

            UploadId = uploadId;
            Data = data;
            ContainerSas = containerSas;
        }

        public Guid UploadId { get; set; }
        public string ContainerSas { get; set; }
        public Data Data { get; set; }
        public DataVersion DataVersion { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
