/*
 * Static stream and file helpers that turn a downloaded component back into its plain form.
 * Bz2Decompress wraps the input in a BZip2 reader and drains it with Copy. DecryptDES and
 * DecryptRSA each read an encrypted file and write the plaintext to another path. They return
 * false on failures inside their try blocks, which may leave a partly written output file.
 */
using Ionic.BZip2;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ComponentsDiagnoser
{
    public class ZipHelper
    {
        //解压bz2格式的压缩包
        public static void Bz2Decompress(Stream inStream, Stream outStream)
        {
            // Both streams must be non-null. The compressed input is read to its end through a
            // 4096-byte buffer, and the decompressed bytes go to outStream.
            if (inStream == null || outStream == null)
            {
                throw new Exception("Null Stream");
            }

            using (BZip2InputStream bz2Stream = new BZip2InputStream(inStream))
            {
                Copy(bz2Stream, outStream, new byte[4096]);
            }
        }

        /// <summary>
        /// Copies until Read returns 0, then flushes the destination. Neither stream is
        /// repositioned or closed here, so copying starts at the source's current position.
        /// </summary>
        public static void Copy(Stream source, Stream destination, byte[] buffer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // We could actually test this on each copy, but it is a programming error if it happens.
            if (buffer.Length < 128)
            {
                throw new ArgumentException("Buffer is too small", "buffer");
            }

            bool copying = true;

            while (copying)
            {
                int bytesRead = source.Read(buffer, 0, buffer.Length);
                if (bytesRead > 0)
                {
                    destination.Write(buffer, 0, bytesRead);
                }
                else
                {
                    destination.Flush();
                    copying = false;
                }
            }
        }

        /// <summary>
        /// 解密目标文件
        /// </summary>
        /// <param name="inFile">供解密的目标文件的路径</param>
        /// <param name="outFile">解密后文件存放的路径</param>
        /// <param name="encryptKey">密钥</param>
        public static bool DecryptDES(string inFile, string outFile, string encryptKey,string keys)
        {
            // CreateDecryptor below receives the UTF-8 bytes of keys as its first argument and the
            // first 8 characters of encryptKey as its second; DES requires both to be 8 bytes. A
            // null keys throws here, outside the try, so it is not turned into false. A short
            // encryptKey throws inside the try and returns false.
            var iv = System.Text.Encoding.UTF8.GetBytes(keys);
            FileStream fin = null, fout = null;
            try
            {
                byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                fin = new FileStream(inFile, FileMode.Open, FileAccess.Read);
                fout = new FileStream(outFile, FileMode.OpenOrCreate, FileAccess.Write);
                // OpenOrCreate keeps any old content, so the output is truncated before writing.
                fout.SetLength(0);
                //Create variables to help with read and write.
                byte[] bin = new byte[100]; //This is intermediate storage for the encryption.
                long rdlen = 0;              //This is the total number of bytes written.
                long totlen = fin.Length;    //This is the total length of the input file.
                int len;                     //This is the number of bytes to be written at a time.

                DES des = new DESCryptoServiceProvider();
                CryptoStream encStream = new CryptoStream(fout, des.CreateDecryptor(iv, rgbKey), CryptoStreamMode.Write);

                // Feeds the ciphertext in 100-byte chunks. The decryptor holds back the last block
                // until Close, where the padding is checked and stripped, so a padding error
                // surfaces there and returns false.
                while (rdlen < totlen)
                {
                    len = fin.Read(bin, 0, 100);
                    encStream.Write(bin, 0, len);
                    rdlen = rdlen + len;
                }
                // Closing the CryptoStream also closes fout, and the repeated Close calls in
                // finally do nothing on streams already closed.
                encStream.Close();
                fin.Close();
                fout.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                fin?.Close();
                fout?.Close();
            }
        }

        /// <summary>
        /// 解密目标文件
        /// </summary>
        /// <param name="inFile">供解密的目标文件的路径</param>
        /// <param name="outFile">解密后文件存放的路径</param>
        /// <param name="privateKey">密钥</param>
        public static bool DecryptRSA(string inFile, string outFile, string privateKey)
        {
            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
                rsa.PersistKeyInCsp = true;
                // The XML must include the private parameters, because Decrypt below needs them;
                // the imported key replaces the 1024-bit key made by the constructor.
                rsa.FromXmlString(privateKey);

                //创建一个Rijndael对象   
                RijndaelManaged rdel = new RijndaelManaged();
                // Rijndael with a 256-bit block is not AES. The matching encryptor must use the
                // same 32-byte block and CBC mode.
                rdel.KeySize = 256;
                rdel.BlockSize = 256;
                rdel.Mode = CipherMode.CBC;
                byte[] szKey = new byte[4];
                byte[] szIV = new byte[4];
                using (FileStream fsIn = new FileStream(inFile, FileMode.Open))
                {
                    // The encrypted key's length is read from the start of the file and the IV
                    // length from offset 4, each converted with BitConverter.ToInt32. The
                    // encrypted key follows at offset 8, then the IV, then the ciphertext.
                    // Example: a 128-byte encrypted key and a 32-byte IV put the ciphertext at 128
                    // + 32 + 8 = 168.
                    fsIn.Seek(0, SeekOrigin.Begin);
                    fsIn.Read(szKey, 0, 3);           //读取加密密钥长度   
                    fsIn.Seek(4, SeekOrigin.Begin);
                    fsIn.Read(szIV, 0, 3);            //读取加密向量的长度   
                    int nKeyLen = BitConverter.ToInt32(szKey, 0);
                    int nIVLen = BitConverter.ToInt32(szIV, 0);
                    int nStartC = nKeyLen + nIVLen + 8;
                    byte[] szEn = new byte[nKeyLen];   //加密后的密钥   
                    byte[] szIV2 = new byte[nIVLen];
                    fsIn.Seek(8, SeekOrigin.Begin);         //从8开始读取加密密钥   
                    fsIn.Read(szEn, 0, nKeyLen);
                    fsIn.Seek(8 + nKeyLen, SeekOrigin.Begin);
                    fsIn.Read(szIV2, 0, nIVLen);

                    //解密加密密钥   
                    byte[] szKey2 = rsa.Decrypt(szEn, false);
                    ICryptoTransform transform = rdel.CreateDecryptor(szKey2, szIV2);
                    using (FileStream fsOut = new FileStream(outFile, FileMode.Create))
                    {
                        int nCount = 0;
                        int nRead = 0;
                        // Reads one 32-byte block at a time. The final Read returns 0, and that
                        // zero-length write ends the loop without effect.
                        int nBlock = rdel.BlockSize / 8;
                        byte[] szBuffer = new byte[nBlock];
                        fsIn.Seek(nStartC, SeekOrigin.Begin);
                        using (CryptoStream cs = new CryptoStream(fsOut, transform, CryptoStreamMode.Write))
                        {
                            do
                            {
                                nCount = fsIn.Read(szBuffer, 0, nBlock);
                                nRead = nRead + nCount;
                                cs.Write(szBuffer, 0, nCount);
                            } while (nCount > 0);
                            // FlushFinalBlock checks and removes the padding. A wrong key or a
                            // damaged file throws here, and the method returns false.
                            cs.FlushFinalBlock();
                            cs.Close();
                        }
                        fsOut.Close();
                    }
                    fsIn.Close();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }

}
