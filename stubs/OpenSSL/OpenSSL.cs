// Stand-in for the ManagedOpenSsl wrapper (OpenSSL.Core, OpenSSL.Crypto), which is not served here:
// only the members that 011 calls, handing the RSA work on to BouncyCastle.
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace OpenSSL.Core
{
    /// <summary>A memory buffer that keys are read from.</summary>
    public class BIO : IDisposable
    {
        internal byte[] Data { get; }

        public BIO(byte[] data)
        {
            Data = data;
        }

        public void Dispose()
        {
        }
    }
}

namespace OpenSSL.Crypto
{
    public class RSA
    {
        public enum Padding
        {
            PKCS1
        }

        private AsymmetricKeyParameter _publicKey;
        private AsymmetricKeyParameter _privateKey;

        /// <param name="callback">progress callback of the key generation; not called here</param>
        public void GenerateKeys(int bits, uint exponent, Delegate callback, object arg)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(exponent), new SecureRandom(), bits, 80));
            var pair = generator.GenerateKeyPair();
            _publicKey = pair.Public;
            _privateKey = pair.Private;
        }

        /// <summary>The public key as a PEM "PUBLIC KEY" block.</summary>
        public string PublicKeyAsPEM
        {
            get
            {
                using (var writer = new StringWriter())
                {
                    new PemWriter(writer).WriteObject(_publicKey);
                    return writer.ToString();
                }
            }
        }

        /// <summary>Reads a PEM public key ("PUBLIC KEY" or "RSA PUBLIC KEY").</summary>
        public static RSA FromPublicKey(Core.BIO bio)
        {
            using (var reader = new StringReader(Encoding.ASCII.GetString(bio.Data)))
            {
                var key = new PemReader(reader).ReadObject() as RsaKeyParameters;
                if (key == null)
                    throw new InvalidDataException("no RSA public key in the PEM data");
                return new RSA { _publicKey = key };
            }
        }

        /// <summary>Decrypts data encrypted with the public key.</summary>
        public byte[] PrivateDecrypt(byte[] data, Padding padding) => Decrypt(_privateKey, data);

        /// <summary>Recovers data that the private key's holder signed (PKCS#1 type 1 padding).</summary>
        public byte[] PublicDecrypt(byte[] data, Padding padding) => Decrypt(_publicKey, data);

        private static byte[] Decrypt(AsymmetricKeyParameter key, byte[] data)
        {
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(false, key);
            return engine.ProcessBlock(data, 0, data.Length);
        }
    }
}
