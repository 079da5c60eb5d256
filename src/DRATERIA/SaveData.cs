/*
 * Serializes a derived save object with BinaryFormatter and encrypts the bytes with Rijndael
 * (128-bit block, CBC mode, PKCS7 padding). The file holds a 4-byte length followed by the
 * ciphertext, and Load reverses these steps. A derived class implements the public Save by calling
 * the protected Save with its path, password and key, and reads back through the static Load.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DRATERIA
{
    /// <summary>
    /// セーブ用のデータ
    /// </summary>
    [Serializable]
    public abstract class SaveData
    {
        /// <summary>
        /// セーブ
        /// </summary>
        /// <returns>
        /// セーブの結果
        /// <para> true  : セーブ成功</para>
        /// <para>false : セーブ失敗</para>
        /// </returns>
        public abstract  bool Save();

        /// <summary>
        /// セーブ
        /// </summary>
        /// <returns>
        /// セーブの結果
        /// <para> true  : セーブ成功</para>
        /// <para>false : セーブ失敗</para>
        /// </returns>
        /// 
        /// <param name="path">パス</param>
        /// <param name="password">暗号パスワード</param>
        /// <param name="key">パスワード</param>
        protected bool Save( string path, string password, string key )
        {
            // Exceptions from serialization, encryption or file access are not caught here and
            // reach the caller.
            bool saved = false;

            BinaryFormatter formatter = new BinaryFormatter();
            using ( MemoryStream stream = new MemoryStream() ) {
                // データをシリアライズ
                formatter.Serialize( stream, this );
                // Everything reachable from this instance is serialized, so each type in that
                // graph must be marked Serializable.
                byte[] dataBytes = stream.ToArray();

                // 暗号化
                using ( var crypto = new RijndaelManaged() ) {
                    crypto.Padding      = PaddingMode.PKCS7;
                    crypto.Mode         = CipherMode.CBC;
                    crypto.KeySize      = 256;
                    crypto.BlockSize    = 128;
                    byte[] keyBytes     = System.Text.Encoding.UTF8.GetBytes( key );
                    byte[] passBytes    = System.Text.Encoding.UTF8.GetBytes( password );
                    // The key's UTF-8 bytes become the cipher key and the password's become the
                    // IV. The IV must therefore be 16 bytes to match the 128-bit block, and the
                    // key must be a length Rijndael accepts.
                    using ( ICryptoTransform encryptor = crypto.CreateEncryptor( keyBytes, passBytes ) ) {
                        using ( MemoryStream encryptStream = new MemoryStream() ) {
                            using ( CryptoStream cryptoStream = new CryptoStream( encryptStream, encryptor, CryptoStreamMode.Write ) ) {
                                // バイト配列をストリームに書き込む
                                cryptoStream.Write( dataBytes, 0, dataBytes.Length );
                                // FlushFinalBlock writes the padded last block; without it the
                                // ciphertext would be cut short. Example: 100 serialized bytes pad
                                // to 112, so the file holds 4 + 112 = 116 bytes.
                                cryptoStream.FlushFinalBlock();

                                // 暗号化したバイト配列をファイルに書き込む
                                byte[] encryptBytes = encryptStream.ToArray();
                                // FileMode.Create overwrites any existing file at the path.
                                using ( FileStream fileStream = new FileStream( path, FileMode.Create, FileAccess.ReadWrite ) ) {
                                    using ( BinaryWriter writer = new BinaryWriter( fileStream ) ) {
                                        // データ容量
                                        writer.Write( encryptBytes.Length );
                                        // データ
                                        writer.Write( encryptBytes );

                                        saved = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return saved;
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <returns>
        /// ロードの結果
        /// <para>non-null : 読み込まれたオブジェクト</para>
        /// <para>null : ロード失敗</para>
        /// </returns>
        /// 
        /// <param name="path">パス</param>
        /// <param name="password">暗号パスワード</param>
        /// <param name="key">パスワード</param>
        protected static object Load( string path, string password, string key )
        {
            // データ
            object data = null;

            // ファイルが無ければ戻る
            if ( File.Exists( path ) == false ) {
                // A missing file gives null rather than an exception.
                return data;
            }

            try {
                using ( FileStream fileStream = new FileStream( path, FileMode.Open, FileAccess.Read ) ) {
                    using ( BinaryReader reader = new BinaryReader( fileStream ) ) {
                        // データ容量読み込み
                        int readSize    = reader.ReadInt32();
                        // 暗号データの読み込み
                        byte[] readBytes   = reader.ReadBytes( readSize );

                        // 暗号化の設定
                        using ( var crypto = new RijndaelManaged() ) {
                            crypto.Padding      = PaddingMode.PKCS7;
                            crypto.Mode         = CipherMode.CBC;
                            crypto.KeySize      = 256;
                            crypto.BlockSize    = 128;
                            // These must equal the values given to Save. A mismatch typically
                            // fails the padding check or deserialization, and both are turned into
                            // null below.
                            byte[] keyBytes     = System.Text.Encoding.UTF8.GetBytes( key );
                            byte[] passBytes    = System.Text.Encoding.UTF8.GetBytes( password );

                            // 復号化
                            using ( ICryptoTransform decryptor = crypto.CreateDecryptor( keyBytes, passBytes ) ) {
                                using ( MemoryStream stream = new MemoryStream( readBytes ) ) {
                                    using ( CryptoStream cryptoStream = new CryptoStream( stream, decryptor, CryptoStreamMode.Read ) ) {
                                        // Once padding is removed, the plaintext is shorter than
                                        // the ciphertext, so a buffer of the ciphertext length is
                                        // enough. The bytes past the plaintext stay zero and are
                                        // never reached by the deserializer.
                                        byte[] decryptBytes = new byte[readBytes.Length];
                                        // With throwOnEndOfStream false, reading stops at the end
                                        // of the decrypted data instead of throwing when fewer
                                        // bytes arrive.
                                        cryptoStream.ReadAtLeast( decryptBytes, decryptBytes.Length, false );

                                        // バイナリから逆シリアライズ
                                        using ( MemoryStream decryptStream = new MemoryStream( decryptBytes ) ) {
                                            BinaryFormatter formatter = new BinaryFormatter();
                                            try {
                                                data = formatter.Deserialize( decryptStream );
                                            } catch ( SerializationException ) {
                                                // Corrupt or mismatched data yields null instead of
                                                // an exception.
                                                data = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch ( Exception e ) when ( e is IOException || e is CryptographicException || e is ArgumentOutOfRangeException ) {
                // A truncated file raises EndOfStreamException, an IOException, and a negative
                // stored length makes ReadBytes throw ArgumentOutOfRangeException. Both end here
                // as null, while other exception types propagate.
                data = null;
            }

            return data;
        }
    }
}
