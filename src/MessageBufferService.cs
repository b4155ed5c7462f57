using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Keeps the failure messages of a view model's automation commands, by the view model's
    /// DataId, until the command has read them into its result and cleared them.
    /// </summary>
    public static class MessageBufferService
    {
        private static readonly Dictionary<Guid, List<string>> _messages = new Dictionary<Guid, List<string>>();
        private static readonly object _lock = new object();

        /// <summary>
        /// Adds a message to the buffer of that id.
        /// </summary>
        public static void InsertMessage(Guid id, string message)
        {
            lock (_lock)
            {
                List<string> messages;
                if (!_messages.TryGetValue(id, out messages))
                {
                    messages = new List<string>();
                    _messages.Add(id, messages);
                }
                messages.Add(message);
            }
        }

        /// <summary>
        /// A copy of the messages of that id, in the order they came; empty when there are none.
        /// </summary>
        public static List<string> GetMessage(Guid id)
        {
            lock (_lock)
            {
                List<string> messages;
                return _messages.TryGetValue(id, out messages) ? new List<string>(messages) : new List<string>();
            }
        }

        /// <summary>
        /// Empties the buffer of that id.
        /// </summary>
        public static void ClearMessage(Guid id)
        {
            lock (_lock)
            {
                _messages.Remove(id);
            }
        }
    }
}
