/*
 * Shape of the error attached to query results: an int code and a message.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public interface IErrorResult : IBaseObject
    {
        int ErrorCode { get; set; }

        string ErrorMessage { get; set; }
    }
}
