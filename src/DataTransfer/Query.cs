/*
 * Abstract base for client requests sent as Messages, recording a command, the constructing
 * machine's name, a client message id and a string parameter dictionary. The constructor that
 * takes a command requires it to be non-blank and the id to be non-empty.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public abstract class Query : Message, IQuery
    {
        protected Query()
        {
            ClientMessageId = Id;
            // MachineName is read when the object is built, so it names the machine that created
            // the query.
            ClientMachineName = Environment.MachineName;
            Parameters = new Dictionary<string, string>();
        }

        protected Query(string command, Guid id)
        {
            if(string.IsNullOrWhiteSpace(command)) { throw new ArgumentNullException("command"); }
            if(id == Guid.Empty) { throw new ArgumentNullException("id"); }

            Id = id;
            Command = command;
            // This has to follow the assignment of Id so that ClientMessageId copies the caller's
            // id rather than an earlier value.
            ClientMessageId = Id;
            ClientMachineName = Environment.MachineName;
            Parameters = new Dictionary<string, string>();
        }

        public Guid CurrentUserId { get; set; }
        
        public string ClientMachineName { get; set; }
        
        public string ClientVersion { get; set; }
        
        public Guid ClientProcessId { get; set; }
        
        public Guid ClientMessageId { get; set; }
        
        public string CommandArgument { get; set; }
        
        public Dictionary<string, string> Parameters { get; set; }
    }
}
