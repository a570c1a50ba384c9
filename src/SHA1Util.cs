/*
 * Hashes a string's UTF-8 bytes with SHA-1 or SHA-512 and returns the digest as lowercase hex
 * text. Both hash methods share HexStringFromBytes.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
 
public static class SHA1Util {
    /// <summary>
    /// Gets the SHA1 hash digest of the given UTF8-encoded string.
    /// </summary>
    public static string SHA1HashStringForUTF8String(string s) {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
 
        var sha1 = SHA1.Create();
        byte[] hashBytes = sha1.ComputeHash(bytes);
 
        return HexStringFromBytes(hashBytes);
    }

    /// <summary>
    /// Gets the SHA512 hash digest of the given UTF8-encoded string.
    /// </summary>
    public static string SHA512HashStringForUTF8String(string s) {
        byte[] bytes = Encoding.UTF8.GetBytes(s);

        var sha512 = SHA512.Create();
        byte[] hashBytes = sha512.ComputeHash(bytes);

        return HexStringFromBytes(hashBytes);
    }

    /// <summary>
    /// Each byte becomes exactly two lowercase hex digits, so byte 10 gives "0a" and a 20-byte
    /// SHA-1 digest gives 40 characters.
    /// </summary>
    public static string HexStringFromBytes(byte[] bytes) {
        var sb = new StringBuilder();
        foreach (byte b in bytes) {
            var hex = b.ToString("x2");
            sb.Append(hex);
        }
        return sb.ToString();
    }
}
