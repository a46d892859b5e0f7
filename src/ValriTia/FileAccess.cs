/*
 * Static file-system helpers that each work alone. DeleteDirectorySync empties a tree depth-first
 * through DeleteFileSync and itself, then blocks until the directory is gone. The other helpers
 * clear a read-only flag, and read or overwrite whole text files as Shift_JIS. DeleteFileSync is
 * also used by the XML version and schedule writers.
 */
using System.Text;

namespace ValriTia
{
    public class FileAccess
    {
        /// <summary>
        /// サブディレクトリ付きの削除、削除後ディレクトリが無くなるまで無限ループで待つ。
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="recursive">サブディレクトリ有無</param>
        public static void DeleteDirectorySync(string path, bool recursive)
        {
            // サブディレクトリ有無時の再帰削除
            if (recursive)
            {
                string[] files = System.IO.Directory.GetFiles(path);
                string[] directories = System.IO.Directory.GetDirectories(path);
                // ファイル削除
                foreach (var file in files)
                {
                    // Normal clears a read-only flag first, so File.Delete does not refuse the
                    // file.
                    System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                    FileAccess.DeleteFileSync(file);
                }
                // サブディレクトリの再帰呼出
                foreach (var directory in directories)
                {
                    DeleteDirectorySync(directory, true);
                }
            }
    
            // Non-recursive delete: a directory that still has entries makes this throw an
            // IOException.
            System.IO.Directory.Delete(path, false);
    
            // Spins without pause until the path no longer exists, so the call returns only once
            // the directory is gone, and never returns if it stays.
            while (System.IO.Directory.Exists(path))
            { }
        }
    
        /// <summary>
        /// ファイルを削除する。
        /// </summary>
        /// <param name="path">パス</param>
        public static void DeleteFileSync(string path)
        {
            System.IO.File.Delete(path);
        }

        public static void SetNoReadOnly(string prmFileName)
        {
            //ファイルチェック
            if (System.IO.File.Exists(prmFileName))
            {
                //設定されている属性を取得
                System.IO.FileAttributes retAttr = System.IO.File.GetAttributes(
                    prmFileName);

                //属性値から読み取り専用属性削除
                if ((retAttr & System.IO.FileAttributes.ReadOnly)
                    == System.IO.FileAttributes.ReadOnly)
                {
                    // Clears only the ReadOnly bit, e.g. ReadOnly|Archive becomes Archive; a
                    // missing or already writable file is left alone.
                    retAttr = retAttr & ~System.IO.FileAttributes.ReadOnly;

                    //属性値を設定
                    System.IO.File.SetAttributes(prmFileName, retAttr);
                }
            }
        }

        /// <summary>
        /// ファイルの内容をテキストで取得する
        /// </summary>
        /// <param name="prmFilePath">対象ファイルフルパス</param>
        /// <returns></returns>
        public static string ReadFile(string prmFilePath)
        {
            string retStr = "";

            if (System.IO.File.Exists(prmFilePath))
            {
                // A missing file gives an empty string instead of an exception.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(prmFilePath, Encoding.GetEncoding("shift_jis")))
                {
                    retStr = sr.ReadToEnd();
                    sr.Close();
                }
            }

            return retStr;
        }

        public static bool WriteTextFile(string prmFilePath, string prmText)
        {
            bool rtn = true;
            // 出力用のファイルを開く
            using (var sw = new System.IO.StreamWriter(prmFilePath, false, Encoding.GetEncoding("shift_jis")))
            {
                // Only Write is guarded: opening the file, or the flush when the writer is
                // disposed, can still throw to the caller instead of returning false. The file is
                // overwritten, not appended.
                try
                {
                    sw.Write(prmText);

                }
                catch
                {
                    rtn = false;
                }
            }


            return rtn;
        }
    }
}
