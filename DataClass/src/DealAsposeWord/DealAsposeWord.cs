/*
 * Wraps document helpers around Aspose.Words and Word COM interop. Conversion copies the source
 * file into the application folder, opens the copy with Aspose, saves it in the requested format
 * and then deletes the copy. Paragraph reading loads a file and returns the text of its first
 * section. CheckOffice probes whether a COM instance of the Word Application can be created,
 * Word_Replace runs a replace-all on the current Word selection, and GetTips formats a numbered
 * section heading with its scores. The conversion, lock check and paragraph reader catch their
 * failures and report them as an empty string, true or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Aspose.Words;
using DataClass.DealFile;
using DataClass.DealHtml;
using DataClass.Utils;
using Microsoft.Office.Interop.Word;
using Document = Aspose.Words.Document;
namespace DataClass.DealAsposeWord
{
    public class DealAsposeWord
    {
        static MyModule MyMc = new MyModule();
        /// <summary>
        /// Builds a section heading. typenum 0 to 12 picks the numerals one to thirteen, and any
        /// other value leaves the numeral empty, so the heading then starts with the separator. The
        /// total is count times score: typenum 1, count 5 and score 2 give numeral two, 5 questions
        /// at 2 each, and 10 in all.
        /// </summary>
        private static string GetTips(int typenum, string str_content, int count, double score)
        {
            string num = "";
            switch (typenum)
            {
                case 0:
                    num = "一";
                    break;
                case 1:
                    num = "二";
                    break;
                case 2:
                    num = "三";
                    break;
                case 3:
                    num = "四";
                    break;
                case 4:
                    num = "五";
                    break;
                 case 5:
                    num = "六";
                    break;
                case 6:
                    num = "七";
                    break;
                case 7:
                    num = "八";
                    break;
                case 8:
                    num = "九";
                    break;
                case 9:
                    num = "十";
                    break;
                case 10:
                    num = "十一";
                    break;
                case 11:
                    num = "十二";
                    break;
                case 12:
                    num = "十三";
                    break;
            }
            return String.Format("{0}、{1}（共{2}题，每题{3}分，共{4}分）", num, str_content, count, score, count * score);
        }

        /// <summary>
        /// Replaces every occurrence of str_old with str_new through the Find object of
        /// app.Selection, so a document must be open and active in app. With Wrap set to continue,
        /// the search runs past the end and back to the start. Case, wildcard and whole-word
        /// matching are off. Only the Replace argument of Execute is set, to replace all; the rest
        /// are Missing, so Word keeps its defaults.
        /// </summary>
        private static void Word_Replace(Microsoft.Office.Interop.Word.Application app, string str_old, string str_new)
        {
            object missing = System.Reflection.Missing.Value;
            object ReplaceType = WdReplace.wdReplaceAll;
            app.Selection.Find.ClearFormatting();
            app.Selection.Find.Replacement.ClearFormatting();
            app.Selection.Find.Text = str_old;
            app.Selection.Find.Replacement.Text = str_new;
            app.Selection.Find.Forward = true;
            app.Selection.Find.Wrap = WdFindWrap.wdFindContinue;
            app.Selection.Find.Format = false;
            app.Selection.Find.MatchCase = false;
            app.Selection.Find.MatchWholeWord = false;
            app.Selection.Find.MatchByte = true;
            app.Selection.Find.MatchWildcards = false;
            app.Selection.Find.MatchSoundsLike = false;
            app.Selection.Find.MatchAllWordForms = false;
            app.Selection.Find.Execute(ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref ReplaceType, ref missing, ref missing, ref missing, ref missing);
        }
        /// <summary>
        /// 是否有office
        /// </summary>
        /// <returns></returns>
        public static bool CheckOffice()
        {
            try
            {
                // Creates a COM instance from the class id and casts it to the Word Application
                // interface; success returns true and any exception returns false.
                Microsoft.Office.Interop.Word.Application app = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 获取HTML流
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetHtml(string url)
        {
            // Reads the whole response body into one string decoded with Encoding.Default, not
            // with the charset the response declares. Request and network errors are not caught
            // here and reach the caller.
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            using (System.Net.WebResponse response = request.GetResponse())
            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default))
                return reader.ReadToEnd();
        }
        /// <summary>
        /// 将Word文件另存为HTML文件
        /// </summary>
        /// <param name="filesource">更改地址</param>
        /// <param name="filePath">word地址</param>
        /// <returns></returns>
        public static string SaveWordAsHtml(string filesource, string filePath)
        {
            // Uses Aspose's Html save format.
            return SaveWordAsHtml(filesource, filePath, SaveFormat.Html);

        }
        /// <summary>
        /// 将Word文件另存
        /// </summary>
        /// <param name="filesource">更改地址</param>
        /// <param name="filePath">word地址</param>
        /// <returns></returns>
        public static string SaveWordAsHtml(string filesource, string filePath,SaveFormat format)
        {
            string newfile = "";
            try
            {
                // Copyfile returns an empty string when the copy fails, so nothing is opened and
                // the caller gets "". Aspose only ever opens the copy, so the file at filePath is
                // left untouched.
                newfile = DataClass.DealFile.DealFile.Copyfile(filePath);
                if (String.IsNullOrEmpty(newfile)) return "";
                //复制源文件然后使用复制的文件
                Document doc = new Document(newfile);
                doc.Save(filesource, format);
                System.IO.File.Delete(newfile);
                // On success the result is the output path itself, so callers can test for "" to
                // detect failure.
                return filesource;
            }
            catch (Exception ex)
            {
                // The copy is removed and the cause logged, as the caller sees only "".
                if (System.IO.File.Exists(newfile)) System.IO.File.Delete(newfile);
                LogHelper.AppendLog(ex);
                return "";
            }
        }
        
        /// <summary>
        /// 判断文件是否被占用
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileInUse(string fileName)
        {
            // Here true means locked. A missing file counts as free, and any failure to open it
            // with no sharing, including access denied, is logged and reported as in use. This is
            // the opposite sense of DealFile.IsFileInUse, which returns true when the exclusive
            // open succeeds.
            bool inUse = false;
            if (!File.Exists(fileName))
                return inUse;
            FileStream fs = null;
            try
            {
                //这里如果指定FileAccess为Read，将常规文件锁定在读取模式下打开，则其他进程或者线程将无法打开该文件；
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                fs.Close();
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex);
                inUse = true;
            }
            return inUse;//true表示正在使用,false没有使用

        }
        public static string GetSuffix(string fileUpload)
        {
            // Returns the text from the last dot to the end, dot included, or "" when there is no
            // dot.
            return DataClass.DealHtml.DealHtml.GetSuffix(fileUpload);
        }

        /// <summary>
        /// 读取word文件转为List<stirng>
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>List<string> 段落文本</returns>
        public static List<string> WordParagraphs(string fileName)
        {
            try
            {

                List<string> arr_list = new List<string>();
                Document doc = new Document(fileName);
                string str = "";
                // Only the first section's body is read, so paragraphs in later sections are left
                // out. A first section with no paragraphs returns null, not an empty list.
                int count = doc.FirstSection.Body.Paragraphs.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        str = doc.FirstSection.Body.Paragraphs[i].GetText();
                        // GetText ends each paragraph with its break character; removing \r leaves
                        // one plain line of text per entry.
                        str = str.Replace("\r", "");
                        arr_list.Add(str);
                    }
                  
                    return arr_list;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and logged, and the caller receives null, the same
                // value as for an empty section.
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex);
                return null;
            }

        }
    }
}
