/*
 * Request that sends the client version and a domain facade info string along with the command.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class UserSessionStartQuery : Query, IUserSessionStartQuery
    {
        public UserSessionStartQuery()
        {
        }

        public UserSessionStartQuery(string command, Version clientVersion, string domainFacadeInfo, Guid id) : base(command, id)
        {
            if(clientVersion == null) { throw new ArgumentNullException("clientVersion"); }
            if(string.IsNullOrWhiteSpace(domainFacadeInfo)) { throw new ArgumentNullException("domainFacadeInfo"); }

            // The version is stored as text in Query's ClientVersion, using Version.ToString; for
            // example, new Version(2, 1) becomes "2.1".
            ClientVersion = clientVersion.ToString();
            DomainFacadeInfo = domainFacadeInfo;
        }

        public string DomainFacadeInfo { get; set; }
    }
}
