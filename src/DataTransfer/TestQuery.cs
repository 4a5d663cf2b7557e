/*
 * Request carrying a test message, which the full constructor requires to be non-null and not
 * blank.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class TestQuery : Query, ITestQuery
    {
        public TestQuery()
        {
        }

        public TestQuery(string command, string testMessage, Guid id) : base(command, id)
        {
            if(string.IsNullOrWhiteSpace(testMessage)) { throw new ArgumentNullException("testMessage"); }

            TestMessage = testMessage;
        }

        public string TestMessage { get; set; }
    }
}
