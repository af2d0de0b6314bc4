/*
 * The local twin of ServerData.Messages: the messages kept back for later, each one packed bytes.
 */
using System;
using System.Collections.Generic;

namespace ParseModule.LocalData
{
    [Serializable]
    public class Messages
    {
        public List<byte[]> Bytes;

        /// <summary>
        /// Changes made since the last server save.
        /// </summary>
        public int Changes;
    }
}
