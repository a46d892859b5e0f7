/*
 * Turns strings into Base64 AES text and back with one fixed key from `pass`, 128-bit blocks, CBC
 * mode and zero padding. EncryptString puts a fresh random IV in front of the UTF-8 bytes and
 * encrypts the whole buffer. DecryptString takes the first 16 decoded bytes as the IV and decrypts
 * the rest, which CBC chaining turns back into exactly the original bytes. Each call builds its
 * own provider, and any exception is logged and gives an empty string.
 */
using System;
using System.Text;

namespace ValriTia
{
    public static class CryptString
    {
        /// <summary>
        /// 使用する暗号化キーのサイズ
        /// </summary>
        private static int keySize = 128;

        /// <summary>
        /// 使用するブロック サイズ
        /// </summary>
        private static int blockSize = 128;

        /// <summary>
        /// 使用する暗号化キー。16文字 (128 bit)、24文字 (192 bit) および 32文字 (256 bit) のいずれかの長さのパスフレーズを指定できます。
        /// </summary>
        private static string pass = "PLACEHOLDER_KEY1";

        /// <summary>
        /// 暗号化する
        /// </summary>
        /// <param name="prmInput">対象文字列</param>
        /// <returns>変換結果</returns>
        public static String EncryptString(String prmInput)
        {
            // An empty result is also what any failure, such as a null input, returns; the cause
            // goes only to the log.
            string result = "";

            try
            {
                //AES暗号化サービスプロバイダ
                System.Security.Cryptography.AesCryptoServiceProvider aesCSP = new System.Security.Cryptography.AesCryptoServiceProvider();

                // ブロック サイズを設定
                aesCSP.BlockSize = blockSize;
                //暗号化キーのサイズ（ビット単位）
                aesCSP.KeySize = keySize;
                //初期化ベクター
                aesCSP.GenerateIV();
                //暗号化キー
                aesCSP.Key = System.Text.Encoding.UTF8.GetBytes(pass);
                //アルゴリズムの動作モード
                aesCSP.Mode = System.Security.Cryptography.CipherMode.CBC;
                //アルゴリズムのパディング方法
                aesCSP.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                //文字列をバイト型配列に変換する
                byte[] src = System.Text.Encoding.UTF8.GetBytes(prmInput);

                //IVとSrcを結合する
                byte[] fullSrc = new byte[aesCSP.IV.Length + src.Length];
                // The random IV is itself encrypted as the first plaintext block, and
                // DecryptString relies on this layout.
                Array.Copy(aesCSP.IV, fullSrc, aesCSP.IV.Length);
                Array.Copy(src, 0, fullSrc, aesCSP.IV.Length, src.Length);

                //変換する
                using (System.Security.Cryptography.ICryptoTransform encrypto = aesCSP.CreateEncryptor())
                {
                    // Example: a 5-byte input gives a 21-byte buffer, zero-padded to 32 bytes, so
                    // the result is 32 bytes and 44 Base64 characters.
                    byte[] dest = encrypto.TransformFinalBlock(fullSrc, 0, fullSrc.Length);

                    //バイト型配列からBase64形式の文字列に変換
                    result = Convert.ToBase64String(dest);
                }
            }
            catch(Exception e)
            {
                Log.Output(Log.LogKindError, "文字列暗号化時にエラー発生", e.ToString(), false);
            }
            return result;
        }

        /// <summary>
        /// 復号化する
        /// </summary>
        /// <param name="prmInput">対象文字列</param>
        /// <returns>変換結果</returns>
        public static string DecryptString(String prmInput)
        {
            string result = "";

            try
            {

                //AES暗号化サービスプロバイダ
                System.Security.Cryptography.AesCryptoServiceProvider aesCSP = new System.Security.Cryptography.AesCryptoServiceProvider();

                // ブロック サイズを設定
                aesCSP.BlockSize = blockSize;
                //暗号化キーのサイズ（ビット単位）
                aesCSP.KeySize = keySize;
                //暗号化キー
                aesCSP.Key = System.Text.Encoding.UTF8.GetBytes(pass);
                //アルゴリズムの動作モード
                aesCSP.Mode = System.Security.Cryptography.CipherMode.CBC;
                //アルゴリズムのパディング方法
                aesCSP.Padding = System.Security.Cryptography.PaddingMode.Zeros;

                //Base64形式の文字列からバイト型配列に変換
                byte[] src = System.Convert.FromBase64String(prmInput);

                //IV,Srcを分解する
                byte[] iv = new byte[16];
                // The first decoded block is the encrypted IV block. Used as the IV for the
                // remaining blocks, it makes the next block decrypt to the first bytes of the
                // original text, so the IV never reappears. Input shorter than 16 bytes makes this
                // copy throw, and the method returns an empty string.
                Array.Copy(src, 0, iv, 0, 16);
                aesCSP.IV = iv;

                byte[] realSrc = new byte[src.Length - 16];
                Array.Copy(src, 16, realSrc, 0, src.Length - 16);

                //変換する
                using (System.Security.Cryptography.ICryptoTransform decrypto = aesCSP.CreateDecryptor())
                {
                    byte[] dest = decrypto.TransformFinalBlock(realSrc, 0, realSrc.Length);

                    //文字列に変換する
                    result = System.Text.Encoding.UTF8.GetString(dest);

                    //（問題）パディング処理された最後尾にnull文字が含まれているので除去する
                    //※これをしないとTrim()が実行できない
                    result = result.Replace("\0", "");
                }
            }
            catch(Exception e)
            {
                Log.Output(Log.LogKindError, "文字列復号化時にエラー発生", e.ToString(), false);
            }
            return result;
        }
    }
}
