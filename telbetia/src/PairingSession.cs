/*
 * Holds the key material and derived values for one side of a pairing exchange, built up through
 * its setters and helper steps. Initialize sets the session and peer IDs and derives the signing
 * key, identity hash and shared key from the identity key. LoadEphemeralKeys creates a fresh key
 * pair. DeriveSessionKey combines the ephemeral private key with the peer's public key and passes
 * the result through KeyDerivation with fixed salt and info strings. ComputeProof and VerifyProof
 * build keyed hashes over the public keys and an identifier, so the peer public key and the
 * ephemeral keys must be set first.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace telbetia
{
    sealed class PairingSession : PairingSessionBase
    {
        private byte[] identityKey;
        private Guid peerId;
        private byte[] peerPublicKey;
        private byte[] signingKey;
        private byte[] identityHash;
        private byte[] sharedKey;
        private byte[] cipherKey;
        private byte[] verifyKey;
        private byte[] clientPublicKey;
        private byte[] serverPublicKey;
        private byte[] ephemeralPrivateKey;
        private byte[] ephemeralPublicKey;
        private byte[] proof;
        private byte[] pairKey;

        public PairingSession()
        {
            // A random session ID is assigned at construction, and Initialize can replace it.
            base.SetSessionId(Guid.NewGuid());
        }
        public byte [] GetIdentityKey()
        {
            return identityKey;
        }
        public void SetIdentityKey(byte[] value)
        {
            identityKey = value;
        }
        public Guid GetPeerId()
        {
            return peerId;
        }
        public void SetPeerId(Guid value)
        {
            peerId = value;
        }
        public byte [] GetPeerPublicKey()
        {
            return peerPublicKey;
        }
        public void SetPeerPublicKey(byte[] value)
        {
            peerPublicKey = value;
        }
        public byte [] GetSigningKey()
        {
            return signingKey;
        }
        public void SetSigningKey(byte[] value)
        {
            signingKey = value;
        }
        public byte [] GetIdentityHash()
        {
            return identityHash;
        }
        public void SetIdentityHash(byte[] value)
        {
            identityHash = value;
        }
        public byte [] GetSharedKey()
        {
            return sharedKey;
        }
        public void SetSharedKey(byte[] value)
        {
            sharedKey = value;
        }
        internal byte [] GetCipherKey()
        {
            return cipherKey;
        }
        internal void SetCipherKey(byte[] value)
        {
            cipherKey = value;
        }
        public byte [] GetVerifyKey()
        {
            return verifyKey;
        }
        public void SetVerifyKey(byte[] value)
        {
            verifyKey = value;
        }
        public byte [] GetClientPublicKey()
        {
            return clientPublicKey;
        }
        public void SetClientPublicKey(byte[] value)
        {
            clientPublicKey = value;
        }
        public byte [] GetServerPublicKey()
        {
            return serverPublicKey;
        }
        public void SetServerPublicKey(byte[] value)
        {
            serverPublicKey = value;
        }
        private byte [] GetEphemeralPrivateKey()
        {
            return ephemeralPrivateKey;
        }
        private void SetEphemeralPrivateKey(byte[] value)
        {
            ephemeralPrivateKey = value;
        }
        public byte [] GetEphemeralPublicKey()
        {
            return ephemeralPublicKey;
        }
        public void SetEphemeralPublicKey(byte[] value)
        {
            ephemeralPublicKey = value;
        }
        public byte [] GetProof()
        {
            return proof;
        }
        public void SetProof(byte[] value)
        {
            proof = value;
        }
        public byte [] GetPairKey()
        {
            return pairKey;
        }
        public void SetPairKey(byte[] value)
        {
            pairKey = value;
        }
        /// <summary>
        /// Needs a non-null identity key. The shared key is the identity key combined with its own
        /// hash.
        /// </summary>
        public void Initialize(Guid sessionId, byte[] identity, Guid peer)
        {
            base.SetSessionId(sessionId);
            SetPeerId(peer);
            SetIdentityKey(identity);
            SetSigningKey(DeriveSigningKey(GetIdentityKey()));
            SetIdentityHash(HashUtil.Compute(GetIdentityKey()));
            SetSharedKey(CryptoUtil.Combine(GetIdentityKey(), GetIdentityHash()));
        }
        /// <summary>
        /// Each call replaces both ephemeral keys, so any proof or session key derived earlier no
        /// longer matches them.
        /// </summary>
        public void LoadEphemeralKeys()
        {
            KeyPair keyPair = KeyExchange.GenerateKeyPair();
            SetEphemeralPrivateKey(keyPair.PrivateKey);
            SetEphemeralPublicKey(keyPair.PublicKey);
        }
        /// <summary>
        /// Hashes the peer public key, the peer ID text and this side's ephemeral public key, keyed
        /// with the shared key. The comparison runs in fixed time, so the time taken does not
        /// reveal how many bytes matched.
        /// </summary>
        public bool VerifyProof(byte[] proof)
        {
            byte[] data = CryptoUtil.Combine(GetPeerPublicKey(), CryptoUtil.Combine(Encoding.UTF8.GetBytes(GetPeerId().ToString()), GetEphemeralPublicKey()));
            return CryptographicOperations.FixedTimeEquals(HashUtil.Compute(data, GetSharedKey()), proof);
        }
        /// <summary>
        /// Both the ephemeral private key and the peer public key must be set. The raw shared
        /// secret is kept as the pair key, and only its derived form becomes the session key.
        /// </summary>
        public void DeriveSessionKey()
        {
            SetPairKey(KeyExchange.ComputeSharedSecret(GetEphemeralPrivateKey(), GetPeerPublicKey()));
            byte[] salt = Encoding.UTF8.GetBytes("Pair-Verify-Encrypt-Salt");
            byte[] info = Encoding.UTF8.GetBytes("Pair-Verify-Encrypt-Info");
            base.SetSessionKey(KeyDerivation.Derive(salt, info, GetPairKey()));
        }
        /// <summary>
        /// Hashes the ephemeral public key, the session ID text and the peer public key, in that
        /// order, keyed with the shared key. The shared key is recomputed from the identity key
        /// first.
        /// </summary>
        public void ComputeProof()
        {
            byte[] data = CryptoUtil.Combine(GetEphemeralPublicKey(), CryptoUtil.Combine(Encoding.UTF8.GetBytes(base.GetSessionId().ToString()), GetPeerPublicKey()));
            SetIdentityHash(HashUtil.Compute(GetIdentityKey()));
            SetSharedKey(CryptoUtil.Combine(GetIdentityKey(), GetIdentityHash()));
            SetProof(HashUtil.Compute(data, GetSharedKey()));
        }
    }
}
