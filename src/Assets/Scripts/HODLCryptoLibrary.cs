using System;
using System.Security.Cryptography;
using System.Text;

// The cipher of the game server's payloads: AES (CBC, PKCS7) with the game's built-in key and the 16-character IV that the
// server's key endpoint hands out. The cipher text travels as Base64, which is safe in a header (the caller appends the IV).
// Plain .NET, so that the servers' stand-in reads the payloads with this same file.
public static class HODLCryptoLibrary
{
    static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("HODL play-to-earn game client"));

    public static string EncryptMessage(string iv, string message)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(message), Encoding.UTF8.GetBytes(iv)));
        }
    }

    public static string DecryptMessage(string iv, string message)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(message), Encoding.UTF8.GetBytes(iv)));
        }
    }
}
