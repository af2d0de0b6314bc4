using UnityEngine;
using System.IO;
using Serialization;

namespace Serialization
{
    public class SystemIoWrapper : IFile
    {
        // generate the path to our save depending on platform
        static string _saveLocationPrefix;

        public SystemIoWrapper()
        {

        }

        public void WriteToDisk(byte[] bytes, string fileName, string customPath = "")
        {
            var location = (customPath.Length > 0) ? customPath + "/" : GetSaveLocationPrefix();
            File.WriteAllBytes(location + fileName, bytes);
        }

        public void WriteToDisk(string str, string fileName, string customPath = "")
        {
            var location = (customPath.Length > 0) ? customPath + "/" : GetSaveLocationPrefix();
            File.WriteAllText(location + fileName, str);
        }

        public T ReadFromDisk<T>(string fileName, string customPath = "") where T : class
        {
            if (typeof(T) == typeof(string))
            {
                return ReadStringFromDisk(fileName, customPath) as T;
            }
            else
            {
                return ReadBytesFromDisk(fileName, customPath) as T;
            }
        }

        string ReadStringFromDisk(string fileName, string customPath = "")
        {
            var location = (customPath.Length > 0) ? customPath + "/" : GetSaveLocationPrefix();
            return File.ReadAllText(location + fileName);
        }

        byte[] ReadBytesFromDisk(string fileName, string customPath = "")
        {
            var location = (customPath.Length > 0) ? customPath + "/" : GetSaveLocationPrefix();
            return File.ReadAllBytes(location + fileName);
        }

        /// <summary>
        /// The path prefix to the persistent data cache of the device
        /// </summary>
        public string GetSaveLocationPrefix()
        {
            if (string.IsNullOrEmpty(_saveLocationPrefix))
            {
                _saveLocationPrefix = Application.persistentDataPath + "/";
            }
            return _saveLocationPrefix;
        }

        /// <summary>
        /// Checks for the existence of a file with the given name
        /// </summary>
        /// <param name="fileName">the name of the file</param>
        /// <param name="customPath">the custom path where the file can be found, leave empty to search persistent data path</param>
        /// <returns>true if the file is found, false if not</returns>
        public bool CheckFileExists(string fileName, string customPath = "")
        {
            var location = (customPath.Length > 0) ? customPath + "/" : GetSaveLocationPrefix();
            return File.Exists(location + fileName);
        }
    }
}
