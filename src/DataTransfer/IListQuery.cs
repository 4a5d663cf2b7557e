/*
 * Base for paged queries: a tag filter string plus Skip and Take counts.
 */
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListQuery : IQuery, IMessage
    {
        string TagFilter { get; set; }

        int Skip { get; set; }

        int Take { get; set; }
    }
}
