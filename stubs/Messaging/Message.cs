// Stand-in for the messaging library's message types: only the members this project uses.
namespace Tekla.Technology.Messaging
{
    using System;

    /// <summary>
    /// A message sent through the messaging library.
    /// </summary>
    public interface IMessage
    {
        Guid Id { get; set; }
        string Command { get; set; }
    }

    /// <summary>
    /// Base class of the messages.
    /// </summary>
    public class Message : IMessage
    {
        public Guid Id { get; set; }
        public string Command { get; set; }
    }
}
