namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Error result
    /// </summary>
    public class ErrorResult : BaseObject, IErrorResult
    {
        /// <summary>
        /// Constructs an ErrorResult
        /// </summary>
        public ErrorResult() 
        {
        }

        /// <summary>
        /// Constructs an ErrorResult
        /// </summary>
        /// <param name="id">ID</param>
        public ErrorResult(Guid id) : base(id) 
        {
        }

        /// <summary>
        /// Error code
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
