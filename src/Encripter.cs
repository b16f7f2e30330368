using System;
using System.Security.Cryptography;
using System.Text;

namespace VigiaKhipu
{
    public static class Encripter
    {
        /// <summary>
        /// Decrypts a stored account link: Base64 text holding a 16-byte IV followed by the
        /// AES-CBC cipher text. The key is the Base64 value "clave" of section "Encripter" in the
        /// configuration file.
        /// </summary>
        public static string Decrypt(string textoCifrado)
        {
            byte[] datos = Convert.FromBase64String(textoCifrado);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(Config.ReadValue("Encripter", "clave"));
                byte[] iv = new byte[16];
                Array.Copy(datos, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform descifrador = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(descifrador.TransformFinalBlock(datos, 16, datos.Length - 16));
                }
            }
        }
    }
}
