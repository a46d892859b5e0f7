/*
 * Encrypts one file into another with RijndaelManaged and decrypts it back, using the static key
 * and iv fields shared by both methods, so a file decrypts only with the same key and iv it was
 * encrypted with. Each method streams 1024-byte chunks through a CryptoStream. Any exception is
 * passed to Log.Output and not rethrown, so callers get no sign of failure from the method.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace ValriTia
{
    /// <summary>
    /// 文字列を暗号化&複合化を行うクラス（ファイル版）
    /// </summary>
    public static class CryptFile
    {
        // 暗号化と複合化に使う共通鍵（32バイト、プレースホルダー）
        private static byte[] key = new byte[32];
        // 暗号化と複合化に使う初期化ベクトル（16バイト、プレースホルダー）
        private static byte[] iv = new byte[16];

        /// <summary>
        /// ファイルを暗号化する
        /// </summary>
        /// <param name="prmSrcFile">暗号化元ファイル名</param>
        /// <param name="prmDstFile">暗号化先ファイル名</param>
        public static void EncryptFile(string prmSrcFile, string prmDstFile)
        {
            try
            {
                //RijndaelManagedオブジェクトを作成
                RijndaelManaged rijndael = new RijndaelManaged();

                //共通鍵と初期化ベクタを設定
                rijndael.Key = key;
                // RijndaelManaged defaults to a 128-bit block with CBC mode and PKCS7 padding, so
                // the 16-byte iv matches the block size and the output is padded to a multiple of
                // 16 bytes.
                rijndael.IV = iv;

                //ファイルストリーム
                FileStream writer =
                    new FileStream(prmDstFile, FileMode.Create, System.IO.FileAccess.Write);

                //暗号化
                //対称暗号アルゴリズムオブジェクトの作成
                ICryptoTransform encryptor = rijndael.CreateEncryptor();
                //CryptoStreamの作成
                CryptoStream cs = new CryptoStream(writer, encryptor, CryptoStreamMode.Write);
                // The destination is already created with FileMode.Create before this line, so a
                // source that cannot be opened leaves an empty destination file behind.
                FileStream reader = new FileStream(prmSrcFile, FileMode.Open, System.IO.FileAccess.Read);
                byte[] buffer = new byte[1024];
                int l;
                while ((l = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cs.Write(buffer, 0, l);
                }
                reader.Close();
                // Closing the CryptoStream writes the final padded block into writer, and it has
                // to happen before the encrypted file is complete.
                cs.Close();
                encryptor.Dispose();
                writer.Close();
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "ファイル暗号化時にエラー発生", ex.ToString());
            }

            return;
        }

        /// <summary>
        /// ファイルを複合化する
        /// </summary>
        /// <param name="prmSrcFile">暗号化元ファイル</param>
        /// <param name="prmDstFile">暗号化先ファイル</param>
        public static void DecryptFile(string prmSrcFile, string prmDstFile)
        {
            try
            {
                //RijndaelManaged オブジェクトを作成
                RijndaelManaged rijndael = new RijndaelManaged();

                //共通鍵を設定
                rijndael.Key = key;
                rijndael.IV = iv;

                //復号化
                FileStream reader = new FileStream(prmSrcFile, FileMode.Open, System.IO.FileAccess.Read);
                //対称暗号アルゴリズムオブジェクトの作成
                ICryptoTransform decryptor = rijndael.CreateDecryptor();
                //CryptoStreamの作成
                CryptoStream cs = new CryptoStream(reader,
                    decryptor, CryptoStreamMode.Read);

                FileStream writer = new FileStream(prmDstFile, FileMode.Create, System.IO.FileAccess.Write);
                byte[] buffer = new byte[1024];
                int l;
                // Reading through the CryptoStream removes the padding at the end; a different key
                // or a damaged file shows up here as an exception that the catch logs.
                while ((l = cs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writer.Write(buffer, 0, l);
                }
                writer.Close();
                cs.Close();
                decryptor.Dispose();
                reader.Close();
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "ファイル複合化時にエラー発生", ex.ToString());
            }
        }
    }
}
