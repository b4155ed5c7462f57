using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Writes the result of an automation command as JSON text.
    /// </summary>
    public static class JsonResultStringCreator
    {
        /// <summary>
        /// The result as {"Result": success, "Message": the last of the messages}; the message is
        /// empty when there are none. On success the last message is what the command made (such
        /// as the new assay's id); on failure the last reason it gave.
        /// </summary>
        public static string ResultLastString(bool success, List<string> messages)
        {
            string last = messages == null || messages.Count == 0 ? string.Empty : messages[messages.Count - 1];
            JsonObject result = new JsonObject
            {
                ["Result"] = success,
                ["Message"] = last
            };
            return result.ToJsonString();
        }
    }
}
