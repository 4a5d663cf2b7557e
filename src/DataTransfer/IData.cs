/*
 * Carries a shared data item across the transfer layer. The inherited interfaces supply name and
 * history, and this one adds type, company, tags, delete and authorization details, access level
 * and an alternative blob storage.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IData : INamedObject, IHistoryObject, IDatabaseObject, IBaseObject
    {
        string DataType { get; set; }

        Guid CompanyId { get; set; }

        string CompanyName { get; set; }

        Dictionary<string, string> Tags { get; set; }

        OperationInfo DeleteInfo { get; set; }

        OperationInfo AuthorizationInfo { get; set; }

        long AccessExpirationTimeUtcTicks { get; set; }

        AccessLevel AccessLevel { get; set; }

        bool IsDeleted { get; set; }

        BlobStorage AlternativeBlobStorage { get; set; }
    }
}
