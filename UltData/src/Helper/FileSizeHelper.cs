/*
 * Formats byte counts as readable sizes, returns file lengths for sorting, and computes MD5 or
 * SHA1 hashes of file contents. The size formatters use 1024-based units rounded to two decimals.
 * The hash methods open files for reading with FileShare.ReadWrite, so files that other processes
 * still hold open can be read. GetMD5HashFromFile gives lowercase hex and throws on failure, while
 * GetMD5File and GetSHA1File go through HashFile, HashData and ByteArrayToHexString, give
 * uppercase hex and return an empty string on failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UltData.Helper
{
    public static class FileSizeHelper
    {
        /// <summary>
        /// 1024³ is 1,073,741,824, which still fits in int; in the divisions below it is promoted
        /// to long because fileSize is long.
        /// </summary>
        private const int GB = 1024 * 1024 * 1024;//定义GB的计算常量  
        private const int MB = 1024 * 1024;//定义MB的计算常量  
        private const int KB = 1024;//定义KB的计算常量  

        /// <summary>
        /// 转换文件大小  
        /// </summary>  
        /// <returns>返回大小</returns>
        public static string GetFileSize(string filePath)
        {
            // A missing file yields "0MB". Integer division picks the largest unit that fits at
            // least once, then float division gives the rounded value: 1,572,864 bytes becomes
            // "1.5MB", and 500 bytes stays "500B". ToString follows the current culture, so the
            // decimal separator may be a comma.
            if (!(File.Exists(filePath)))
                return "0MB";
            else
            {
                FileInfo file = new FileInfo(filePath);
                long fileSize = file.Length;
                if (fileSize / GB >= 1)//如果当前Byte的值大于等于1GB  
                {
                    return (Math.Round(fileSize / (float)GB, 2)).ToString() + "GB";//将其转换成GB  
                }
                else if (fileSize / MB >= 1)//如果当前Byte的值大于等于1MB  
                {
                    return (Math.Round(fileSize / (float)MB, 2)).ToString() + "MB";//将其转换成MB  
                }
                else if (fileSize / KB >= 1)//如果当前Byte的值大于等于1KB  
                {
                    return (Math.Round(fileSize / (float)KB, 2)).ToString() + "KB";//将其转换成KB  
                }
                else
                    return fileSize + "B";//显示Byte值  


            }
        }

        /// <summary>
        /// Same thresholds and rounding as the path overload, applied to a byte count; values below
        /// 1 KB, including zero and negatives, are shown in bytes, e.g. "0B".
        /// </summary>
        public static string GetFileSize(this long fileSize)
        {
            if (fileSize / GB >= 1)//如果当前Byte的值大于等于1GB  
            {
                return (Math.Round(fileSize / (float)GB, 2)).ToString() + "GB";//将其转换成GB  
            }
            else if (fileSize / MB >= 1)//如果当前Byte的值大于等于1MB  
            {
                return (Math.Round(fileSize / (float)MB, 2)).ToString() + "MB";//将其转换成MB  
            }
            else if (fileSize / KB >= 1)//如果当前Byte的值大于等于1KB  
            {
                return (Math.Round(fileSize / (float)KB, 2)).ToString() + "KB";//将其转换成KB  
            }
            else
                return fileSize + "B";//显示Byte值  


        }

        /// <summary>  
        /// 转换文件大小，用来排序  
        /// </summary>  
        public static long GetSortSize(this string filePath)
        {
            // Missing files sort as 0 bytes.
            if (!(File.Exists(filePath)))
            {
                return 0L;
            }
            else
            {
                FileInfo file = new FileInfo(filePath);
                return file.Length;
            }
        }


        /// <summary>
        /// MD5校验算法
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // Any failure, including a missing file, surfaces as a plain Exception that
                // carries the original message.
                System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();
                file.Dispose();
                

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // "x2" gives two lowercase hex digits per byte, so an MD5 hash yields 32
                    // characters.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail, error:" + ex.Message);
            }
        }

        /// <summary>
        /// 对文件内容计算md5值
        /// </summary>
        public static string GetMD5File(string fileName)
        {
            return HashFile(fileName, "md5");
        }

        /// <summary>
        /// 对文件内容计算SHA1值
        /// </summary>
        public static string GetSHA1File(this string fileName)
        {
            return HashFile(fileName, "sha1");
        }

        /// <summary>
        /// 计算文件的哈希值
        /// </summary>
        /// <param name="fileName">文件全局路径</param>
        /// <param name="algName">算法:sha1,md5</param>
        private static string HashFile(string fileName, string algName)
        {
            // A missing file gives an empty string; only hashing errors are caught and logged, and
            // an error while opening the stream propagates to the caller.
            if (!System.IO.File.Exists(fileName))
            {
                return string.Empty;
            }
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    byte[] hashBytes = HashData(fs, algName);
                    return ByteArrayToHexString(hashBytes);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("Calculate hash value:" + ex.Message, ex);
                    fs.Close();
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 计算哈希值
        /// </summary>
        /// <param name="stream">要计算哈希值的 Stream</param>
        /// <param name="algName">算法:sha1,md5</param>
        private static byte[] HashData(System.IO.Stream stream, string algName)
        {
            // algName is matched case-insensitively, so "SHA1" and "md5" both work; any other name
            // throws.
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }
            System.Security.Cryptography.HashAlgorithm hashAlgorithm;
            if (string.Compare(algName, "sha1", true) == 0)
            {
                hashAlgorithm = System.Security.Cryptography.SHA1.Create();
            }
            else
            {
                if (string.Compare(algName, "md5", true) != 0)
                {
                    throw new Exception("algName 只能使用 sha1 或 md5");
                }
                hashAlgorithm = System.Security.Cryptography.MD5.Create();
            }
            byte[] hashData = hashAlgorithm.ComputeHash(stream);
            return hashData;
        }

        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        private static string ByteArrayToHexString(byte[] buf)
        {
            // BitConverter writes bytes as dash-separated uppercase pairs, e.g. {0x0A, 0xFF} gives
            // "0A-FF", and removing the dashes leaves "0AFF".
            return BitConverter.ToString(buf).Replace("-", "");
        }
    }
}
