/*
 * Hashing, symmetric encryption and small encoding helpers exposed to Lua. The MD5 helpers return
 * lowercase hex digests. Encrypt and Decrypt run Rijndael with a key and an IV that are each the
 * MD5 of a text, and they carry the ciphertext as hex. GenVersionSign and CheckVersionSign build
 * and check a number whose last two digits are random. Mac2No and No2Mac convert a 12-digit hex
 * string to and from a positional notation whose digits are the characters of chars.
 */
using SLua;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using LitJson;

namespace PokeMon
{
    [CustomLuaClass]
    public class Cryption
    {
        public static string getFileMd5(string filePath)
        {
            return getDataMd5(File.ReadAllBytes(filePath));
        }

        public static string getMd5Hash(string input)
        {
            MD5 md = MD5.Create();
            // Encoding.Default depends on the platform, so the same text can hash differently
            // where the default code page differs.
            byte[] buffer = md.ComputeHash(Encoding.Default.GetBytes(input));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < buffer.Length; i++)
            {
                builder.Append(buffer[i].ToString("x2"));
            }
            return builder.ToString();
        }

        public static string getDataMd5(byte[] bytes)
        {
            MD5 md = MD5.Create();
            byte[] buffer = md.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < buffer.Length; i++)
            {
                builder.Append(buffer[i].ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// The comparison ignores case, so a digest given in uppercase hex still matches the
        /// lowercase form that getMd5Hash produces.
        /// </summary>
        public static bool verifyMd5Hash(string input, string hash)
        {
            string hashOfInput = getMd5Hash(input);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            return (comparer.Compare(hashOfInput, hash) == 0);
        }

        public static string Encrypt(string s, string key, string iv)
        {
            using (RijndaelManaged managed = new RijndaelManaged())
            {
                MD5 md = MD5.Create();
                // MD5 yields 16 bytes, so the key is 128 bits and the IV fits the default 128-bit
                // block, whatever the lengths of the key and iv texts. RijndaelManaged defaults to
                // CBC mode with PKCS7 padding.
                byte[] buffer = md.ComputeHash(Encoding.Default.GetBytes(key));
                byte[] ivHash = md.ComputeHash(Encoding.Default.GetBytes(iv));
                managed.Key = buffer;
                managed.IV = ivHash;
                ICryptoTransform transform = managed.CreateEncryptor(managed.Key, managed.IV);
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(cryptoStream))
                        {
                            writer.Write(s);
                        }
                        byte[] bytes = stream.ToArray();
                        // BitConverter gives dash-separated pairs such as 0A-1B, so removing the
                        // dashes leaves uppercase hex, two characters per byte.
                        return BitConverter.ToString(bytes).Replace("-", string.Empty);
                    }
                }
            }
        }

        public static string Decrypt(string s, string key, string iv)
        {
            try
            {
                // Each pair of hex characters becomes one byte, and an odd trailing character is
                // ignored. Decryption needs the same key and iv texts that Encrypt used.
                byte[] buffer = new byte[s.Length / 2];
                for (int i = 0; i < buffer.Length; i++)
                {
                    string str = s.Substring(2 * i, 2);
                    buffer[i] = (byte)Convert.ToInt32(str, 0x10);
                }
                string plainText = null;
                using (RijndaelManaged managed = new RijndaelManaged())
                {
                    MD5 md = MD5.Create();
                    byte[] keyHash = md.ComputeHash(Encoding.Default.GetBytes(key));
                    byte[] ivHash = md.ComputeHash(Encoding.Default.GetBytes(iv));
                    managed.Key = keyHash;
                    managed.IV = ivHash;
                    ICryptoTransform transform = managed.CreateDecryptor(managed.Key, managed.IV);
                    using (MemoryStream stream = new MemoryStream(buffer))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read))
                        {
                            using (StreamReader reader = new StreamReader(cryptoStream))
                            {
                                plainText = reader.ReadToEnd();
                            }
                        }
                    }
                }
                return plainText;
            }
            catch (Exception exception)
            {
                // Any failure, such as bad hex, a wrong key or broken padding, is logged and
                // reported as null.
                Console.WriteLine(exception.Message);
                return null;
            }
        }

        /// <summary>
        /// The result has the form (b*20 + r)*100 + r, where b = nBase % 100 and r is in 0..98. For
        /// nBase 123 and r 45 this is (460+45)*100+45 = 50545.
        /// </summary>
        public static int GenVersionSign(int nBase)
        {
            System.Random rand = new System.Random(1 + DateTime.Now.Millisecond);
            int rand2 = rand.Next(0, 99);
            return (((nBase % 100) * 7 + (nBase % 100) * 13 + rand2) * 100 + rand2);
        }

        public static bool CheckVersionSign(int versionSign, int nBase)
        {
            // Takes r back from the last two digits and rebuilds the value: for nBase 123, 50545
            // gives r 45, and (23*20+45)*100+45 = 50545, so the check passes.
            int rand = versionSign % 100;
            int xxxx = (nBase % 100) * 7 + (nBase % 100) * 13 + rand;
            return (versionSign == (xxxx * 100 + rand));
        }

        private static string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz-_";

        /// <summary>
        /// Reads the 12 hex digits as one number and writes it in base chars.Length, least
        /// significant digit first. A value of zero gives an empty string, and ulong.Parse throws
        /// on a non-hex character.
        /// </summary>
        public static string Mac2No(string mac)
        {
            if (mac.Length != 12)
            {
                return null;
            }
            ulong value = ulong.Parse(mac, System.Globalization.NumberStyles.HexNumber);
            string str = string.Empty;
            while (value > 0L)
            {
                Console.WriteLine("value={0}, res = {1}", value, str);
                str = str + chars[(int)(value % ((ulong)chars.Length))];
                value = value / ((ulong)chars.Length);
            }
            Console.WriteLine(str);
            return str;
        }

        /// <summary>
        /// Looks up each character's position in chars and returns null on any character not found.
        /// It then rebuilds the number from the last character back, reversing Mac2No's digit
        /// order, and pads the hex result with zeros to 12 digits.
        /// </summary>
        public static string No2Mac(string no)
        {
            ulong value = 0L;
            int[] numArray = new int[no.Length];
            for (int i = 0; i < no.Length; i++)
            {
                char ch = no[i];
                int index = 0;
                while (index < chars.Length)
                {
                    if (ch == chars[index])
                    {
                        numArray[i] = index;
                        break;
                    }
                    index++;
                }
                if (index >= chars.Length)
                {
                    return null;
                }
            }
            for (int j = numArray.Length - 1; j >= 0; j--)
            {
                value = (value * ((ulong)chars.Length)) + ((ulong)numArray[j]);
            }
            Console.WriteLine("value = {0}", value);
            string str = Convert.ToString((long)value, 0x10).PadLeft(12, '0');
            Console.WriteLine("res = {0}", str);
            return str;
        }
    }
}
