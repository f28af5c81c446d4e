/*
 * File helpers that copy a file into the application folder under a time-based name, copy a
 * directory tree, download a URL to disk, and test whether a file can be opened exclusively.
 * CopyDirectory relies on IsFileInUse to decide which files to copy, and DownLoadFile uses
 * CreateFile to make the target folder first. Copyfile and DownLoadFile turn errors into an empty
 * string or false, while errors in CopyDirectory propagate.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace DataClass.DealFile
{
    public class DealFile
    {
        /// <summary>
        /// 复制文件过去
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string Copyfile(string filepath)
        {
            string newfilename=DateTime.Now.ToFileTime().ToString();
            string extension = System.IO.Path.GetExtension(filepath);
            string newfile = Application.StartupPath + "\\" + newfilename + extension;
            try
            {
                File.Copy(filepath, newfile);
                return newfile;
            }
            catch{
                return "";
            }
            
        }
        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="srcdir">源</param>
        /// <param name="desdir">目标</param>
        public static void CopyDirectory(string srcdir, string desdir)
        {
            // The destination is desdir plus the source folder's own name, with a separator added
            // only when desdir does not already end in one. So srcdir C:\a\img with desdir D:\out
            // or D:\out\ both give D:\out\img.
            string folderName = Path.GetFileName(srcdir);

            string desfolderdir = desdir + "\\" + folderName;

            if (desdir.LastIndexOf("\\") == (desdir.Length - 1))
            {
                desfolderdir = desdir + folderName;
            }
            string[] filenames = Directory.GetFileSystemEntries(srcdir);

            foreach (string file in filenames)// 遍历所有的文件和目录
            {

                if (Directory.Exists(file))// 先当作目录处理如果存在这个目录就递归Copy该目录下面的文件

                {

                    string currentdir = desfolderdir + "\\" + Path.GetFileName(file);
                    if (!Directory.Exists(currentdir))
                    {
                        Directory.CreateDirectory(currentdir);
                    }
                    // Recurses with desfolderdir as the destination, so the subfolder's name is
                    // appended again and its files land in the currentdir just created.
                    CopyDirectory(file, desfolderdir);

                }

                else // 否则直接copy文件

                {
                    string desfileName = Path.GetFileName(file);

                    desfileName = desfolderdir + "\\" + desfileName;


                    if (!Directory.Exists(desfolderdir))
                    {

                        Directory.CreateDirectory(desfolderdir);

                    }
                    // The break makes the loop run at most once, so it acts as an if. The file is
                    // copied, overwriting any existing copy, only when IsFileInUse returns true,
                    // meaning it could be opened exclusively; otherwise it is skipped without
                    // notice.
                    while (IsFileInUse(file))
                    {
                        File.Copy(file, desfileName, true);
                        break;  //  文件可以打开时复制一遍
                    }



                }
            }
        }

        /// <summary>
        /// 下载web文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool DownLoadFile(string url, string fileName)
        {
            System.Net.WebResponse myrp = null;
            Stream so = null;
            try
            {

                HttpWebRequest Myrq = (HttpWebRequest)WebRequest.Create(url);

                myrp = Myrq.GetResponse();

                // Copies the response in 1 KB chunks until Read returns 0. The target file is
                // created only after the response arrives, so a failed request leaves no file. A
                // failure during the transfer leaves a partial file and returns false.
                byte[] by = new byte[1024];

                so = CreateFile(fileName);

                System.IO.Stream myStream = myrp.GetResponseStream();



                int osize;

                do
                {

                    osize = myStream.Read(by, 0, by.Length);

                    if (osize > 0)

                        so.Write(by, 0, osize);

                }

                while (osize > 0);

                so.Close();

                myStream.Close();

                return true;

            }

            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Closing again here covers the paths where an exception skipped the explicit
                // closes.
                if (so != null) so.Close();
                if (myrp != null) myrp.Close();
            }
        }

        private static FileStream CreateFile(string fileName)
        {
            // Creates a missing folder first; File.Create then replaces any existing file with an
            // empty one.
            string dir = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            return File.Create(fileName);
        }

        /// <summary>
        /// 判断文件能否独占打开
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileInUse(string fileName)
        {
            // Returns true when the file can be opened with FileShare.None, that is, when no one
            // else holds it. A missing file or any other open error returns false.
            bool inUse = true;
            FileStream fs = null;
            try
            {
                //这里如果指定FileAccess为Read，将常规文件锁定在读取模式下打开，则其他进程或者线程将无法打开该文件；
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                fs.Close();
            }
            catch (Exception)
            {
                inUse = false;
            }
            return inUse;//true表示可以打开,false表示无法打开

        }
    }
}
