/*
 * Adds no members to QueryResult; the base fields, such as Success, carry the reply.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public class StatusInfoQueryResult : QueryResult, IStatusInfoQueryResult
    {
        public StatusInfoQueryResult()
        {
        }
    }
}
