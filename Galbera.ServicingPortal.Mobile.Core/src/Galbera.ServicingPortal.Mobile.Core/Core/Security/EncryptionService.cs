/*
 * Encrypts and decrypts strings with AES-CBC and PKCS7 padding, using a key derived from a
 * per-install seed. The constructor reads the "seedKey" setting as the secure-cache entry name and
 * starts a background task that loads the seed from that entry, or creates and stores a new
 * 14-character one. EncryptString and DecryptString block until that task finishes, hash the seed
 * with MD5 to get a 16-byte key, and pass null as the IV. Ciphertext travels as base64, and text
 * from an earlier launch can be decrypted only while the cache still returns the same seed.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using PCLCrypto;
using SymmetricAlgorithm = PCLCrypto.SymmetricAlgorithm;
using HashAlgorithm = PCLCrypto.HashAlgorithm;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Security
{
    public class EncryptionService : IEncryptionService
    {
        private readonly string _key;
        private string _seed;
        private readonly Task _seedTask;
        private readonly ISecureCache _secureCache;


        public EncryptionService(ISecureCache secureCache)
        {
            _secureCache = secureCache;

            _key = AppConfigurations.Instance().GetValue("seedKey");

            _seedTask = Task.Run(() => SetOrGetEncryptionKey());
        }

        private async Task SetOrGetEncryptionKey()
        {
            var seed = await _secureCache.GetSecureTextAsync(_key);

            if (string.IsNullOrWhiteSpace(seed))
            {
                // A missing or whitespace-only stored seed is treated as absent, and a fresh one
                // is generated and persisted under the same entry.
                var newSeed = SecureSeedGenerator(14);
                _seed = newSeed;
                await _secureCache.SetSecureTextAsync(_key, newSeed);
            }
            else
            {
                _seed = seed;
            }
        }

        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        private string SecureSeedGenerator(int length)
        {
            // Picks length characters independently from a 36-symbol alphabet, one random index
            // per position.
            return new String(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[NextIndex(s.Length)]).ToArray());
        }

        private static int NextIndex(int max)
        {
            var buffer = new byte[4];
            random.GetBytes(buffer);
            // Four random bytes become an unsigned int, and the remainder gives the index. For max
            // 36 and a value of 100, the index is 100 % 36 = 28.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        public string DecryptString(string text)
        {
            // Null or empty input returns an empty string right away, without waiting for the seed
            // task.
            if (String.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // Blocks the calling thread until the seed is ready, and rethrows here any exception
            // raised while reading or writing the secure cache.
            _seedTask.GetAwaiter().GetResult();
            byte[] key = GetMD5Hash(_seed);

            var encrypteddata = WinRTCrypto.CryptographicBuffer.DecodeFromBase64String(text);
            var algorithmProvider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            var symetricKey = algorithmProvider.CreateSymmetricKey(key);
            var decryptedbuffer = WinRTCrypto.CryptographicEngine.Decrypt(symetricKey, encrypteddata, null);
            return WinRTCrypto.CryptographicBuffer.ConvertBinaryToString(System.Text.Encoding.UTF8, decryptedbuffer);
        }

        public string EncryptString(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            _seedTask.GetAwaiter().GetResult();
            byte[] key = GetMD5Hash(_seed);

            var inputbuffer = WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(text, System.Text.Encoding.UTF8);
            var algorithmProvider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            var symetricKey = algorithmProvider.CreateSymmetricKey(key);
            var encrypteddata = WinRTCrypto.CryptographicEngine.Encrypt(symetricKey, inputbuffer, null);
            return WinRTCrypto.CryptographicBuffer.EncodeToBase64String(encrypteddata);
        }

        private byte[] GetMD5Hash(string key)
        {
            var keymaterial = WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(key, Encoding.UTF8);
            var algorithmprovider = WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(HashAlgorithm.Md5);

            var hashdata = algorithmprovider.HashData(keymaterial);
            // MD5 always yields 16 bytes, an AES-128 key, and any other length is reported as a
            // CustomSAException.
            if (hashdata.Length != algorithmprovider.HashLength)
            {
                throw new CustomSAException("There was an error creating the hash");
            }

            return hashdata;
        }
    }
}
