/*
 * Paged list request for data items, with a DataType filter that starts as an empty string.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class ListDataQuery : ListQuery, IListDataQuery
    {
        public ListDataQuery()
        {
            DataType = string.Empty;
        }

        public ListDataQuery(string command, int skip, int take, Guid id) : base(command, skip, take, id)
        {
            DataType = string.Empty;
        }

        /// <summary>
        /// Looking up one item by id fixes the page at skip 0 and take 1, so the page spans a
        /// single entry.
        /// </summary>
        public ListDataQuery(string command, Guid dataId, Guid id) : base(command, 0, 1, id)
        {
            if(dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }

            DataType = string.Empty;
            DataId = dataId;
        }

        public string DataType { get; set; }

        public Guid DataId { get; set; }
    }
}
