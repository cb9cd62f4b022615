// Stand-in for IdeaBlade DevForce's IdeaBlade.Util: tracing, hashing and encryption through .NET,
// and the remoting settings that PersistenceManager reads.
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IdeaBlade.Util
{
    public static class TraceFns
    {
        public static void WriteLineIf(bool condition, string message)
        {
            Trace.WriteLineIf(condition, message);
        }
    }

    public static class CryptoFns
    {
        /// <summary>MD5 of the text's UTF-16 bytes, as lower-case hex.</summary>
        public static string MD5HashUTF16ToString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>DES of the text's UTF-16 bytes, with key and IV from the first 8 bytes of the key's MD5; Base64 out.</summary>
        public static string SimpleDESEncrypt(string text, string key)
        {
            byte[] keyBytes = new byte[8];
            using (MD5 md5 = MD5.Create())
            {
                Array.Copy(md5.ComputeHash(Encoding.Unicode.GetBytes(key)), keyBytes, 8);
            }
            using (DES des = DES.Create())
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, des.CreateEncryptor(keyBytes, keyBytes), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.Unicode.GetBytes(text);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }

    public class IdeaBladeConfig
    {
        public static IdeaBladeConfig Instance { get; } = new IdeaBladeConfig();

        public RemotingConfig Remoting { get; } = new RemotingConfig();
    }

    public class RemotingConfig
    {
        public bool RemotePersistenceEnabled { get; set; }
        public string RemoteBaseUrl { get; set; }
    }
}
