using HtmlAgilityPack;
using System;
using System.IO;
using System.Text;

namespace DataClass.Utils
{
    public class FileHelper
    {
        //默认编码
        private static Encoding DefalutEncodeing = Encoding.Default;

        public static string ReadFile(string realPath)
        {
            try
            {
                string result = File.ReadAllText(realPath, DefalutEncodeing);
                return result;
            }
            catch (Exception)
            {
                // Any read failure yields "", which cannot be told apart from an empty file.
                return "";
            }
        }
    }
}
