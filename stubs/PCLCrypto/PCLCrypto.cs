// Stand-in for PCLCrypto (not served here): WinRTCrypto AES and hashing, handed on to System.Security.Cryptography.
using System;
using System.Text;
using Crypto = System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm { AesCbcPkcs7 }

    public enum HashAlgorithm { Md5 }

    public interface ICryptographicKey { }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface IHashAlgorithmProvider
    {
        int HashLength { get; }
        byte[] HashData(byte[] data);
    }

    public interface ICryptographicEngine
    {
        byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv);
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv);
    }

    public interface ICryptographicBuffer
    {
        byte[] ConvertStringToBinary(string value, Encoding encoding);
        string ConvertBinaryToString(Encoding encoding, byte[] buffer);
        string EncodeToBase64String(byte[] buffer);
        byte[] DecodeFromBase64String(string value);
    }

    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }

    public interface IHashAlgorithmProviderFactory
    {
        IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
    }

    public static class WinRTCrypto
    {
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new AesProviderFactory();
        public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new HashProviderFactory();
        public static ICryptographicEngine CryptographicEngine { get; } = new AesEngine();
        public static ICryptographicBuffer CryptographicBuffer { get; } = new Buffer();

        class AesKey : ICryptographicKey
        {
            public byte[] Material;
        }

        class AesProviderFactory : ISymmetricKeyAlgorithmProviderFactory, ISymmetricKeyAlgorithmProvider
        {
            /// <summary>
            /// The algorithm argument is ignored and the factory hands back itself, so every opened
            /// provider makes AES keys; PCLCrypto opens the algorithm that is named.
            /// </summary>
            public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => this;
            public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new AesKey { Material = (byte[])keyMaterial.Clone() };
        }

        class HashProvider : IHashAlgorithmProvider
        {
            Crypto.HashAlgorithm Create() => Crypto.MD5.Create();

            public int HashLength { get { using (var h = Create()) return h.HashSize / 8; } }
            public byte[] HashData(byte[] data) { using (var h = Create()) return h.ComputeHash(data); }
        }

        class HashProviderFactory : IHashAlgorithmProviderFactory
        {
            /// <summary>
            /// The algorithm argument is ignored and an MD5 provider is always returned, where
            /// PCLCrypto opens the hash that is named.
            /// </summary>
            public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm) => new HashProvider();
        }

        class AesEngine : ICryptographicEngine
        {
            // AES-CBC with PKCS7 padding; no IV given means an all-zero IV.
            static Crypto.Aes Create(ICryptographicKey key, byte[] iv)
            {
                var aes = Crypto.Aes.Create();
                aes.Mode = Crypto.CipherMode.CBC;
                aes.Padding = Crypto.PaddingMode.PKCS7;
                aes.Key = ((AesKey)key).Material;
                aes.IV = iv ?? new byte[16];
                return aes;
            }

            public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv)
            {
                using (var aes = Create(key, iv)) using (var t = aes.CreateEncryptor()) return t.TransformFinalBlock(data, 0, data.Length);
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv)
            {
                using (var aes = Create(key, iv)) using (var t = aes.CreateDecryptor()) return t.TransformFinalBlock(data, 0, data.Length);
            }
        }

        class Buffer : ICryptographicBuffer
        {
            public byte[] ConvertStringToBinary(string value, Encoding encoding) => encoding.GetBytes(value);
            public string ConvertBinaryToString(Encoding encoding, byte[] buffer) => encoding.GetString(buffer);
            public string EncodeToBase64String(byte[] buffer) => Convert.ToBase64String(buffer);
            public byte[] DecodeFromBase64String(string value) => Convert.FromBase64String(value);
        }
    }
}
