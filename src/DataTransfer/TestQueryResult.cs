/*
 * Reply that adds only a ResponseMessage string to QueryResult.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public class TestQueryResult : QueryResult, ITestQueryResult
    {
        public TestQueryResult()
        {
        }

        public string ResponseMessage { get; set; }
    }
}
