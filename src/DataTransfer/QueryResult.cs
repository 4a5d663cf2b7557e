/*
 * Abstract base for replies. Success starts as true, so a result reports success unless something
 * sets it to false; the constructor leaves ErrorResult unassigned.
 */
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public abstract class QueryResult : Message, IQueryResult
    {
        protected QueryResult()
        {
            Success = true;
            Parameters = new Dictionary<string, string>();
        }

        public bool Success { get; set; }
        
        public ErrorResult ErrorResult { get; set; }
        
        public string ServiceVersion { get; set; }
        
        public int ServiceInstanceNumber { get; set; }
        
        public string AdditionalInfo { get; set; }
        
        public Dictionary<string, string> Parameters { get; set; }
    }
}
