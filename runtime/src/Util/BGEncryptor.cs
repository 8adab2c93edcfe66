using System;
using System.Security.Cryptography;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Encrypts the database file content (the Settings add-on names the implementation and its config)
    /// </summary>
    public interface BGEncryptor
    {
        ArraySegment<byte> Encrypt(ArraySegment<byte> data, string config);
        ArraySegment<byte> Decrypt(ArraySegment<byte> data, string config);
    }

    /// <summary>
    /// AES encryption; the key is the SHA-256 of the config string, the random IV is stored before the data
    /// </summary>
    public class BGEncryptorAes : BGEncryptor
    {
        private static byte[] Key(string config) => SHA256.HashData(Encoding.UTF8.GetBytes(config ?? ""));

        public ArraySegment<byte> Encrypt(ArraySegment<byte> data, string config)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key(config);
                aes.GenerateIV();
                var encrypted = aes.EncryptCbc(data.AsSpan(), aes.IV);
                var result = new byte[aes.IV.Length + encrypted.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(encrypted, 0, result, aes.IV.Length, encrypted.Length);
                return new ArraySegment<byte>(result);
            }
        }

        public ArraySegment<byte> Decrypt(ArraySegment<byte> data, string config)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key(config);
                var ivLength = aes.BlockSize / 8;
                if (data.Count < ivLength) throw new BGException("Can not decrypt: data is too short");
                var iv = data.Slice(0, ivLength).ToArray();
                return new ArraySegment<byte>(aes.DecryptCbc(data.Slice(ivLength).AsSpan(), iv));
            }
        }
    }
}
