using System.Collections.Generic;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a list of data version objects.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.ICollection{DataSharing.Facade.DataVersion}" />
    public interface IDataVersionList : ICollection<IDataVersion>
    {
        /// <summary>
        /// Appends the query result to this list.
        /// </summary>
        /// <param name="queryResult">The query result.</param>
        void Append(IListDataVersionsQueryResult queryResult);
    }
}
