/*
 * Facade view of a data item in which type, company, tags, delete and authorization details,
 * access level and the deleted flag are get-only. CompanyName and BlobStorage can also be set, and
 * expiry is a DateTime.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    public interface IData : INamedObject, IHistoryObject, IBaseObject
    {
        string DataType { get; }

        Guid CompanyId { get; }

        string CompanyName { set; get; }

        IDictionary<string, string> Tags { get; }

        IOperationInfo DeleteInfo { get; }

        IOperationInfo AuthorizationInfo { get; }

        DateTime AccessExpirationTimeUtc { get; }

        AccessLevel AccessLevel { get; }

        bool IsDeleted { get; }

        IBlobStorage BlobStorage { get; set; }
    }
}
