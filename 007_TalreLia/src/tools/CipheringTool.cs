/*
 * Encrypts strings with AES and returns Base64, using either the platform-supplied key/IV pair or
 * a key/IV pair embedded as hex here. Decryption is offered only with the platform pair.
 * Aes.Create defaults to CBC mode with PKCS7 padding, and both directions rely on those defaults
 * matching.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using TalreLia.utils;

namespace TalreLia.tools;

public static class CipheringTool
{
    public static string CipherFromUniqueId(string stringToCipher)
    {
        var keyIv = PlatformDependant.CipheringIdKeyIv;
        return Cipher(stringToCipher, keyIv.first, keyIv.second);
    }

    public static string CipherFromTournamentKey(string stringToCipher)
    {
        return Cipher(stringToCipher, CreateSomeStuff(), CreateSomeOtherStuff());
    }

    private static byte[] CreateSomeStuff()
    {
        // Obfuscation at its finest (inspired from https://stackoverflow.com/a/546509)
        return StringToByteArray("<AES_KEY_HEX>");
    }

    private static byte[] CreateSomeOtherStuff()
    {
        // Obfuscation at its finest (inspired from https://stackoverflow.com/a/546509)
        return StringToByteArray("<AES_IV_HEX>");
    }

    /// <summary>
    /// Reads two hex digits at each even offset: "0AFF" becomes [0x0A, 0xFF]. An odd-length string
    /// makes the last Substring throw.
    /// </summary>
    private static byte[] StringToByteArray(string hex) {
        return Enumerable.Range(0, hex.Length)
            .Where(x => x % 2 == 0)
            .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
            .ToArray();
    }

    /// <summary>
    /// Disposing the writer before ToArray flushes the CryptoStream's final padded block; reading
    /// the buffer earlier would lose it. StreamWriter encodes as UTF-8 without a BOM.
    /// </summary>
    private static string Cipher(string stringToCipher, byte[] key, byte[] iv)
    {
        // from https://codereview.stackexchange.com/a/262199

        using (var algorithm = Aes.Create())
        {
            algorithm.Key = key;
            algorithm.IV = iv;

            var encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV);

            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                using (var swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(stringToCipher);
                }

                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }
    }

    /// <summary>
    /// Uses only the platform key/IV, so it reverses CipherFromUniqueId; text from
    /// CipherFromTournamentKey is not handled by this method.
    /// </summary>
    public static string Decrypt(string cipheredText)
    {
        // Create Aes object with the specified key and IV.
        using (Aes aesAlg = Aes.Create()) {
	        return Decrypt(aesAlg, cipheredText, PlatformDependant.CipheringIdKeyIv);
        }
    }

    /// <summary>
    /// Any failure, such as invalid Base64 or a wrong key causing a padding error, is logged and
    /// returns null instead of throwing.
    /// </summary>
    private static string Decrypt(Aes aesAlg, string cipheredText, Pair<byte[], byte[]> keyIv)
    {
        // Create a decryptor to perform the stream transform.
        try
        {
            aesAlg.Key = keyIv.first;
            aesAlg.IV = keyIv.second;
            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            
            // Create the streams used for decryption.
            using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipheredText)))
            {
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using var srDecrypt = new StreamReader(csDecrypt);
                    // Read the decrypted bytes from the decrypting stream
                    // and place them in a string.
                    return srDecrypt.ReadToEnd();
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Log("Decrypt error: " + ex);
            return null;
        }
    }
}
