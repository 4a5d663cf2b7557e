/*
 * A base for operation results. Both constructors mark success with an empty message, so a failure
 * must be set explicitly. ErrorCode and MessageId keep their default values until assigned.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class Result : BaseObject, IResult
    {
        public Result()
        {
            Success = true;
            ErrorMessage = string.Empty;
        }

        internal Result(Guid id)
            : base(id)
        {
            Success = true;
            ErrorMessage = string.Empty;
        }

        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public ResultErrorCode ErrorCode { get; set; }
        public Guid MessageId { get; set; }
    }
}
