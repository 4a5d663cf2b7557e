namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Info for an operation executed to a db object
    /// </summary>
    public class OperationInfo : BaseObject, IOperationInfo
    {
        /// <summary>
        /// Constructs an OperationInfo
        /// </summary>
        public OperationInfo()
        {
        }

        /// <summary>
        /// Constructs an OperationInfo
        /// </summary>
        /// <param name="timeUtcTicks">Operation UTC time in ticks</param>
        /// <param name="userId">User ID</param>
        public OperationInfo(long timeUtcTicks, Guid userId)
        {
            // This overload does not pass an id to the base class, so the base keeps whatever
            // default its parameterless constructor gives. Time is in UTC ticks, for example
            // DateTime.UtcNow.Ticks.
            this.TimeUtcTicks = timeUtcTicks;
            this.UserId = userId;
        }

        /// <summary>
        /// Constructs an OperationInfo
        /// </summary>
        /// <param name="timeUtcTicks">Operation UTC time in ticks</param>
        /// <param name="userId">User ID</param>
        /// <param name="id">ID</param>
        public OperationInfo(long timeUtcTicks, Guid userId, Guid id) : base(id)
        {
            // Neither overload checks its values, so a zero time or an empty user ID is accepted
            // as given.
            this.TimeUtcTicks = timeUtcTicks;
            this.UserId = userId;
        }

        /// <summary>
        /// User ID
        /// </summary>
        public Guid UserId { get; set; }
        /// <summary>
        /// Operation UTC time in ticks
        /// </summary>
        public long TimeUtcTicks { get; set; }
    }
}
