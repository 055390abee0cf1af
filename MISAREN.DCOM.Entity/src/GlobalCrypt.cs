/*
 * Each encryptor and decryptor comes from a fresh Rijndael object set to the same fixed key and
 * IV, with the default CBC mode and PKCS7 padding. As a result, a file written through
 * getCrytWriter reads back through getCrytReader as UTF-8 text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 配置文件加解密(对称加密, 固定密钥): 用户配置、资金账户配置、流程定制、资金交收单等文件
    /// </summary>
    public static class GlobalCrypt
    {
        /// <summary>
        /// 16 ASCII bytes, a 128-bit key. The IV below is also 16 bytes to match Rijndael's default
        /// 128-bit block; an IV of another length is rejected on assignment.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("D-COM.IST.CfgKey");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("D-COM.IST.CfgIV0");

        private static SymmetricAlgorithm CreateAlgorithm()
        {
            Rijndael algorithm = Rijndael.Create();
            algorithm.Key = Key;
            algorithm.IV = IV;
            return algorithm;
        }

        public static ICryptoTransform getEncryptor()
        {
            return CreateAlgorithm().CreateEncryptor();
        }

        public static ICryptoTransform getDecryptor()
        {
            return CreateAlgorithm().CreateDecryptor();
        }

        /// <summary>
        /// 读取加密的文本文件; 关闭读取器时同时关闭文件流
        /// </summary>
        public static StreamReader getCrytReader(FileStream fileStream)
        {
            return new StreamReader(new CryptoStream(fileStream, getDecryptor(), CryptoStreamMode.Read), Encoding.UTF8);
        }

        /// <summary>
        /// 写入加密的文本文件; 关闭写入器时写出最后一块并关闭文件流
        /// </summary>
        public static StreamWriter getCrytWriter(FileStream fileStream)
        {
            return new StreamWriter(new CryptoStream(fileStream, getEncryptor(), CryptoStreamMode.Write), Encoding.UTF8);
        }
    }
}
