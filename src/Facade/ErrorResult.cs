/*
 * Describes a failure on one object: an integer error code, the object's type and id, a message,
 * and who reported it and when (time, user id, names, email). All values are set only within the
 * assembly.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class ErrorResult : BaseObject, IErrorResult
    {
        internal ErrorResult(Guid id)
            : base(id)
        {
        }

        public int ErrorCode { get; internal set; }

        public ObjectType ObjectType { get; internal set; }

        public Guid ObjectId { get; internal set; }

        public DateTime InfoTimeUtc { get; internal set; }

        public Guid InfoUserId { get; internal set; }

        public string InfoUserFirstName { get; internal set; }

        public string InfoUserLastName { get; internal set; }

        public string InfoUserEmail { get; internal set; }

        public string ErrorMessage { get; internal set; }
    }
}
