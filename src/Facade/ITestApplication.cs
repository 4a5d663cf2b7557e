using System;
using System.Threading.Tasks;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for test application.
    /// </summary>
    public interface ITestApplication
    {
        /// <summary>
        /// Starts the test asynchronous.
        /// </summary>
        /// <param name="testId">The test identifier.</param>
        /// <param name="testName">Name of the test.</param>
        /// <param name="testDuration">Duration of the test.</param>
        /// <param name="testSleep">The test sleep.</param>
        /// <returns>The result of starting the test.</returns>
        Task<IStartTestResult> StartTestAsync(Guid testId, string testName, TimeSpan testDuration, TimeSpan testSleep);
    }
}
