/*
 * Lists the versions of one data item. A single version, a baseline and a target can each be given
 * by Guid, and the baseline and target also by number.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListDataVersionsQuery : IListQuery, IQuery, IMessage
    {
        Guid DataId { get; set; }

        Guid DataVersionId { get; set; }

        Guid BaselineDataVersionId { get; set; }

        Guid TargetDataVersionId { get; set; }

        int BaselineDataVersionNumber { get; set; }

        int TargetDataVersionNumber { get; set; }
    }
}
