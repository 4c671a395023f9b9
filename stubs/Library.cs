// ERP stand-in (stubs/): the Shared.Library part of the ERP client library, which can't be had here.
// Only the members that src/ calls: the result that every call answers (and every web method sends
// as its JSON body), its codes, the conversions and the token cipher.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Shared.Library
{
    public enum ErrorCodes { SUCCESS = 0, ServiceError = 1, LOGIN_ERROR = 2, INVALID_PARAMS = 3 }

    public enum DataAccess { Table }

    public enum EnumConnectionMode { AUTO_COMMIT, MANUAL_COMMIT }

    public class CResult
    {
        public int retType;
        public string retDesc;
        public object retData;
        public object retParams;
        public int affectedRows;

        public CResult() { }

        public CResult(int lRet, string desc, object data = null)
        {
            retType = lRet;
            retDesc = desc;
            retData = data;
        }
    }

    public static class CShared
    {
        public static string ToStr(object value)
        {
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(object value)
        {
            double d;
            return double.TryParse(ToStr(value), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static bool ToBool(object value)
        {
            string s = ToStr(value).Trim().ToUpperInvariant();
            return s == "Y" || s == "1" || s == "TRUE";
        }
    }

    /// <summary>AES keyed by the SHA-256 of the key text; a random IV leads the Base64 text.</summary>
    public static class Encryption
    {
        public static string Encrypt(string key, string text)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string Decrypt(string key, string text)
        {
            byte[] all = Convert.FromBase64String(text);
            using (Aes aes = Create(key))
            {
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(all, 16, all.Length - 16));
            }
        }

        private static Aes Create(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }
    }
}
