using System;
using System.Collections.Generic;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a list of managed Data objects.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.ICollection{DataSharing.Facade.Data}" />
    public interface IDataList : ICollection<Data>
    {
        /// <summary>
        /// Appends the data query result to this list.
        /// </summary>
        /// <param name="queryResult">The query result.</param>
        void Append(IListDataQueryResult queryResult);

        /// <summary>
        /// Appends the specified list of data objects along with its user mappings to this list.
        /// </summary>
        /// <param name="dataList">The data list.</param>
        /// <param name="users">The users collection.</param>
        void Append(List<DataTransfer.Data> dataList, IDictionary<Guid, DataTransfer.User> users);
    }
}
