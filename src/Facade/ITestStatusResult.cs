using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for containing the status a service test.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
    public interface ITestStatusResult : IResult
    {
        /// <summary>
        /// Gets or sets the identifier of the test.
        /// </summary>
        Guid TestId { get; set; }

        /// <summary>
        /// Gets or sets the name of the test.
        /// </summary>
        string TestName { get; set; }

        /// <summary>
        /// Gets or sets the test description.
        /// </summary>
        string TestDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is running].
        /// </summary>
        bool IsRunning { get; set; }

        /// <summary>
        /// Gets or sets the test start time in UTC.
        /// </summary>
        DateTime StartTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets the test stop time in UTC.
        /// </summary>
        DateTime StopTimeUtc { get; set; }


        /// <summary>
        /// Gets or sets the remaining test time in UTC.
        /// </summary>
        TimeSpan TestTimeRemaining { get; set; }

        /// <summary>
        /// Gets or sets the errors count from the test case execution.
        /// </summary>
        /// <value>The errors count </value>
        int ErrorsCount { get; set; }

        /// <summary>
        /// Gets or sets the warnings count from the test case execution.
        /// </summary>
        /// <value>The warnings count </value>
        int WarningsCount { get; set; }

        /// <summary>
        /// Gets or sets the test results data string.
        /// </summary>
        /// <value>The test results in XML format.</value>
        string TestResults { get; set; }
    }
}
