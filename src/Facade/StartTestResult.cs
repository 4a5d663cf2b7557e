/*
 * The result of starting a test. The test id is required and must not be empty, while the result
 * itself always gets a fresh id. Name, timing and running state are plain settable fields.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class StartTestResult : Result, IStartTestResult
    {
        public StartTestResult(Guid testId) : base(Guid.NewGuid())
        {
            if (testId == Guid.Empty)
            {
                throw new ArgumentNullException("testId");
            }
            TestId = testId;
        }

        public Guid TestId { get; set; }
        public string TestName { get; set; }
        public string TestDescription { get; set; }

        public bool IsRunning { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public DateTime StopTimeUtc { get; set; }
        public TimeSpan TestTimeRemaining { get; set; }
    }
}
