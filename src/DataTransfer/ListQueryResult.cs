/*
 * Abstract base shared by the paged result types; it adds no members.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public abstract class ListQueryResult : QueryResult, IListQueryResult
    {
        protected ListQueryResult()
        {
        }
    }
}
