/*
 * Creates password-protected zip archives with SharpZipLib and extracts them. Zip chooses by path:
 * a folder goes through ZipFileDictory and a single file through ZipFile as one entry.
 * ZipFileDictory writes a folder entry, then only the files directly inside the folder whose names
 * end in config.ini or info.exe. UnZip writes each entry under the target folder and skips any
 * whose resolved path lands outside it. Each method closes its streams in finally or catch blocks
 * and forces a garbage collection at the end.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Checksum;

namespace DataClass
{
    /// <summary>
    /// 本类提供文件、压缩包的压缩、解压缩功能。
    /// </summary>
    public class ZipHelper
    {

        /// <summary>  
        /// 压缩文件夹  
        /// </summary>  
        /// <param name="FolderToZip"></param>  
        /// <param name="s"></param>  
        /// <param name="ParentFolderName"></param>  
        public static bool ZipFileDictory(string FolderToZip, ZipOutputStream s, string ParentFolderName)
        {
            // Adds FolderToZip to an open ZipOutputStream under ParentFolderName; the caller owns
            // s and must Finish and Close it. The method returns true or throws, since result
            // turns false only in a catch that rethrows.
            bool result = true;

            string[] filenames;
                ZipEntry entry = null;
                FileStream fs = null;
                Crc32 crc = new Crc32();
                try
                {
                    // The trailing "/" marks a folder entry. With an empty ParentFolderName the
                    // name is just the folder's own name, so C:\data\conf gives "conf/".
                    entry = new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/"));
                    s.PutNextEntry(entry);
                    s.Flush();
                    // Directory.GetFiles lists only the top level, so subfolders are not added.
                    filenames = Directory.GetFiles(FolderToZip);
                    foreach (string file in filenames)
                    {
                        if ((file.EndsWith("config.ini"))||(file.EndsWith("info.exe")))
                        {
                            // DealFile.IsFileInUse is true when the file can be opened alone, so the
                            // connection is closed when it can't; the file is then opened either way.
                            if (!DataClass.DealFile.DealFile.IsFileInUse(file)) new MyModule().con_close();
                            //打开压缩文件
                            fs = File.OpenRead(file);

                            // The whole file is read into memory so its CRC can be computed before
                            // the entry is written.
                            byte[] buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, buffer.Length);
                            entry = new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/" + Path.GetFileName(file)));
                            entry.DateTime = DateTime.Now;
                            entry.Size = fs.Length;

                            fs.Close();

                            // Size and Crc are set before PutNextEntry, which writes the entry
                            // header; the data then follows through s.Write.
                            crc.Reset();
                            crc.Update(buffer);

                            entry.Crc = crc.Value;
                            s.PutNextEntry(entry);

                            s.Write(buffer, 0, buffer.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    // The new exception keeps only the message, so the original type and stack
                    // trace are not passed on.
                    throw new Exception(ex.Message);
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs = null;
                    }
                    if (entry != null)
                    {
                        entry = null;
                    }
                    GC.Collect();
                    GC.Collect(1);
                }


            return result;
        }

        /// <summary>  
        /// 压缩文件夹  
        /// </summary>  
        /// <param name="FolderToZip"></param>  
        /// <param name="ZipedFile"></param>  
        /// <param name="Password"></param>  
        public static bool ZipFileDictory(string FolderToZip, string ZipedFile, string Password)
        {
            // Returns false when the folder is missing. File.Create replaces any existing archive
            // of that name. Level 6 is on SharpZipLib's 0 to 9 scale.
            if (!Directory.Exists(FolderToZip))
                return false;
            ZipOutputStream s = new ZipOutputStream(File.Create(ZipedFile));
            s.SetLevel(6);
            s.Password = Password;
            bool result;
            try
            {
                result = ZipFileDictory(FolderToZip, s, "");
            }
            catch
            {
                // The archive is closed before the error goes on, so its file is not left open.
                s.Close();
                throw;
            }
            // Finish writes the archive's central directory. It runs only on success, before
            // Close.
            s.Finish();
            s.Close();

            return result;
        }

        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="FileToZip">要进行压缩的文件名</param>
        /// <param name="ZipedFile">压缩后生成的压缩文件名</param>
        /// <param name="Password"></param>
        public static bool ZipFile(string FileToZip, string ZipedFile, string Password)
        {
            //如果文件没有找到，则报错
            if (!File.Exists(FileToZip))
            {
                // A missing source throws here, unlike Zip and ZipFileDictory, which return false.
                throw new FileNotFoundException("指定要压缩的文件: " + FileToZip + " 不存在!");
            }

            FileStream fileStream = null;
            ZipOutputStream ZipStream = null;
            ZipEntry ZipEntry = null;
            bool result = true;
            try
            {
                //打开压缩文件
                fileStream = File.OpenRead(FileToZip);
                // The source is read whole and closed before the archive is created, so fileStream
                // can be reused for the output file.
                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                fileStream.Close();

                fileStream = File.Create(ZipedFile);
                ZipStream = new ZipOutputStream(fileStream);
                ZipStream.Password = Password;
                // The entry is named by the file name alone, without its folder.
                ZipEntry = new ZipEntry(Path.GetFileName(FileToZip));

                ZipStream.PutNextEntry(ZipEntry);

                ZipStream.SetLevel(6);

                ZipStream.Write(buffer, 0, buffer.Length);

            }
            catch
            {
                // Any failure while writing is reported as false rather than thrown.
                result = false;
            }
            finally
            {
                if (ZipEntry != null)
                {
                    ZipEntry = null;
                }

                if (ZipStream != null)
                {
                    // Finish and Close run in finally even after a failure, so the archive file is
                    // closed either way.
                    ZipStream.Finish();
                    ZipStream.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                GC.Collect();
                GC.Collect(1);
            }

            return result;
        }

       /// <summary>
       /// zip压缩
       /// </summary>
       /// <param name="FileToZip">带磁移的文件夹或者文件</param>
       /// <param name="ZipedFile">要生成的压缩包的名称</param>
       /// <param name="Password">压缩的密码</param>
       /// <returns>返回值代表是否存在</returns>
        public static bool Zip(string FileToZip, string ZipedFile, string Password)
        {
            // A folder is checked before a file. A path that is neither gives false and creates no
            // archive.
            if (Directory.Exists(FileToZip))
            {
                return ZipFileDictory(FileToZip, ZipedFile, Password);
            }
            else if (File.Exists(FileToZip))
            {
                return ZipFile(FileToZip, ZipedFile, Password);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 压缩--无密码
        /// </summary>
        /// <param name="FileToZip"></param>
        /// <param name="ZipedFile"></param>
        public static bool Zip(string FileToZip, string ZipedFile)
        {
            return Zip(FileToZip, ZipedFile, "");
        }

        /// <summary>
        /// 通用解压缩目前只支持文件解压缩
        /// </summary>
        /// <param name="FileToUpZip">要解压的文件</param>
        /// <param name="ZipedFolder">解压后的文件文件夹</param>
        /// <param name="Password">密码</param>
        public static void UnZip(string FileToUpZip, string ZipedFolder, string Password)
        {
            //如果要解压的文件不存在，则返回
            if (!File.Exists(FileToUpZip))
            {
                return;
            }
            //如果解压的路径不存在，则新建改文件夹
            if (!Directory.Exists(ZipedFolder))
            {
                Directory.CreateDirectory(ZipedFolder);
            }
            // baseFolder is the full target path ending in a separator, and every extracted entry
            // must resolve under it.
            string baseFolder = Path.GetFullPath(ZipedFolder);
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            ZipInputStream s = null;
            ZipEntry theEntry = null;
            string fileName;
            FileStream streamWriter = null;
            try
            {
                s = new ZipInputStream(File.OpenRead(FileToUpZip));
                s.Password = Password;
                // The one password is used for every entry.
                while ((theEntry = s.GetNextEntry()) != null)
                {

                    if (theEntry.Name != String.Empty)
                    {
                        string entryName = theEntry.Name;//获取名称 
                        // A leading "/" or "\" is stripped; otherwise Path.Combine would treat the
                        // name as rooted and discard ZipedFolder.
                        if (entryName.StartsWith("/") || entryName.StartsWith(@"\")) entryName = entryName.Substring(1, entryName.Length - 1);
                        fileName = Path.Combine(ZipedFolder, entryName);
                        fileName = fileName.Replace(@"/", @"\");//替换斜杠
                        fileName = Path.GetFullPath(fileName);
                        // Entries that resolve outside the target are skipped: with target C:\out,
                        // "..\x.txt" resolves to C:\x.txt and is skipped. The trailing separator
                        // also stops C:\outer\x.txt from passing as inside C:\out.
                        if (!fileName.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // Zip folder entries end in "/", which is turned into "\" above, and
                        // GetFullPath keeps that trailing separator.
                        if (fileName.EndsWith("/") || fileName.EndsWith(@"\"))//以斜杠结尾的解压后是文件夹
                        {
                            Directory.CreateDirectory(fileName);
                        }
                        else//文件直接生成
                        {
                            // The parent folder is made here, as an archive need not hold a folder
                            // entry for it.
                            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                            streamWriter = File.Create(fileName);
                            // The entry is copied in chunks of up to 2048 bytes until Read returns
                            // 0 at its end.
                            int size = 2048;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            streamWriter.Close();
                            streamWriter = null;
                        }
                    }
                }
            }
            finally
            {
                // When an entry fails, this closes the half-written output file and the archive
                // before the exception goes on.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                    streamWriter = null;
                }
                if (theEntry != null)
                {
                    theEntry = null;
                }
                if (s != null)
                {
                    s.Close();
                    s = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
        }

       /// <summary>
       /// 解压缩--无密码
       /// </summary>
       /// <param name="FileToUpZip">待解压的文件</param>
        /// <param name="ZipedFolder">解压到的文件夹</param>
        public static void UnZip(string FileToUpZip, string ZipedFolder)
        {
            UnZip(FileToUpZip, ZipedFolder, "");
        }
    }
}
