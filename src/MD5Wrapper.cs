/*
 * Hashes a string by encoding it as UTF-8, running MD5 over the bytes and returning the 16-byte
 * digest as 32 lowercase hex characters.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// class to do md5 hash
/// </summary>
[NotConverted]
public static class MD5Wrapper
{
  /// <summary>
  /// Set up to hash non-sensitive stuff. Do not use with real user data. It is NOT
  /// SAFE. There is no salt. It is very easy to break.
  /// </summary>
  public static string Md5Sum(string strToEncrypt)
  {
    UTF8Encoding ue = new UTF8Encoding();
    byte[] bytes = ue.GetBytes(strToEncrypt);

    // hash bytes
    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
    byte[] hashBytes = md5.ComputeHash(bytes);

    // Convert the hashed bytes to a string (base 16)
    string hashString = string.Empty;

    for (int i = 0; i < hashBytes.Length; i++)
    {
      // Each byte becomes two hex digits; PadLeft keeps the leading zero, so 0x0a gives "0a" and
      // not "a", and every byte takes exactly two characters.
      hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
    }

    return hashString.PadLeft(32, '0');
  }
}
