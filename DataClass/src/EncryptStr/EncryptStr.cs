/*
 * Converts strings to and from Base64-encoded DES ciphertext with a class-level default key, and
 * computes MD5 hex digests. Text and keys are converted as UTF-16 through Encoding.Unicode. The
 * same key bytes serve as both the DES key and the IV, so a keyword needs four UTF-16 characters
 * to give the eight bytes DES takes. Decrypt always uses the default key, so it can only reverse
 * the output of the one-argument Encrypt.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DataClass.EncryptStr
{
    public class EncryptStr
    {
        /// <summary>
        /// Default key for the one-argument Encrypt and for Decrypt, which takes no key parameter.
        /// </summary>
        private static string encryptKey = "XXXX";

        public static string  Encrypt(string str)
        {
            return Encrypt(str, encryptKey);
        }

        /// <summary>
        /// 加密字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Encrypt(string str,string keyword)
        {
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();//实例化加/解密类对象   

            // Encoding.Unicode gives two bytes per character, and a keyword whose byte count is
            // not a valid DES key and block size makes CreateEncryptor throw.
            byte[] key = Encoding.Unicode.GetBytes(keyword); //定义字节数组，用来存储密钥      
            byte[] data = Encoding.Unicode.GetBytes(str);//定义字节数组，用来存储要加密的字符串 

            System.IO.MemoryStream MStream = new System.IO.MemoryStream(); //实例化内存流对象      

            //使用内存流实例化加密流对象   
            CryptoStream CStream = new CryptoStream(MStream, descsp.CreateEncryptor(key, key), CryptoStreamMode.Write);

            CStream.Write(data, 0, data.Length);  //向加密流中写入数据      

            // FlushFinalBlock writes the last padded block; reading MStream before this call would
            // leave that block out of the result.
            CStream.FlushFinalBlock();              //释放加密流      

            return Convert.ToBase64String(MStream.ToArray());//返回加密后的字符串  

        }

       

        /// <summary>   
        /// 解密字符串   
        /// </summary>   
        /// <param name="str">要解密的字符串</param>   
        /// <returns>解密后的字符串</returns>   
        public static string Decrypt(string str)
        {
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();//实例化加/解密类对象    

            byte[] key = Encoding.Unicode.GetBytes(encryptKey); //定义字节数组，用来存储密钥       

            // Malformed Base64 input throws here, before any decryption.
            byte[] data = Convert.FromBase64String(str);//定义字节数组，用来存储要解密的字符串  

            System.IO.MemoryStream MStream = new System.IO.MemoryStream(); //实例化内存流对象      

            //使用内存流实例化解密流对象       

            CryptoStream CStream = new CryptoStream(MStream, descsp.CreateDecryptor(key, key), CryptoStreamMode.Write);

            CStream.Write(data, 0, data.Length);      //向解密流中写入数据     

            CStream.FlushFinalBlock();               //释放解密流      

            // The plaintext bytes are read back as UTF-16, matching the encoding Encrypt uses.
            return Encoding.Unicode.GetString(MStream.ToArray());       //返回解密后的字符串  

        }
    }
    public class MD5Helper
    {
        /// <summary>
        /// 计算字符串的MD5摘要（不可逆）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string EncryptString(string str)
        {
            // The UTF-8 bytes are hashed to 16 bytes, and each byte is written as two lowercase
            // hex digits, giving 32 characters; the same input always gives the same string.
            MD5 md5 = MD5.Create();
            // 将字符串转换成字节数组
            byte[] byteOld = Encoding.UTF8.GetBytes(str);
            // 调用加密方法
            byte[] byteNew = md5.ComputeHash(byteOld);
            // 将加密结果转换为字符串
            StringBuilder sb = new StringBuilder();
            foreach (byte b in byteNew)
            {
                // 将字节转换成16进制表示的字符串，
                sb.Append(b.ToString("x2"));
            }
            // 返回加密的字符串
            return sb.ToString();
        }
    }
}
