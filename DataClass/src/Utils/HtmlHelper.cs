using System;
using System.Linq;
using HtmlAgilityPack;

namespace DataClass.Utils
{
    public class HtmlHelper
    {
        public static string FilterHtml(string content)
        {
            if (string.IsNullOrEmpty(content))
                return content;

            // Text with no closing tag is returned unchanged, without being parsed.
            if (!content.Contains("</"))
                return content;

            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(content);
            string result = htmlDocument.DocumentNode.InnerText;
            // InnerText leaves entities encoded, so literal "&nbsp;" is stripped by hand; other
            // entities stay.
            result = result.Replace("&nbsp;", "");
            return result;
        }
    }
}
