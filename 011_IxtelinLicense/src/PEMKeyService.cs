/*
 * Static helpers for RSA keys through the OpenSSL wrapper and for AES decryption. Both RSA methods
 * swallow any exception and return null, while AESDecrypt lets format and cryptographic errors
 * propagate to the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using OpenSSL.Core;
using OpenSSL.Crypto;

namespace Ixtelin.License
{
	public class PEMKeyService
	{
		public static OpenSSL.Crypto.RSA GetRSA()
		{
			try
			{
				OpenSSL.Crypto.RSA rsa = new OpenSSL.Crypto.RSA();
				// Generates a fresh 1024-bit key pair on each call, with public exponent 65535.
				rsa.GenerateKeys(1024, 65535u, null, null);
				return rsa;
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static OpenSSL.Crypto.RSA GetRsaPublicProviderFromPem(string filePath)
		{
			try
			{
				using BIO bio = new BIO(LoadBytes(filePath));
				OpenSSL.Crypto.RSA rsa = OpenSSL.Crypto.RSA.FromPublicKey(bio);
				if (rsa != null)
				{
					return rsa;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		private static byte[] LoadBytes(string filename)
		{
			using Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			using BinaryReader binaryReader = new BinaryReader(stream);
			// Reads stream.Length bytes in one call, so the entire file is held in memory.
			return binaryReader.ReadBytes((int)stream.Length);
		}

		/// <summary>
		/// Decodes the Base64 text, decrypts it with AES in CBC mode with PKCS7 padding using the
		/// given key and IV, and returns the plaintext as UTF-8. The IV must be 16 bytes to match
		/// the 128-bit block.
		/// </summary>
		public static string AESDecrypt(string text, byte[] pwdBytes, byte[] ivBytes)
		{
			AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider
			{
				KeySize = 128,
				BlockSize = 128,
				Mode = CipherMode.CBC,
				Padding = PaddingMode.PKCS7
			};
			byte[] array = Convert.FromBase64String(text);
			byte[] bytes = aesCryptoServiceProvider.CreateDecryptor(pwdBytes, ivBytes).TransformFinalBlock(array, 0, array.Length);
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
