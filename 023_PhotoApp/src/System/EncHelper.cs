/*
 * Converts objects to and from a text token by serializing to JSON, gzipping, AES-encrypting with
 * a fresh IV prepended to the ciphertext, and Base64-encoding, and reading runs the same steps in
 * reverse. get_enc_data_str and get_dec_data_str, along with its twin DecryptStrZip, cover the
 * full pipeline with the shared privatekey. Decrypt, DecryptStr and Encrypt work on data without
 * the gzip layer and can take an explicit key. Every encrypted blob starts with a 16-byte IV, so
 * each decryptor here needs the exact bytes Encrypt produced.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace System {
    public class EncHelper {
        /// <summary>
        /// Base64 text decoded into the AES key on every call; the decoded length must be a valid
        /// AES key size (16, 24 or 32 bytes) or assigning Key throws.
        /// </summary>
        protected static string privatekey = "REPLACE_WITH_BASE64_AES_KEY";

        /// <summary>
        /// Inverse of get_enc_data_str: Base64, decrypt, gunzip, then UTF-8 JSON to T; input not
        /// made by that method typically throws at one of these stages.
        /// </summary>
        internal static T get_dec_data_str<T>(string str) {
            byte[] cryptobytes = Convert.FromBase64String(str);
            byte[] tempbytes = DecryptBytes(cryptobytes, privatekey);
            byte[] bytes2 = DecompressZip(tempbytes);
            var jsonstr = Encoding.UTF8.GetString(bytes2, 0, bytes2.Length);
            return JsonConvert.DeserializeObject<T>( jsonstr);
        }
        
        internal static string get_enc_data_str(object rstinfo) {
            var jsonstr = JsonConvert.SerializeObject(rstinfo);
            var zipbytes = CompressZip(jsonstr);
            var cryptobytes = Encrypt(zipbytes, privatekey);
            var str = Convert.ToBase64String(cryptobytes);
            return str;
        }

        //gzip 压缩
        private static byte[] CompressZip(string json) {
            var bytes = Encoding.UTF8.GetBytes(json);
            using (var msi = new MemoryStream()) {
                using (GZipStream gzi = new GZipStream(msi, CompressionMode.Compress)) {
                    gzi.Write(bytes, 0, bytes.Length);
                    gzi.Flush();
                }
                // Read only after the gzip stream is disposed, since disposing writes its final
                // block and footer; MemoryStream.ToArray still works once the stream is closed.
                bytes = msi.ToArray();
            }
            return bytes;
        }

        //gzip 解压
        private static byte[] DecompressZip(byte[] data) {
            byte[] tempData;
            using (MemoryStream ms = new MemoryStream(data)) {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress)) {
                    using (MemoryStream msOut = new MemoryStream()) {
                        gz.CopyTo(msOut);
                        tempData = msOut.ToArray();
                    }
                }
            }
            return tempData;
        }

        internal static string Decrypt(string input, string key) {
            var inputArray = Convert.FromBase64String(input);
            return Decrypt(inputArray, key);
        }

        /// <summary>
        /// Expects IV plus ciphertext whose plaintext is JSON text with no gzip layer, as
        /// Encrypt(string, key) produces.
        /// </summary>
        internal static T DecryptStr<T>(string input, string key) {
            var inputArray = Convert.FromBase64String(input);
            var str = Decrypt(inputArray, key);
            return JsonConvert.DeserializeObject<T>(str);
        }

        internal static T DecryptStr<T>(string input) {
            var inputArray = Convert.FromBase64String(input);
            var str = Decrypt(inputArray, privatekey);
            return JsonConvert.DeserializeObject<T>(str);
        }

        /// <summary>
        /// Performs exactly the same steps as get_dec_data_str, so either one reads tokens from
        /// get_enc_data_str.
        /// </summary>
        internal static T DecryptStrZip<T>(string str) {
            var cryptobytes = Convert.FromBase64String(str);
            var tempbytes = DecryptBytes(cryptobytes, privatekey);
            var bytes2 = DecompressZip(tempbytes);
            var jsonstr = Encoding.UTF8.GetString(bytes2, 0, bytes2.Length);
            return JsonConvert.DeserializeObject<T>(jsonstr);
        }

        private static byte[] DecryptBytes(byte[] input, string key) {
            var keyArray = Convert.FromBase64String(key);
            byte[] bytes;
            using (var decryptor = Aes.Create()) {
                decryptor.Padding = PaddingMode.PKCS7;
                decryptor.Key = keyArray;

                // AES has a 128-bit block, so the IV is the first 16 bytes of input; a 48-byte
                // input gives a 16-byte IV and 32 bytes of ciphertext, which decrypt to 16 to 31
                // bytes once padding is stripped. Input shorter than 16 bytes makes Array.Copy
                // throw.
                var iv = new byte[decryptor.BlockSize / 8];
                Array.Copy(input, 0, iv, 0, iv.Length);
                decryptor.IV = iv;
                using (var bTransform = decryptor.CreateDecryptor())
                using (var mStream = new MemoryStream()) {
                    using (var cStream = new CryptoStream(mStream, bTransform, CryptoStreamMode.Write)) {
                        cStream.Write(input, iv.Length, input.Length - iv.Length);
                        // FlushFinalBlock decrypts the last block and removes the PKCS7 padding,
                        // so mStream must be read after it or the tail of the plaintext is
                        // missing.
                        cStream.FlushFinalBlock();
                        bytes = mStream.ToArray();
                    }
                }
            }
            return bytes;
        }

        /// <summary>
        /// Uses the same IV-prefix layout as DecryptBytes but streams the plaintext through a UTF-8
        /// reader and returns text, so it only suits payloads that were UTF-8 strings before
        /// encryption.
        /// </summary>
        internal static string Decrypt(byte[] input, string key) {
            var keyArray = Convert.FromBase64String(key);
            var IV = input.Take(16).ToArray();
            var bytes2 = input.Skip(16).ToArray();
            byte[] bytes;
            using (var decryptor = Aes.Create()) {
                decryptor.Padding = PaddingMode.PKCS7;
                decryptor.Key = keyArray;
                decryptor.IV = IV;
                using (var bTransform = decryptor.CreateDecryptor())
                using (var mStream = new MemoryStream(bytes2)) {
                    using (var cStream = new CryptoStream(mStream, bTransform, CryptoStreamMode.Read))
                    using (var sw = new StreamReader(cStream, Encoding.UTF8)) {
                        var readStr = sw.ReadToEnd();
                        bytes = Encoding.UTF8.GetBytes(readStr);
                    }
                }
            }
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        internal static byte[] Encrypt(string input, string key) {
            return Encrypt(Encoding.UTF8.GetBytes(input), key);
        }

        internal static byte[] Encrypt(byte[] inputBytes, string key) {
            try {
                var keyArray = Convert.FromBase64String(key);
                byte[] bytes;
                using (var encryptor = Aes.Create()) {
                    encryptor.Padding = PaddingMode.PKCS7;
                    encryptor.Key = keyArray;
                    // A random IV per call makes the same input encrypt to different bytes each
                    // time; the IV survives only because it is prepended to the output.
                    encryptor.GenerateIV();
                    using (var bTransform = encryptor.CreateEncryptor())
                    using (var mStream = new MemoryStream()) {
                        using (var cStream = new CryptoStream(mStream, bTransform, CryptoStreamMode.Write)) {
                            // Written straight to mStream, bypassing the cipher, before any data
                            // passes through cStream, so the output begins with the plain IV that
                            // the decrypt methods read back.
                            mStream.Write(encryptor.IV, 0, encryptor.IV.Length);
                            cStream.Write(inputBytes, 0, inputBytes.Length);
                            cStream.FlushFinalBlock();
                            // For example, 20 input bytes pad to 32, giving 16 + 32 = 48 output
                            // bytes, while 32 input bytes gain a whole padding block, giving 16 +
                            // 48 = 64.
                            bytes = mStream.ToArray();
                        }
                    }
                }
                return bytes;
            }
            catch (Exception) {
                throw;
            }


        }
    }
}
