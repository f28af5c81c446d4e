/*
 * Extracts questions from an HTML file into a DataTable. GetQuesFromWordTohtml calls
 * CommonRegByRule, which first has GetRegModals test each node chosen by an XPath against a list
 * of named regex rules, giving RegModal entries in document order. CommonRegByRule then has
 * CtrlPathAndMoveFile inline each found image as a Base64 data URI. GetQuesFromWordTohtml walks
 * those entries, starting a new T at each 题目 entry and filling its properties by name.
 * SaveWordAsHtml converts a Word file to filtered HTML through Word automation, writing under
 * RootTmpFilepath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Reflection;
using HtmlAgilityPack;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;

namespace DataClass.Utils
{
    /// <summary>
    /// One extraction result. xuhao is its position in match order, Name is the rule that produced
    /// it, and RegValue is the extracted text or HTML.
    /// </summary>
    public class RegModal
    {
        public int xuhao { get; set; }
        public string Name { get; set; }
        public string RegValue { get; set; }
    }

    /// <summary>
    /// A named regex rule. RetureMachData chooses the matched text itself over the node's content
    /// with the match removed. IsOnlyGetText chooses the node's text over its outer HTML. The
    /// two-argument constructor leaves both false.
    /// </summary>
    public class RegRuleSet
    {
        public RegRuleSet(string name, string rule)
        {
            this.Name = name;
            this.RegRule = rule;
        }

        public RegRuleSet(string name, string rule, bool returemachdata, bool isText)
        {
            this.Name = name;
            this.RegRule = rule;
            this.RetureMachData = returemachdata;
            this.IsOnlyGetText = isText;
        }

        public RegRuleSet(string name, string rule, bool returemachdata, bool isText, string imgDir)
        {
            this.RetureMachData = returemachdata;
            this.Name = name;
            this.RegRule = rule;
            this.IsOnlyGetText = isText;
            this.ImgSaveDir = imgDir;
        }

        public string Name { get; set; }
        public string RegRule { get; set; }
        /// <summary>
        /// 只提取文字
        /// </summary>
        public bool IsOnlyGetText { get; set; }
        public string ImgSaveDir { get; set; }
        public bool RetureMachData { get; set; }

    }

    public class WordImportHelper
    {
        /// <summary>
        /// Folder for the HTML that SaveWordAsHtml writes, under the application's startup folder.
        /// </summary>
        public static string RootTmpFilepath = System.Windows.Forms.Application.StartupPath + "\\tmpFile\\";

        /// <summary>
        /// filePath is read as HTML text, and xpath picks its nodes. Any exception is logged and
        /// gives null, and so does having no matched entries. With no 题目 entry the list stays
        /// empty, and ConvertListToDataTable returns null.
        /// </summary>
        public static System.Data.DataTable GetQuesFromWordTohtml<T>(string filePath, List<RegRuleSet> regRuleSets,string xpath,string tixing) where T : class, InterfaceTitle,new()
        {
            try
            {
                List<RegModal> regModals = CommonRegByRule(filePath, regRuleSets,xpath);
                if (regModals == null||regModals.Count == 0) return null;
                List<T> list = new List<T>();
                T t = default(T);

                Type type = typeof(T);
                int xuhao = 0;
                // Entries come in document order, so each answer or property entry applies to the
                // question started most recently. Entries before the first 题目 are dropped while t
                // is null.
                foreach (var data in regModals)
                {
                    // A 题目类型 entry sets tixing for every question started after it.
                    if (data.Name == "题目类型")
                    {
                        tixing =  data.RegValue;
                    }
                    else if (data.Name == "单选题答案" && t != null)
                    {
                        // The first and last characters of the answer match are dropped, so the
                        // match must be at least 2 long; for example "(A)" gives "A". The answer
                        // is then removed from that match in the question, leaving "()".
                        t.答案 = data.RegValue.Substring(1,data.RegValue.Length-2);
                        t.题目 = t.题目.Replace(data.RegValue, data.RegValue.Remove(1, t.答案.Length));
                    }
                    else if (data.Name == "判断题答案" && t != null)
                    {
                        t.答案 = data.RegValue.Substring(1, data.RegValue.Length - 2);
                        t.题目 = t.题目.Replace(data.RegValue, data.RegValue.Remove(1, t.答案.Length));
                    }
                    else if (data.Name == "多选题答案" && t != null)
                    {
                        t.答案 = data.RegValue.Substring(1, data.RegValue.Length - 2);
                        t.题目 = t.题目.Replace(data.RegValue, data.RegValue.Remove(1, t.答案.Length));
                    }
                    else 
                    {
                        // Any other entry whose Name equals a property of T is set through
                        // SetValue with its string value, so that property needs to accept a
                        // string.
                        foreach (PropertyInfo info in type.GetProperties())
                        {
                            if (data.Name == info.Name)
                            {
                                // A 题目 entry starts a new item before its text is set. The item is
                                // numbered from 1 in order and given the current tixing.
                                if (info.Name == "题目")
                                {
                                    t = new T();
                                    t.序号 = ++xuhao;
                                    t.题目类型 = tixing;
                                    list.Add(t);
                                }
                                if (t != null) info.SetValue(t, data.RegValue, null);
                            }
                        }
                    }
                }
                return ConverterUtil.ConvertListToDataTable(list);
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Relative image paths are resolved against the folder that holds filePath.
        /// </summary>
        private static List<RegModal> CommonRegByRule(string filePath, List<RegRuleSet> regRuleSets,string xpath)
        {
            List<RegModal> sourceList = GetRegModals(filePath, regRuleSets, xpath);
            if (sourceList == null || sourceList.Count == 0) return null;

            string htmlFolder = Path.GetDirectoryName(filePath);
            sourceList = CtrlPathAndMoveFile(sourceList, htmlFolder);
            return sourceList;
        }

        /// <summary>
        /// Opens the file read-only in a hidden Word instance, embeds linked pictures, saves
        /// filtered HTML under RootTmpFilepath and returns that path. On failure the Word instance
        /// is released, the error is logged and a generic exception is thrown.
        /// </summary>
        private static string SaveWordAsHtml(string filePath)
        {
            string result = "";
            Microsoft.Office.Interop.Word.Application wordApp = new Microsoft.Office.Interop.Word.Application();
            try
            {
                if (!Directory.Exists(RootTmpFilepath))
                {
                    Directory.CreateDirectory(RootTmpFilepath);
                }
                Object objSourceDoc = filePath;
                // The name goes down to a ten-thousandth of a second, so conversions one after
                // another get their own output files.
                string tmpFileName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".html";
                result = RootTmpFilepath + tmpFileName;
                Object objTargetPath = result;
                Object readOnly = true;
                Object missing = System.Reflection.Missing.Value;
                wordApp.Visible = false;
                Microsoft.Office.Interop.Word.Document wordDoc = wordApp.Documents.Open(
                ref objSourceDoc, ref missing,
                ref readOnly, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing);
                wordApp.ActiveWindow.View.Type = Microsoft.Office.Interop.Word.WdViewType.wdPrintPreview;
                if (wordDoc.InlineShapes.Count > 0)
                {
                    Object falseValue = false;
                    Object trueValue = true;
                    // Only linked pictures are handled. Each is selected and a copy of its source
                    // file is added with LinkToFile false and SaveWithDocument true, so the image
                    // is stored in the document. A picture that fails is left as it is.
                    foreach (InlineShape shape in wordDoc.InlineShapes)
                    {
                        if (shape.Type != WdInlineShapeType.wdInlineShapeLinkedPicture)
                            continue;
                        string picture_path = shape.LinkFormat.SourceFullName;
                        try
                        {
                            shape.Select();
                            wordDoc.ActiveWindow.Selection.InlineShapes.AddPicture(picture_path, ref falseValue, ref trueValue, ref missing);
                        }
                        catch
                        {
                        }
                    }
                }
                Object format = WdSaveFormat.wdFormatFilteredHTML;
                Object encoding = missing;
                // Filtered HTML leaves out Word-specific markup.
                wordDoc.SaveAs(ref objTargetPath, ref format, ref readOnly, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref encoding, ref missing, ref missing, ref missing, ref missing);
                wordDoc.Close(ref missing, ref missing, ref missing);
                wordApp.Quit(ref missing, ref missing, ref missing);
                // Both COM objects are released after Quit so the Word process can end.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordDoc);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(wordApp);
                wordApp = null;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(wordApp);
                LogHelper.AppendLog(ex);
                throw new Exception("转换word文档错误，请联系管理员解决！");
            }
            wordApp = null;
            return result;
        }

        /// <summary>
        /// 掩码获取 父内容可以获取父内容加子内容，掩码获取父内容时
        /// </summary>
        /// <param name="htmlPath"></param>
        /// <param name="regDict"></param>
        /// <param name="xpath"></param>
        private static List<RegModal> GetRegModals(string htmlPath, List<RegRuleSet> regDict,string xpath)
        {
            string html = FileHelper.ReadFile(htmlPath);
            HtmlAgilityPack.HtmlDocument htmlDocument = new HtmlAgilityPack.HtmlDocument();
            htmlDocument.LoadHtml(html);
            HtmlNodeCollection nodes = htmlDocument.DocumentNode.SelectNodes(xpath);
            // Returns null when the XPath selects no node.
            if (nodes == null || nodes.Count < 1) return null;

            List<RegModal> list = new List<RegModal>();
            RegModal t = null;
            int xuhao = 0;
            foreach (HtmlNode node in nodes)
            {
                if (string.IsNullOrEmpty(node.InnerHtml))
                {
                    continue;
                }

                // A node is skipped when its text is empty or only &nbsp; and its HTML has no
                // "img", so image-only paragraphs are still kept.
                if ((string.IsNullOrEmpty(node.InnerText) || node.InnerText.Replace("&nbsp;","")=="" )  && node.InnerHtml.IndexOf("img") == -1)
                {
                    continue;
                }

                bool flag = false;
                // Every rule is tried on each node, so one node can yield several entries, one for
                // each matching rule, in regDict order.
                foreach (RegRuleSet reg in regDict)
                {
                    // The match is found in the node's text. Removing it from OuterHtml works only
                    // where the matched text appears unbroken in the markup; otherwise the HTML
                    // stays whole.
                    Match match = Regex.Match(node.InnerText, reg.RegRule);
                    if (match.Success)
                    {
                        string regContent = "";
                        if(!reg.RetureMachData)
                            regContent = reg.IsOnlyGetText ? node.InnerText.Replace(match.Value,"") : node.OuterHtml.Replace(match.Value,"");
                        else
                            regContent =  match.Value;
                        if (reg.IsOnlyGetText)
                        {
                            regContent = regContent.Replace("\r\n", "");
                            regContent = regContent.Replace("&nbsp;", "");
                            regContent = regContent.Trim();
                        }
                        // xuhao grows by one for each entry across all nodes, and the code below
                        // uses it to tell which of the latest 题目 and 答案 entries came last.
                        t = new RegModal() { xuhao = xuhao++, Name = reg.Name, RegValue = regContent };
                        list.Add(t);
                        flag = true;
                    }
                }

                // A node that matched no rule is added, as a new line of outer HTML, to whichever
                // of the latest 题目 and 答案 entries came last. For example, a picture after a
                // question goes into that question's text. Such nodes are dropped until one of the
                // two exists.
                RegModal lastOne = new RegModal();
                RegModal lastQuestion = list.FindLast(s => s.Name == "题目");
                RegModal lastAnswer = list.FindLast(s => s.Name == "答案");
                if(lastQuestion == null && lastAnswer == null)
                {
                    continue;
                }
                if (lastQuestion != null && lastAnswer == null) lastOne = lastQuestion;
                if (lastQuestion == null && lastAnswer != null) lastOne = lastAnswer;
                if (lastQuestion != null && lastAnswer != null)
                    if (lastQuestion.xuhao > lastAnswer.xuhao)
                        lastOne = lastQuestion;
                    else
                        lastOne = lastAnswer;

                if (!flag && lastOne != null)
                {
                    lastOne.RegValue = lastOne.RegValue + Environment.NewLine + node.OuterHtml;
                }
            }
            return list;
        }

        /// <summary>
        /// 字符的处理（重点是文件夹）
        /// </summary>
        /// <param name="regModals"></param>
        /// <param name="tmpFilePath"></param>
        private static List<RegModal> CtrlPathAndMoveFile(List<RegModal> regModals, string tmpFilePath)
        {
            // One HtmlDocument is reused, with LoadHtml replacing its content for each entry. Each
            // non-empty entry's RegValue is rewritten from the parsed document, even when it has
            // no images.
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            List<string> delList = new List<string>();
            foreach (RegModal modal in regModals)
            {
                if (string.IsNullOrEmpty(modal.RegValue))
                {
                    continue;
                }

                doc.LoadHtml(modal.RegValue);
                HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("//img");
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        string src = node.Attributes["src"].Value;
                        string destFilePath = src;
                        // A src that doesn't contain the folder path is taken as relative. With
                        // folder C:\docs, "q_files/image001.png" becomes
                        // "C:\docs\q_files/image001.png".
                        if (!src.Contains(tmpFilePath))
                        {
                            destFilePath = tmpFilePath + "\\" + src;
                        }
                        string base64str = ConverterUtil.PathImageToBase64(destFilePath);

                        // The src is replaced only when the file exists, so a src naming a missing
                        // file stays unchanged.
                        if (File.Exists(destFilePath))
                        {
                            node.Attributes["src"].Value = base64str;
                        }
                    }
                }
                modal.RegValue = doc.DocumentNode.OuterHtml;
            }

            delList.Distinct();
            foreach (string path in delList)
            {
                if (Directory.GetFiles(path).Length == 0)
                {
                    Directory.Delete(path);
                }
            }
            return regModals;
        }
    }
}
