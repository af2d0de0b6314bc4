/*
 * Text and byte serialization; the byte forms take a secure flag, which defaults off when
 * deserializing.
 */
namespace Serialization
{
    public interface ISerialize
    {
        string Serialize(object obj);
        byte[] Serialize(object obj, bool secure);
        T Deserialize<T>(string file);
        T Deserialize<T>(byte[] bytes, bool secure = false);
    }
}
