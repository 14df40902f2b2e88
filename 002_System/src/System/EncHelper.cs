/*
 * Converts objects to and from an encrypted text form and adds small string helpers. Encoding
 * serializes to JSON, encodes it as UTF-8, compresses it with GZip, encrypts it with AES under a
 * fresh random IV and then applies Base64; decoding reverses those steps and expects the 16-byte
 * IV at the front of the cipher bytes. privatekey is shared by get_enc_data_str, get_dec_data_str,
 * DecryptStr and DecryptStrZip, while Decrypt and Encrypt also take a caller key. ToFixedLength
 * separately folds a string into a short hex-digit code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace System
{
    public static class EncHelper
    {
        /// <summary>
        /// Decoded with Convert.FromBase64String on each use; the decoded length must be a valid
        /// AES key size (16, 24 or 32 bytes) or setting provider.Key throws.
        /// </summary>
        static string privatekey = "BASE64_AES_KEY_PLACEHOLDER";

        /// <summary>
        /// Null, empty or whitespace input and text starting with "{" are returned as is, so plain
        /// JSON files still load; anything else is decrypted and can throw on bad Base64, a wrong
        /// key or corrupt data.
        /// </summary>
        public static string get_dec_str_safe(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }

            if (str.Trim().StartsWith("{"))
            {
                return str;
            }

            // Deserializing to string unwraps the JSON string literal produced when
            // get_enc_data_str serialized already serialized text.
            return get_dec_data_str<string>(str);
        }

        public static string StringToBase64(this string input)
        {
            try
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
            }
            catch (Exception ex)
            {
                // Null input makes GetBytes throw, so null is returned.
                return input;
            }
        }

        public static string Base64ToString(this string input)
        {
            try
            {
                var bits = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(bits);
            }
            catch (Exception ex)
            {
                // Invalid Base64 is returned unchanged, so callers cannot tell decoded from
                // undecoded output.
                return input;
            }
        }

        public static T get_dec_data_str<T>(string str)
        {
            var bits = DecompressZip(DecryptBytes(Convert.FromBase64String(str), privatekey));
            var dataret = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bits, 0, bits.Length));
            return dataret;
        }

        public static string get_enc_data_str(this object rstinfo)
        {
            // A string argument is serialized too and gains quotes; readers must deserialize back
            // to string to undo this.
            var strinfo = JsonConvert.SerializeObject(rstinfo);
            var str = Convert.ToBase64String(Encrypt(CompressZip(strinfo), privatekey));
            return str;
        }

        static byte[] CompressZip(string json)
        {
            //支持中文
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(json);
            using (var stream = new MemoryStream())
            {
                // The GZipStream is disposed before ToArray so its final block and trailer reach
                // the MemoryStream; ToArray still works after the stream is closed.
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
                {
                    zip.Write(buffer, 0, buffer.Length);
                    zip.Flush();
                }
                buffer = stream.ToArray();
            }
            return buffer;
        }


        static byte[] DecompressZip(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                using (var zip = new GZipStream(stream, CompressionMode.Decompress))
                {
                    using (var mstream = new MemoryStream())
                    {
                        zip.CopyTo(mstream);
                        return mstream.ToArray();
                    }
                }
            }
        }







        #region 解密-new
        public static string Decrypt(string input, string key)
        {
            return Decrypt(Convert.FromBase64String(input), key);
        }

        public static T DecryptStr<T>(string input, string key)
        {
            var json = Decrypt(Convert.FromBase64String(input), key);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T DecryptStr<T>(string input)
        {
            var json = Decrypt(Convert.FromBase64String(input), privatekey);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T DecryptStrZip<T>(string str)
        {
            var bits = DecryptBytes(Convert.FromBase64String(str), privatekey);
            var dataret = DecompressZip(bits);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(dataret, 0, dataret.Length));
        }

        static byte[] DecryptBytes(byte[] input, string key)
        {
            var bytesKey = Convert.FromBase64String(key);
            using (var provider = Aes.Create())
            {
                provider.Padding = PaddingMode.PKCS7;
                provider.Key = bytesKey;

                // AES uses 128-bit blocks, so this takes the 16-byte IV prefix written by Encrypt;
                // input shorter than that makes Array.Copy throw.
                var iv = new byte[(int)provider.BlockSize / 8];
                Array.Copy(input, 0, iv, 0, iv.Length);
                provider.IV = iv;

                using (var decryptor = provider.CreateDecryptor())
                {
                    using (var ms = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(input, iv.Length, input.Length - iv.Length);
                            // PKCS7 padding is checked and removed here; a wrong key or damaged
                            // data typically fails at this point with a CryptographicException.
                            cryptoStream.FlushFinalBlock();
                            return ms.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AES 解密
        /// </summary>
        /// <param name="input">待解密数据</param>
        /// <param name="key">Base64</param>
        public static string Decrypt(byte[] input, string key)
        {
            var bytesKey = Convert.FromBase64String(key);

            var bytesIV = input.Take(16).ToArray();
            var bytesData = input.Skip(16).ToArray();

            using (var provider = Aes.Create())
            {
                provider.Padding = PaddingMode.PKCS7;
                provider.Key = bytesKey;
                provider.IV = bytesIV;
                using (var decryptor = provider.CreateDecryptor())
                {
                    using (var ms = new MemoryStream(bytesData))
                    {
                        using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
                            {
                                var data = Encoding.UTF8.GetBytes(reader.ReadToEnd());
                                return Encoding.UTF8.GetString(data, 0, data.Length);
                            }
                        }
                    }
                }
            }
        }
        #endregion


        public static byte[] Encrypt(string input, string key)
        {
            return Encrypt(Encoding.UTF8.GetBytes(input), key);
        }

        public static byte[] Encrypt(byte[] inputBytes, string key)
        {
            try
            {
                var bytesKey = Convert.FromBase64String(key);

                using (var provider = Aes.Create())
                {
                    provider.Padding = PaddingMode.PKCS7;
                    provider.Key = bytesKey;
                    // A new random IV on each call means identical input encrypts to different
                    // bytes.
                    provider.GenerateIV();

                    using (var encryptor = provider.CreateEncryptor())
                    {
                        using (var ms = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                            {
                                // The IV is written straight to ms, outside the cipher, so it
                                // precedes the ciphertext in clear form.
                                ms.Write(provider.IV, 0, provider.IV.Length);
                                cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                                cryptoStream.FlushFinalBlock();

                                return ms.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a key of invalid length, yields an empty array instead of
                // an exception.
                return new byte[] { };
            }
        }

        public static string ToFixedLength(this string input, int fixedLength = 6)
        {
            if (input == null)
            {
                return string.Empty;
            }

            if (fixedLength % 2 != 0)
            {
                input += "-";
            }

            // An odd fixedLength first appends "-"; input shorter than fixedLength comes back
            // unpadded, e.g. "abc" with the default returns "abc".
            if (input.Length < fixedLength)
            {
                return input;
            }

            // Appends the digits 0, 1, 2… up to a multiple of 6; a length already divisible by 6
            // gets six more, e.g. a 7-character input gains "01234" and becomes 12.
            var addLength = 6 - input.Length % 6;
            for (int i = 0; i < addLength; i++)
            {
                input += i.ToString();
            }

            // Each pass turns every pair of characters into one hex digit and drops an odd last
            // character: 12 becomes 6, while 18 becomes 9, then 4, which the padding below fills
            // out to six.
            while (input.Length > 6)
            {
                var temp = "";
                for (int i = 0; i < input.Length - 1; i += 2)
                {
                    // Adds the two characters' hash codes and keeps the low byte; the next line
                    // keeps that byte's last hex digit.
                    var code = (byte)((input[i].GetHashCode() + input[i + 1].GetHashCode()) & 0XFF);
                    temp += code.ToString("X2").Last().ToString();
                }

                input = temp;
            }

            if (input.Length < 6)
            {
                input = input.PadLeft(6, '0');
            }
            else
            {
                input = input.Substring(0, 6).PadLeft(6, '0');
            }

            return input;
        }
    }
}
