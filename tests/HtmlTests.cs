/*
 * Tests the HTML and Word helpers: rewriting img paths, and turning data-URI pictures into files
 * under the application's images folder and back. It also covers mapping superscript and subscript
 * spans to tags, list and DataTable conversion, image Base64, reading a minimal .docx, and
 * importing questions from Word-style HTML with regex rule sets. Pictures are made by Pictures.Png
 * and compared with Pictures.AssertSame. Files written outside TestDir folders are deleted in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DataClass;
using DataClass.Utils;
using Xunit;
using DealHtmlClass = DataClass.DealHtml.DealHtml;
using Word = DataClass.DealAsposeWord.DealAsposeWord;

namespace Program.Tests
{
    public class HtmlTests
    {
        /// <summary>
        /// The folder where updatapath saves pictures and from which updatahtml reads them.
        /// </summary>
        private static readonly string Images = Path.Combine(Application.StartupPath, "images");

        [Fact]
        public void PicturePathsAreAddedAndChanged()
        {
            // addpath puts the folder prefix directly before each relative src; HTML without an
            // img is returned unchanged.
            Assert.Equal("<p><img src=\"C:\\书\\a.png\"></p>", DealHtmlClass.addpath("<p><img src=\"a.png\"></p>", "C:\\书\\"));
            Assert.Equal("<p>无图</p>", DealHtmlClass.addpath("<p>无图</p>", "C:\\书\\"));
        }

        [Fact]
        public void PicturePathsOfAnHtmlFileAreChanged()
        {
            string dir = TestDir.New();
            string page = Path.Combine(dir, "页.html");
            File.WriteAllText(page, "<p>图<img src=\"a.png\"></p>");
            // With true, src gets the given folder plus a backslash; with false, the page's own
            // folder is used and the third argument is ignored.
            Assert.Equal("<p>图<img src=\"D:\\卷\\a.png\"></p>", DealHtmlClass.ChangeImgPath(page, true, "D:\\卷"));
            Assert.Equal("<p>图<img src=\"" + dir + "\\a.png\"></p>", DealHtmlClass.ChangeImgPath(page, false, ""));
        }

        [Fact]
        public void WordHtmlPicturesBecomeFilesAndFilesBecomeDataUris()
        {
            Directory.CreateDirectory(Images);
            string png = Pictures.Png(Path.Combine(TestDir.New(), "a.png"), 5);
            string uri = "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(png));
            // The data URI becomes a new file in Images, each p becomes its content followed by
            // <br />, and src becomes the bare file name, the first quoted value in the result.
            string html = DealHtmlClass.updatapath("<p>第一段<img src=\"" + uri + "\"></p><p>第二段</p>");
            string name = html.Split('"')[1];
            try
            {
                Assert.Equal("第一段<img src=\"" + name + "\"><br />第二段<br />", html);
                using (var saved = new Bitmap(Path.Combine(Images, name))) Assert.Equal(5, saved.Width);

                // updatahtml embeds images it finds in Images as PNG data URIs, leaves a src whose
                // file is missing as it was, and drops the wrapping p.
                string back = DealHtmlClass.updatahtml("<p><img src=\"" + name + "\"><img src=\"没有.png\"></p>");
                Assert.StartsWith("<img src=\"data:image/png;base64,", back);
                Assert.EndsWith("<img src=\"没有.png\">", back);
            }
            finally { File.Delete(Path.Combine(Images, name)); }
        }

        [Fact]
        public void SuperAndSubscriptSpansBecomeTags()
        {
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml("<p>x<span style=\"vertical-align:super\">2</span>+H<span style=\"vertical-align:sub\">2</span>O</p>");
            // outinnertext keeps plain text and turns each span with vertical-align super or sub
            // into a sup or sub tag around its text.
            Assert.Equal("x<sup>2</sup>+H<sub>2</sub>O", DealHtmlClass.outinnertext(doc.DocumentNode.FirstChild));
        }

        [Fact]
        public void ListsAndTablesConvertBothWays()
        {
            // The null list element is skipped, so two rows result; the second row leaves 日期, 照片
            // and 页数 unset.
            var rows = new List<Row> { new Row { 名称 = "甲", 数量 = 1, 日期 = new DateTime(2026, 1, 2), 照片 = new byte[] { 1 }, 页数 = 3 }, null, new Row { 名称 = "乙", 数量 = 2 } };
            DataTable dt = ConverterUtil.ConvertListToDataTable(rows);
            Assert.Equal(2, dt.Rows.Count);
            var back = ConverterUtil.ConvertDataTableToList<Row>(dt);
            Assert.Equal(new[] { "甲1", "乙2" }, back.Select(r => r.名称 + r.数量));
            Assert.Equal(new DateTime(2026, 1, 2), back[0].日期);
            Assert.Equal(new byte[] { 1 }, back[0].照片);
            // The unset nullable 页数 comes back as null, not 0.
            Assert.Equal(new int?[] { 3, null }, back.Select(r => r.页数));

            string dir = TestDir.New();
            string png = Pictures.Png(Path.Combine(dir, "a.png"), 2);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "不是图片");
            Assert.StartsWith("data:image/png;base64,", ConverterUtil.PathImageToBase64(png));
            // A file that is not an image gives null instead of a data URI.
            Assert.Null(ConverterUtil.PathImageToBase64(Path.Combine(dir, "a.txt")));
            // The Base64 text from ImageToBase64 must decode to an image AssertSame accepts as the
            // source.
            using (var bmp = new Bitmap(png))
            using (var again = Image.FromStream(new MemoryStream(Convert.FromBase64String(ConverterUtil.ImageToBase64(bmp, ImageFormat.Png)))))
                Pictures.AssertSame(bmp, again);
        }

        public class Row
        {
            public string 名称 { get; set; }
            public int 数量 { get; set; }
            public DateTime 日期 { get; set; }
            public byte[] 照片 { get; set; }
            public int? 页数 { get; set; }
        }

        /// <summary>
        /// Builds a .docx as a zip holding only word/document.xml, each argument becoming one
        /// paragraph with one run.
        /// </summary>
        private static string Docx(params string[] paragraphs)
        {
            string file = Path.Combine(TestDir.New(), "试卷.docx");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" +
                    string.Concat(paragraphs.Select(p => "<w:p><w:r><w:t>" + p + "</w:t></w:r></w:p>")) + "</w:body></w:document>");
            return file;
        }

        [Fact]
        public void WordFilesGiveParagraphsAndHtml()
        {
            string docx = Docx("一、单选题", "1. 题目");
            Assert.Equal(new[] { "一、单选题", "1. 题目" }, Word.WordParagraphs(docx));
            string html = Path.Combine(TestDir.New(), "试卷.html");
            // SaveWordAsHtml returns the HTML path on success and an empty string when the .docx
            // is missing.
            Assert.Equal(html, Word.SaveWordAsHtml(html, docx));
            Assert.Contains("<p>1. 题目</p>", File.ReadAllText(html));
            Assert.Equal("", Word.SaveWordAsHtml(html, Path.Combine(TestDir.New(), "没有.docx")));
            // GetSuffix keeps the leading dot.
            Assert.Equal(".docx", Word.GetSuffix(docx));
            using (var http = new LocalHttp())
            {
                http.Files["/p.html"] = Encoding.UTF8.GetBytes("<p>网页</p>");
                Assert.Equal("<p>网页</p>", Word.GetHtml(http.Url("/p.html")));
            }
        }

        /// <summary>
        /// The import target; the rows are read back by these property names.
        /// </summary>
        public class Question : InterfaceTitle
        {
            public int 序号 { get; set; }
            public string 题目 { get; set; }
            public string 答案 { get; set; }
            public string 题目类型 { get; set; }
        }

        [Fact]
        public void QuestionsAreImportedFromWordHtml()
        {
            string html = Path.Combine(TestDir.New(), "试卷.html");
            File.WriteAllText(html, "<html><body><p>单选题</p><p>1. 首都是（A）</p><p>A. 北京</p><p>2. 一加一（B）</p><p>3. 空着（）</p>" +
                "<p>判断题</p><p>4. 地球是圆的（对）</p></body></html>");
            // A type line sets the current question type. A numbered line starts a question and
            // loses its number. The answer rules take bracketed text for each type, leaving empty
            // brackets in the question.
            var rules = new List<RegRuleSet>
            {
                new RegRuleSet("题目类型", @"^(单选题|判断题)$", true, true),
                new RegRuleSet("题目", @"^\d+\.\s*", false, true),
                new RegRuleSet("单选题答案", @"（[A-D]*）", true, true),
                new RegRuleSet("判断题答案", @"（[对错]）", true, true),
            };
            // //p selects every paragraph; the fourth argument is empty here because the HTML
            // names its types.
            DataTable dt = WordImportHelper.GetQuesFromWordTohtml<Question>(html, rules, "//p", "");
            // Question 3's empty brackets give an empty answer, and question 4 takes 对 after the
            // 判断题 line switches the type.
            Assert.Equal(new[] { "1|A|单选题", "2|B|单选题", "3||单选题", "4|对|判断题" },
                dt.Rows.Cast<DataRow>().Select(r => r["序号"] + "|" + r["答案"] + "|" + r["题目类型"]));
            // The option line A. 北京 is joined to question 1's text rather than starting a row.
            Assert.StartsWith("首都是（）", (string)dt.Rows[0]["题目"]);
            Assert.Contains("北京", (string)dt.Rows[0]["题目"]);
            Assert.Equal("空着（）", dt.Rows[2]["题目"]);
            Assert.Equal("地球是圆的（）", dt.Rows[3]["题目"]);
        }

        [Fact]
        public void ALetterAnswerLeavesOptionsAndPicturesWhole()
        {
            string dir = TestDir.New();
            string png = Pictures.Png(Path.Combine(dir, "a.png"), 4);
            string html = Path.Combine(dir, "试卷.html");
            File.WriteAllText(html, "<html><body><p>1. 首都是（B）</p><p>A．上海</p><p>B．北京</p><p><img src=\"a.png\"></p></body></html>");
            var rules = new List<RegRuleSet> { new RegRuleSet("题目", @"^\d+\.\s*", false, true), new RegRuleSet("单选题答案", @"（[A-D]+）", true, true) };
            // With no type line in the HTML, 单选题 is passed in. The answer B must leave the A and B
            // option lines whole in the question, and the picture must be embedded in it.
            string question = (string)WordImportHelper.GetQuesFromWordTohtml<Question>(html, rules, "//p", "单选题").Rows[0]["题目"];
            Assert.StartsWith("首都是（）", question);
            Assert.Contains("A．上海", question);
            Assert.Contains("B．北京", question);
            // Takes the Base64 text between base64, and the closing quote to compare the embedded
            // picture with the file.
            string data = question.Split(new[] { "base64," }, StringSplitOptions.None)[1].Split('"')[0];
            using (var bmp = new Bitmap(png))
            using (var back = Image.FromStream(new MemoryStream(Convert.FromBase64String(data))))
                Pictures.AssertSame(bmp, back);
        }
    }
}
