using UnityEngine;
using System.Collections.Generic;

using Serialization;

/// <summary>
/// This utility class handles the serialization and IO utilities for serializing and saving C# objects
/// </summary>
public static class FileIO
{

    static ISerialize _serializerInterface;
    static IFile _fileInterface;

    static ISerialize SerializerInterface
    {
        get
        {
            if (_serializerInterface == null)
                _serializerInterface = new JsonPackWrapper();
            return _serializerInterface;
        }
    }

    static IFile FileInterface
    {
        get
        {
            if (_fileInterface == null)
                _fileInterface = new SystemIoWrapper();
            return _fileInterface;
        }
    }

    /// <summary>
    ///  serializes an object into "JSON" text file
    /// </summary>
    /// <param name="obj"> object to serialize </param>
    /// <returns> a string in JSON format that describes the state of the serialized object</returns>
    public static string Serialize(System.Object obj)
    {
        return SerializerInterface.Serialize(obj);
    }

    /// <summary>
    ///  serializes an object into a byte array
    /// </summary>
    /// <param name="obj"> object to serialize </param>
    /// <returns> the bytes that describe the state of the serialized object</returns>
    public static byte[] Serialize(System.Object obj, bool secure)
    {
        return SerializerInterface.Serialize(obj, secure);
    }

    /// <summary>
    /// converts a list of objects into a list of "JSON" text files
    /// </summary>
    /// <param name="objs"> a list of objects to serialize into JSON text files</param>
    /// <returns> a list of JSON text files </returns>
    public static List<string> SerializeList<T>(List<T> objs)
    {
        List<string> list = new List<string>();

        for (int i = 0; i < objs.Count; i++)
        {
            list.Add(Serialize(objs[i]));
        }
        return list;
    }

    /// <summary>
    /// converts a list of objects into a list of byte arrays
    /// </summary>
    /// <param name="objs"> a list of objects to serialize</param>
    /// <returns> a list of serialized byte arrays </returns>
    public static List<byte[]> SerializeList<T>(List<T> objs, bool secure)
    {
        List<byte[]> list = new List<byte[]>();

        for (int i = 0; i < objs.Count; i++)
        {
            list.Add(Serialize(objs[i], secure));
        }
        return list;
    }

    /// <summary>
    /// converts a JSON text file into its equivalent C# object
    /// </summary>
    /// <param name="file"> a JSON serialized version of the given object type that the user wishes to deserialize </param>
    /// <typeparam name="T"> the object type that the user wishes to deserialize </typeparam>
    public static T Deserialize<T>(string file)
    {
        return SerializerInterface.Deserialize<T>(file);
    }

    /// <summary>
    /// converts serialized bytes into their equivalent C# object
    /// </summary>
    /// <param name="bytes"> a serialized version of the given object type that the user wishes to deserialize </param>
    /// <typeparam name="T"> the object type that the user wishes to deserialize </typeparam>
    public static T Deserialize<T>(byte[] bytes, bool secure)
    {
        return SerializerInterface.Deserialize<T>(bytes, secure);
    }

    /// <summary>
    /// Deserializes a list of "JSON" serialized objects that have not yet deserialized
    /// </summary>
    public static List<T> DeserializeList<T>(List<string> files)
    {
        List<T> list = new List<T>();

        for (int i = 0; i < files.Count; i++)
        {
            list.Add(Deserialize<T>(files[i]));
        }

        return list;
    }

    /// <summary>
    /// Deserializes a list of serialized objects that have not yet deserialized
    /// </summary>
    public static List<T> DeserializeList<T>(List<byte[]> bytes, bool secure)
    {
        List<T> list = new List<T>();

        for (int i = 0; i < bytes.Count; i++)
        {
            list.Add(Deserialize<T>(bytes[i], secure));
        }

        return list;
    }

    /// <summary>
    /// saves a string to a text file on the disk
    /// </summary>
    /// <param name="file"> a serialized string </param>
    /// <param name="fileName"> the file name the user wants to give the object on disk </param>
    /// <param name="customPath"> the user may pass a custom path to the file, defaults to application.persistentDataPath </param>
    public static void WriteToDisk(string file, string fileName, string customPath = "")
    {
        FileInterface.WriteToDisk(file, fileName, customPath);
    }

    /// <summary>
    /// saves a byte array to a file on the disk
    /// </summary>
    /// <param name="file"> serialized bytes </param>
    /// <param name="fileName"> the file name the user wants to give the object on disk </param>
    /// <param name="customPath"> the user may pass a custom path to the file, defaults to application.persistentDataPath </param>
    public static void WriteToDisk(byte[] file, string fileName, string customPath = "")
    {
        FileInterface.WriteToDisk(file, fileName, customPath);
    }

    /// <summary>
    /// reads a serialized object in string or byte[] format from disk
    /// </summary>
    /// <param name="fileName"> the file name the user wants to load from disk </param>
    /// <param name="customPath"> the user may pass a custom path to the file, defaults to application.persistentDataPath </param>
    public static T ReadFromDisk<T>(string fileName, string customPath = "") where T : class
    {
        return FileInterface.ReadFromDisk<T>(fileName, customPath);
    }

    /// <summary>
    /// The path prefix to the persistent data cache of the device
    /// </summary>
    public static string GetSaveLocationPrefix()
    {
        return FileInterface.GetSaveLocationPrefix();
    }

    /// <summary>
    /// Checks for the existence of a file with the given name
    /// </summary>
    /// <param name="fileName">the name of the file</param>
    /// <param name="customPath">the custom path where the file can be found, leave empty to search persistent data path</param>
    /// <returns>true if the file is found, false if not</returns>
    public static bool FileExists(string fileName, string customPath = "")
    {
        return FileInterface.CheckFileExists(fileName, customPath);
    }
}
