/*
 * Request naming a test by a required non-empty TestId, with a name and with duration and sleep
 * times in ticks, all set through properties.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class TestAppQuery : Query, ITestAppQuery
    {
        public TestAppQuery()
        { 
        }

        public TestAppQuery(string command, Guid testId, Guid id) : base(command, id)
        {
            if(testId == Guid.Empty) { throw new ArgumentNullException("testId"); }

            TestId = testId;
        }

        public Guid TestId { get; set; }
        public string TestName { get; set; }
        public long TestDurationTicks { get; set; }
        public long TestSleepTicks { get; set; }
    }
}
