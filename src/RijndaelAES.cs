/*
 * Converts text to and from Base64 ciphertext under a key derived from a string, and writes
 * encrypted text to a file. Each call builds and disposes its own Aes instance, so no state is
 * shared between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// 테이블 XML 암호화/복호화 (AES-256, CBC, PKCS7, Base64 텍스트)
// 키 문자열의 SHA-256 을 키로, MD5 를 IV 로 사용한다.
public static class RijndaelAES
{
    private static Aes Create(string key)
    {
        Aes aes = Aes.Create();
        // A null key is treated the same as an empty one.
        byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
        aes.Key = SHA256.HashData(keyBytes);
        aes.IV = MD5.HashData(keyBytes);
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }

    public static string EncryptString(string plainText, string key)
    {
        using (Aes aes = Create(key))
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    public static string DecryptString(string cipherText, string key)
    {
        using (Aes aes = Create(key))
        {
            // Surrounding whitespace, such as a trailing newline read from a file, is trimmed
            // before Base64 decoding.
            byte[] cipher = Convert.FromBase64String(cipherText.Trim());
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }

    public static void CreateAESFile(string plainText, string path, string key)
    {
        // Replaces the contents of any existing file at path with the Base64 text.
        File.WriteAllText(path, EncryptString(plainText, key));
    }
}
