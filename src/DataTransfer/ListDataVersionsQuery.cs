/*
 * Request for the versions of one data item, either as a page or as a single version by id. No
 * constructor sets the baseline and target ids or numbers; they have to be assigned separately.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class ListDataVersionsQuery : ListQuery, IListDataVersionsQuery
    {
        public ListDataVersionsQuery()
        {
        }

        public ListDataVersionsQuery(string command, Guid dataId, int skip, int take, Guid id) : base (command, skip, take, id)
        {
            if(dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }
            DataId = dataId;
        }

        /// <summary>
        /// The single-version form pins skip at 0 and take at 1, and it requires both DataId and
        /// DataVersionId to be non-empty.
        /// </summary>
        public ListDataVersionsQuery(string command, Guid dataId, Guid dataVersionId, Guid id) : base(command, 0, 1, id)
        {
            if(dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }
            if(dataVersionId == Guid.Empty) { throw new ArgumentNullException("dataVersionId"); }
            DataId = dataId;
            DataVersionId = dataVersionId;
        }

        public Guid DataId { get; set; }

        public Guid DataVersionId { get; set; }

        public Guid BaselineDataVersionId { get; set; }
        public Guid TargetDataVersionId { get; set; }
        public int BaselineDataVersionNumber { get; set; }
        public int TargetDataVersionNumber { get; set; }
    }
}
