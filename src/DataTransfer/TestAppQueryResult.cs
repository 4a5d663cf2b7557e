/*
 * Reply describing one test run: its id, name and description, a running flag, start, stop and
 * remaining times in ticks, error and warning counts, and a results string.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public class TestAppQueryResult : QueryResult, ITestAppQueryResult
    {
        public TestAppQueryResult()
        {
        }

        public System.Guid TestId { get; set; }
        public string TestName { get; set; }
        public string TestDescription { get; set; }
        public long TestTimeRemainingTicks { get; set; }
        public bool IsRunning { get; set; }
        public long StartTimeUtcTicks { get; set; }
        public long StopTimeUtcTicks { get; set; }
        public int ErrorsCount { get; set; }
        public int WarningsCount { get; set; }
        public string TestResults { get; set; }
    }
}
