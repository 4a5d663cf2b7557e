using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for containing the result of a service test.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IStartTestResult : IResult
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
    }
}
