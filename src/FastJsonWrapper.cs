/*
 * Adapts FastJson to ISerialize. The string calls go straight to FastJson, while the byte
 * overloads wrap them: JSON text is encoded as UTF-8 on the way out and decoded back to text
 * before parsing on the way in.
 */
using System;
using System.Xml.Serialization;
using System.Text;

/// <summary>
/// This utility class just wraps FastJson functionality in the unifying ISerialize interface
/// </summary>
public class FastJsonWrapper : Serialization.ISerialize
{
    public FastJsonWrapper()
    {
        
    }
    public string Serialize(System.Object obj)
    {
        return FastJson.Serialize(obj);
    }

    public byte[] Serialize(System.Object obj, bool secure)
    {
        string result = Serialize(obj);
        return ByteFromString(result);
    }

    public T Deserialize<T>(string file)
    {
        return FastJson.Deserialize<T>(file);
    }

    public T Deserialize<T>(byte[] bytes, bool secure = false)
    {
        // The bytes must be UTF-8 JSON, as produced by Serialize(obj, secure) in this class.
        string result = StringFromBytes(bytes);
        return Deserialize<T>(result);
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
