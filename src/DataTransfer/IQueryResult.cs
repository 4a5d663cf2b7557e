/*
 * Base for reply messages: a success flag with an error result, the answering service's version
 * and instance number, extra info text and free string parameters.
 */
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IQueryResult : IMessage
    {
        bool Success { get; set; }

        ErrorResult ErrorResult { get; set; }

        string ServiceVersion { get; set; }

        int ServiceInstanceNumber { get; set; }
    
        string AdditionalInfo { get; set; }

        Dictionary<string, string> Parameters { get; set; }
    }
}
