/*
 * Implements IFile on Unity PlayerPrefs, using each fileName as a key. Strings are stored as they
 * are, byte arrays as UTF-8 text, and reads convert back. A file exists when its key is present,
 * and nothing goes to a folder, hence the empty prefix.
 */
using UnityEngine;
using System;
using Serialization;

/// <summary>
/// This stores serialized data in PlayerPrefs.
/// </summary>
public class PlayerPrefsWrapper : Serialization.IFile
{
	public PlayerPrefsWrapper() {

	}

    public void WriteToDisk(string file, string fileName, string customPath = "")
    {
        PlayerPrefs.SetString(fileName, file);
    }

    public void WriteToDisk(byte[] file, string fileName, string customPath = "")
    {
        // Only bytes that hold valid UTF-8 come back unchanged; other sequences are replaced when
        // decoded.
        PlayerPrefs.SetString(fileName, StringFromBytes(file));
    }

    /// <summary>
    /// T must be exactly string or byte[]: string returns the stored text, and byte[] re-encodes it
    /// as UTF-8.
    /// </summary>
    public T ReadFromDisk<T>(string fileName, string customPath = "") where T : class
    {
        if (typeof(T) == typeof(string))
        {
            return PlayerPrefs.GetString(fileName) as T;
        }
        else if (typeof(T) == typeof(byte[]))
        {
            return ByteFromString(PlayerPrefs.GetString(fileName)) as T;
        }
        else
        {
            throw new Exception("Invalid retrieval type, can only return byte[] or string");
        }
    }

    public string GetSaveLocationPrefix()
    {
        return string.Empty;
    }

    public bool CheckFileExists(string fileName, string customPath = "")
    {
        return PlayerPrefs.HasKey(fileName);
    }

    private byte[] ByteFromString(string input)
    {
        return System.Text.Encoding.UTF8.GetBytes(input);
    }

    private string StringFromBytes(byte[] bytes)
    {
        return System.Text.Encoding.UTF8.GetString(bytes);
    }
}
