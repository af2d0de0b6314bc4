using UnityEngine;
using System;
using System.IO;
using MsgPack.Serialization;
using System.Xml.Serialization;
using System.Linq;
using MsgPack;

namespace Serialization
{
    /// <summary>
    /// This utility class serializes to JSON with FastJson and packs the JSON text with MessagePack
    /// </summary>
    public class JsonPackWrapper : ISerialize
    {
        public JsonPackWrapper()
        {
            
        }
        
        /// <summary>
        ///  serializes an object into "JSON" text file
        /// </summary>
        /// <param name="obj"> object to serialize </param>
        /// <returns> a string in JSON format that describes the state of the serialized object</returns>
        public string Serialize(System.Object obj)
        {
            return FastJson.Serialize(obj);
        }

        /// <summary>
        ///  serializes an object into MessagePack packed "JSON" bytes
        /// </summary>
        /// <param name="obj"> object to serialize </param>
        /// <returns> the packed bytes, scrambled when secure is set</returns>
        public byte[] Serialize(System.Object obj, bool secure)
        {
            string json = FastJson.Serialize(obj);
            byte[] bytes = SerializeBytes<string>(json);
            return secure ? ObfuscateBytes(bytes, true) : bytes;
        }

        /// <summary>
        /// converts packed "JSON" bytes into their equivalent C# object
        /// </summary>
        /// <param name="bytes"> a serialized version of the given object type that the user wishes to deserialize </param>
        /// <typeparam name="T"> the object type that the user wishes to deserialize </typeparam>
        public T Deserialize<T>(byte[] bytes, bool secure = false)
        {
            byte[] packed = secure ? ObfuscateBytes(bytes, false) : bytes;
            string json = DeserializeBytes<string>(packed);
            return FastJson.Deserialize<T>(json);
        }

        /// <summary>
        /// converts a JSON text file into its equivalent C# object
        /// </summary>
        /// <param name="file"> a JSON serialized version of the given object type that the user wishes to deserialize </param>
        /// <typeparam name="T"> the object type that the user wishes to deserialize </typeparam>
        public T Deserialize<T>(string file)
        {
            return FastJson.Deserialize<T>(file);
        }

        private byte[] SerializeBytes<T>(System.Object obj)
        {
            MessagePackSerializer<T> serializer = MessagePackSerializer.Get<T>();
            MemoryStream stream = new MemoryStream();
            serializer.Pack(stream, obj);
            return stream.ToArray();
        }

        private T DeserializeBytes<T>(byte[] bytes)
        {
            MessagePackSerializer<T> serializer = MessagePackSerializer.Get<T>();
            MemoryStream stream = new MemoryStream(bytes);
            return serializer.Unpack(stream);
        }

        private byte[] ObfuscateBytes(byte[] bytes, bool positiveRange)
        {
            byte[] obfuscated = bytes;

            UnityEngine.Random.seed = 1313;
            for (int i = 0; i < bytes.Length; i++)
            {
                int random = UnityEngine.Random.Range(0, 1000);
                if (positiveRange)
                    random *= -1;
                obfuscated[i] += (byte)random;
            }

            UnityEngine.Random.seed = (int)System.DateTime.UtcNow.Ticks;
            return obfuscated;
        }

    }
}
