/*
 * Computes MD5 digests of a file's content, a string's UTF-8 bytes or a byte array, and formats
 * each as lowercase hexadecimal through FormatToMD5. The file and string variants turn any
 * exception into a null result, while ByteToMD5 lets exceptions through.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Easy.Framework
{
    /// <summary>
    /// 对文件格式化MD5码帮助类
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// 获取文件MD5码
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string FileToMD5(string file)
        {
            string fileMD5 = null;
            // A missing or unreadable file, or any other failure, returns null instead of
            // throwing.
            try
            {
                // 读取文件，并将其转换为 2 进制字符串
                using (FileStream fs = File.OpenRead(file))
                {
                    MD5 md5 = MD5.Create();
                    byte[] fileMD5Bytes = md5.ComputeHash(fs);
                    fileMD5 = FormatToMD5(fileMD5Bytes);
                }
            }
            catch (Exception)
            {
                fileMD5 = null;
            }
            return fileMD5;
        }

        /// <summary>
        /// 获得Url的MD5信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string UrlToMD5(string url)
        {
            string fileMD5 = null;
            try
            {
                MD5 md5 = MD5.Create();
                // The same input string always yields the same 32-character result, so it can
                // serve as a stable key.
                byte[] fileMD5Bytes = md5.ComputeHash(Encoding.GetEncoding("UTF-8").GetBytes(url));
                fileMD5 = FormatToMD5(fileMD5Bytes);
            }
            catch (Exception)
            {
                fileMD5 = null;
            }
            return fileMD5;
        }

        public static string ByteToMD5(byte[] data)
        {
            MD5 md5 = MD5.Create();
            return FormatToMD5(md5.ComputeHash(data));
        }

        /// <summary>
        /// 格式化byte[]
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string FormatToMD5(byte[] data)
        {
            // BitConverter.ToString gives pairs such as "0A-FF"; dropping the dashes and lowering
            // the case gives "0aff", so a 16-byte digest becomes 32 characters.
            return System.BitConverter.ToString(data).Replace("-", string.Empty).ToLower();
        }
    }
}
