/*
 * Reads values from an INI file with a small line parser modelled on the Win32
 * GetPrivateProfileString signature. Decrypt turns Base64 text back into a string with AES, using
 * a key and IV hashed from V_Key. V_Key must be set before Decrypt is called.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 配置文件 config.ini 的读取和解密
/// </summary>
public class Config
{
    /// <summary>
    /// 解密密钥，由本机信息组成
    /// </summary>
    public static string V_Key = string.Empty;

    /// <summary>
    /// 读取 INI 文件中 section 下 key 的值；文件、节或键不存在时返回 def。返回值的长度
    /// </summary>
    public static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath)
    {
        string value = def;
        if (File.Exists(filePath))
        {
            string current = null;
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                // Requiring eq > 0 skips lines with no '=' and lines that begin with '='.
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A header changes the current section. Keys match only inside the requested
                    // section, case-insensitively, and the first match wins.
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    value = line.Substring(eq + 1).Trim();
                    break;
                }
            }
        }
        // At most size - 1 characters are kept, so a size of 10 keeps 9. With a size of 0,
        // Substring gets a length of -1 and throws.
        if (value.Length > size - 1)
        {
            value = value.Substring(0, size - 1);
        }
        retVal.Clear().Append(value);
        return value.Length;
    }

    /// <summary>
    /// 解密配置值：Base64 文本，AES-256-CBC，密钥为 V_Key 的 SHA256，向量为 V_Key 的 MD5
    /// </summary>
    public static string Decrypt(string text)
    {
        // Malformed Base64 throws FormatException here. A wrong V_Key usually fails later, at
        // TransformFinalBlock, with a padding error.
        byte[] data = Convert.FromBase64String(text);
        byte[] keyBytes = Encoding.UTF8.GetBytes(V_Key);
        using (Aes aes = Aes.Create())
        using (SHA256 sha256 = SHA256.Create())
        using (MD5 md5 = MD5.Create())
        {
            // SHA-256 gives the 32 bytes AES-256 needs and MD5 gives the 16-byte IV, so the same
            // V_Key always yields the same key and IV.
            aes.Key = sha256.ComputeHash(keyBytes);
            aes.IV = md5.ComputeHash(keyBytes);
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
