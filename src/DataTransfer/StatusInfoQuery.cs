/*
 * Request carrying a status message, which the full constructor requires to be non-null and not
 * blank.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class StatusInfoQuery : Query, IStatusInfoQuery
    {
        public StatusInfoQuery()
        {
        }

        public StatusInfoQuery(string command, string statusMessage, Guid id) : base(command, id)
        {
            if(string.IsNullOrWhiteSpace(statusMessage)) { throw new ArgumentNullException("statusMessage"); }

            StatusMessage = statusMessage;
        }

        public string StatusMessage { get; set; }
    }
}
