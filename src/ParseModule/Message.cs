/*
 * A message between players, sent through the server as FastJson text: its type names the
 * MessageLogic that handles it ("Life", "LifeRequest", "Challenge", ...), the sender is set by
 * SocialConduit when it is sent, and the payload carries the type's data (a serialized LevelData
 * for a challenge, a product id for support).
 */
#region
using System;
#endregion

namespace ParseModule {
    [Serializable]
    public class Message {
        public string type;
        public string senderId;
        public string payload;

        /// <summary> An empty message, for the deserializer. </summary>
        public Message() {
        }

        /// <summary> A message of the given type with no payload. </summary>
        /// <param name="type"> Key into MessageTypes.Messages. </param>
        public Message(string type) : this(type, string.Empty) {
        }

        /// <summary> A message of the given type carrying data. </summary>
        /// <param name="type"> Key into MessageTypes.Messages. </param>
        /// <param name="payload"> The type's data. </param>
        public Message(string type, string payload) {
            this.type = type;
            this.payload = payload;
        }
    }
}
