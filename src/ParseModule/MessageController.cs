/*
 * Reads, sends and clears the local user's messages, using server cloud calls keyed by the local
 * user's username for incoming messages and by recipients' social network ids for outgoing ones.
 * Fetched messages arrive as a list of strings and are deserialized into Message objects, while
 * the local Messages store holds serialized bytes. Each local change increments Messages.Changes
 * before UserController.Save is asked to persist it.
 */
#region
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace ParseModule {
    public static class MessageController {
        /// <summary>
        /// Reads through to UserController.LocalUser on every access, so it always reflects
        /// whichever user is currently loaded.
        /// </summary>
        public static ParseModule.LocalData.Messages Messages {
            get { return UserController.LocalUser.Messages; }
        }

        public static void FetchMessages(Action<List<Message>> callback) {
            // When the server is unreachable no call is made, and the callback runs at once with
            // an empty list.
            if (Reachability.IsServerReachable) {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                    Debug.Log("MessageController : FetchMessages() - Internet connection detected, fetching messages.");
                }
                var dictionary = new Dictionary<string, object> {
                    {"Class", "User"},
                    {"Key", "username"},
                    {"Value", UserController.LocalUser.Username}
                };

                Server.CloudCall("fetchMessages", dictionary, (ServerResult<IList<string>> result) => {
                    List<Message> messages;

                    if (result.isSuccessful) {
                        // Messages were successfully fetched from server.
                        if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                            Debug.Log("MessageController : FetchMessages() - Success.");
                        }

                        // The payload is copied into a new List because DeserializeList takes a
                        // List<string> rather than an IList.
                        messages = FileIO.DeserializeList<Message>(new List<string>(result.payload));
                    } else {
                        // Messages failed to fetch, no messages to receive or error.
                        if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning)) {
                            Debug.LogWarning("MessageController : FetchMessages() - Failed with " + result.error);
                        }
                        // A failed fetch also yields an empty list, so callers get the same shape
                        // whether or not the server call worked.
                        messages = new List<Message>();
                    }

                    callback(messages);
                });
            } else {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning)) {
                    Debug.LogWarning("MessageController : FetchMessages() - No internet connection, cannot fetch messages.");
                }
                callback(new List<Message>());
            }
        }

        public static void SendMessage(Message message, List<string> recipients, Action callback) {
            var dictionary = new Dictionary<string, object> {
                {"Class", "User"},
                {"Key", "socialNetworkId"},
                {"Value", recipients},
                {"Message", FileIO.Serialize(message)}
            };

            // The result is not inspected; the callback runs whenever the server call reports
            // back.
            Server.CloudCall("sendMessage", dictionary, (ServerResult result) => {
                callback();
            });
        }

        public static void ClearMessages(Action callback = null) {
            // The whole byte list is replaced with a new empty one rather than cleared in place.
            Messages.Bytes = new List<byte[]>();
            Messages.Changes++;
            UserController.Save(callback, true);
        }

        public static void ReturnRetainedMessages(List<Message> messages, Action callback = null) {
            // The retained messages overwrite whatever bytes were stored before; nothing is
            // merged.
            var bytes = FileIO.SerializeList(messages, true);
            Messages.Bytes = bytes;
            Messages.Changes++;
            UserController.Save(callback);
        }

        public static void GetMessageCount(Action<int> callback) {
            var dictionary = new Dictionary<string, object> {
                {"Class", "User"},
                {"Key", "username"},
                {"Value", UserController.LocalUser.Username}
            };


            Server.CloudCall("fetchMessageCount", dictionary, (ServerResult<int> result) => {
                Debug.Log("GetMessageCount() - Success.");
                Debug.Log("GetMessageCount() - Message Count: " + result);
                callback(result.payload);
            });
        }
    }
}
