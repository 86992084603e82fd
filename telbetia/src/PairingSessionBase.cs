/*
 * Supplies key material for a pairing exchange. KeyExchange makes X25519 key pairs and shared
 * secrets through BouncyCastle, and KeyDerivation runs HKDF with SHA-512 to produce 32 bytes.
 * HashUtil and CryptoUtil provide SHA-512, HMAC-SHA512 and byte concatenation. PairingSessionBase
 * holds a session id and key for subclasses and derives a signing key from an identity.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace telbetia
{
    abstract class PairingSessionBase
    {
        private Guid sessionId;
        private byte[] sessionKey;

        public Guid GetSessionId()
        {
            return sessionId;
        }
        protected void SetSessionId(Guid value)
        {
            sessionId = value;
        }
        public byte[] GetSessionKey()
        {
            return sessionKey;
        }
        protected void SetSessionKey(byte[] value)
        {
            sessionKey = value;
        }
        protected byte[] DeriveSigningKey(byte[] identity)
        {
            // Salt and info are fixed UTF-8 labels, so the same identity always yields the same
            // 32-byte signing key.
            byte[] salt = Encoding.UTF8.GetBytes("Pair-Setup-Controller-Sign-Salt");
            byte[] info = Encoding.UTF8.GetBytes("Pair-Setup-Controller-Sign-Info");
            return KeyDerivation.Derive(salt, info, identity);
        }
    }
    static class HashUtil
    {
        public static byte[] Compute(byte[] data)
        {
            return SHA512.HashData(data);
        }
        /// <summary>
        /// Takes data first and key second, which is the reverse of the order HMACSHA512.HashData
        /// expects.
        /// </summary>
        public static byte[] Compute(byte[] data, byte[] key)
        {
            return HMACSHA512.HashData(key, data);
        }
    }
    static class CryptoUtil
    {
        /// <summary>
        /// Puts first's bytes before second's. For example, {1,2} and {3} give {1,2,3}. A null
        /// argument throws.
        /// </summary>
        public static byte[] Combine(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Array.Copy(first, result, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }
    }
    sealed class KeyPair
    {
        public byte[] PrivateKey;
        public byte[] PublicKey;
    }
    static class KeyExchange
    {
        public static KeyPair GenerateKeyPair()
        {
            X25519PrivateKeyParameters privateKey = new X25519PrivateKeyParameters(new SecureRandom());
            KeyPair keyPair = new KeyPair();
            keyPair.PrivateKey = privateKey.GetEncoded();
            keyPair.PublicKey = privateKey.GeneratePublicKey().GetEncoded();
            return keyPair;
        }
        public static byte[] ComputeSharedSecret(byte[] privateKey, byte[] peerPublicKey)
        {
            byte[] secret = new byte[X25519PrivateKeyParameters.SecretSize];
            new X25519PrivateKeyParameters(privateKey).GenerateSecret(new X25519PublicKeyParameters(peerPublicKey), secret, 0);
            return secret;
        }
    }
    static class KeyDerivation
    {
        public static byte[] Derive(byte[] salt, byte[] info, byte[] inputKey)
        {
            // The output length is fixed at 32 bytes. Salt comes before info in this method's
            // parameters, while HKDF.DeriveKey takes the input key, length, salt, info.
            return HKDF.DeriveKey(HashAlgorithmName.SHA512, inputKey, 32, salt, info);
        }
    }
}
