/*
 * Rewrites img sources and paragraph markup in HTML strings with HtmlAgilityPack, around an images
 * folder under Application.StartupPath. For Word-exported HTML, updatapath, ChangeImgPath and
 * nodetext copy the pictures into that folder under time-stamped names and point src at them.
 * updatahtml and DownImage turn those local names into inline base64 data, and DownImage first
 * downloads any missing files from the server. outinnertext flattens a node tree into text and
 * turns superscript and subscript styles into sup and sub tags. IsInFolder keeps generated paths
 * inside the images folder.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace DataClass.DealHtml
{
    public class DealHtml
    {
        /// <summary>
        /// 给html增加路径
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string addpath(string html)
        {
            return addpath(html, Application.StartupPath + "\\images\\");
        }

        /// <summary>
        /// 给html增加路径
        /// </summary>
        /// <param name="html"></param>
        /// <param name="imgpath"></param>
        /// <returns></returns>
        public static string addpath(string html, string imgpath)
        {
            if (String.IsNullOrEmpty(html))
                return "";
            HtmlDocument _HtmlDocument = new HtmlDocument();
            _HtmlDocument.LoadHtml(html);
            HtmlNodeCollection ImgNodes = _HtmlDocument.DocumentNode.SelectNodes("//img[@src]");
            if (ImgNodes == null)
            {
                return html;
            }
            // Every img with a src gets imgpath prefixed, whatever its current value. HTML without
            // any such img comes back unchanged instead of being re-serialised.
            for (int i = 0; i < ImgNodes.Count; i++)
            {
                ImgNodes[i].Attributes["src"].Value = imgpath + ImgNodes[i].Attributes["src"].Value;
            }
            return _HtmlDocument.DocumentNode.OuterHtml;
        }
        /// <summary>
        /// 取文件后缀
        /// </summary>
        /// <param name="fileUpload"></param>
        /// <returns></returns>
        public static string GetSuffix(string fileUpload)
        {
            // Takes the text from the last dot to the end, dot included: a.b.png gives .png, and a
            // name with no dot gives "". A dot in a folder name counts too, so C:\x.y\file gives
            // .y\file, and a null argument throws.
            if (fileUpload.LastIndexOf('.') < 0)
                return "";
            string extension = fileUpload.Substring(fileUpload.LastIndexOf('.'), fileUpload.Length - fileUpload.LastIndexOf('.'));
            return extension;
        } 
        /// <summary>
        /// 更新html中的路径为图片后缀（word文件转html）
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string updatapath(string html)
        {
           
            if (String.IsNullOrEmpty(html))
                return "";
            HtmlDocument _HtmlDocument = new HtmlDocument();
            _HtmlDocument.LoadHtml(html);
            HtmlNodeCollection ImgNodes = _HtmlDocument.DocumentNode.SelectNodes("//img[@src]");
            string imgpath = Application.StartupPath + "\\images\\";
            if (ImgNodes != null)
            {
                for (int i = 0; i < ImgNodes.Count; i++)
                {
                    string str_src = ImgNodes[i].Attributes["src"].Value;
                    // Only the png, jpg, jpeg and bare data prefixes are removed. Any other data
                    // URI keeps its prefix, so Convert.FromBase64String throws and the exception
                    // reaches the caller. Every decoded image is re-saved as PNG.
                    if (str_src.StartsWith("data:"))
                    {
                        str_src = str_src.Replace("data:image/png;base64,", "").Replace("data:;base64,", "");
                        str_src = str_src.Replace("data:image/jpg;base64,", "");
                        str_src = str_src.Replace("data:image/jpeg;base64,", "");
                            byte[] bytes = Convert.FromBase64String(str_src);
                            MemoryStream ms = new MemoryStream(bytes);
                            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms);
                            // Names carry the time down to ten-thousandths of a second. src
                            // becomes the bare file name, relative to the images folder.
                            string filenm = String.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now) + ".png";
                            using (FileStream fs = File.Create(imgpath + filenm)) bmp.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                            bmp.Dispose();
                            //关闭流
                            ms.Close();
                            ms.Dispose();
                            ImgNodes[i].Attributes["src"].Value = filenm;
                    }
                    else
                    {
                        // A picture whose file name already exists in the images folder is reused
                        // by name. Otherwise a readable source path is copied in under a new
                        // time-stamped name with its original suffix. A src that fits neither case
                        // is left as it was.
                        if (File.Exists(imgpath + Path.GetFileName(str_src)))
                        {
                            //存在图片就更改路径
                            ImgNodes[i].Attributes["src"].Value = Path.GetFileName(str_src);
                        }
                        else
                        {
                            string str_file =String.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now) + GetSuffix(ImgNodes[i].Attributes["src"].Value);
                            if (File.Exists(str_src))
                            {
                                File.Copy(str_src, imgpath + str_file, true);
                                ImgNodes[i].Attributes["src"].Value = str_file;
                            }
                        }
                    }
                }
            }
            //这是word文件转html修改路径后的html，转发word文件时候添加换行防止两个image连在一起
            HtmlNodeCollection paragraphs = _HtmlDocument.DocumentNode.SelectNodes("//p");
            // When the document has p elements, only their inner HTML is kept, joined with <br />,
            // and content outside any p is dropped. The emptiness test looks at the joined result
            // rather than the paragraph, so leading empty paragraphs add nothing but later ones
            // still add a break: paragraphs "", "a", "" give a<br /><br />.
            if (paragraphs != null)
            {
                string result = "";
                for (int i = 0; i < paragraphs.Count; i++)
                {
                    result += paragraphs[i].InnerHtml;
                    if (String.IsNullOrEmpty(result))
                        continue;
                    result +=  "<br />";
                }
                return result;
            }
            

            // Without any p, the whole rewritten document is returned.
            return _HtmlDocument.DocumentNode.InnerHtml;
        }

        /// <summary>
        /// 更新html代码
        /// </summary>
        /// <param name="html">源代码</param>
        /// <returns>目标代码</returns>
        public static string updatahtml(string html)
        {

            if (String.IsNullOrEmpty(html))
                return "";
            // A single wrapping paragraph is unwrapped: "<p>x</p>" has length 8, so Substring(3,
            // 1) keeps x. Only the outer ends are checked, so "<p>a</p><p>b</p>" becomes
            // a</p><p>b.
            if (html.StartsWith("<p>") && html.EndsWith("</p>"))
                html = html.Substring(3, html.Length - 7);
            HtmlDocument _HtmlDocument = new HtmlDocument();
            _HtmlDocument.LoadHtml(html);
            HtmlNodeCollection ImgNodes = _HtmlDocument.DocumentNode.SelectNodes("//img[@src]");
            string imgpath = Application.StartupPath + "\\images\\";
            if (ImgNodes != null)
            {
                for (int i = 0; i < ImgNodes.Count; i++)
                {
                    string str_src = ImgNodes[i].Attributes["src"].Value;
                    // Sources that are already data URIs stay as they are, and so do names with no
                    // file in the images folder. All others are replaced by the value
                    // ConverterUtil.PathImageToBase64 returns.
                    if (str_src.StartsWith("data:")) //已经是base64
                    {
                    }
                    else
                    {
                        string filepath = imgpath + ImgNodes[i].Attributes["src"].Value;
                        if(File.Exists(filepath)) //本地存在
                        {
                            string base64 = DataClass.Utils.ConverterUtil.PathImageToBase64(filepath);
                            ImgNodes[i].Attributes["src"].Value = base64;
                        }
                       
                    }
                }
            }
            return _HtmlDocument.DocumentNode.InnerHtml;
        }
        /// <summary>
        /// 输出css和属性
        /// </summary>
        /// <param name="node"></param>
        public static string outinnertext(HtmlNode node)
        {
            // Works depth-first: an element with children contributes only what its descendants
            // return, so its own tags and attributes are dropped and the output is built from
            // leaves through nodetext. For example, <p><span
            // style="vertical-align:super">2</span></p> yields <sup>2</sup>.
            string result = "";
            if (node.HasChildNodes)
            {
                HtmlNodeCollection allChildren = node.ChildNodes; //获得根节点的所有子节点
                for (int i = 0; i < allChildren.Count; i++)
                {
                    result += outinnertext(allChildren[i]);

                }
                return result;
            }
            else
                return nodetext(node);
        }
        /// <summary>
        /// 取节点值
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns></returns>
        public static string nodetext(HtmlNode node)
        {
            string style = "";
            // Only the direct parent's style is checked, and the match is literal, so
            // vertical-align: super written with a space is not recognised.
            if (node.ParentNode != null && node.ParentNode.Attributes["style"] != null)
                style = node.ParentNode.Attributes["style"].Value;
            if (node.Name == "img")
            {
                string newfilename = "";
                // The second '/'-separated segment is taken as the file name and prefixed with the
                // current time, so doc.files/image001.png gives <time>image001.png. A src without
                // '/' leaves only the time stamp, with no extension, and a src with more segments
                // uses only the second.
                string[] path_src = node.Attributes["src"].Value.Split('/');
                if (path_src != null && path_src.Length > 1)
                    newfilename = path_src[1];
                newfilename = String.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now) + newfilename;
                string sourcefile = node.Attributes["src"].Value;
                // If the target would fall outside the images folder, the node is returned
                // untouched. The source is tried first as given, then relative to
                // Application.StartupPath; if neither exists, src keeps its old value.
                if (!IsInFolder(Application.StartupPath + "\\images\\", Application.StartupPath + "\\images\\" + newfilename))
                    return node.OuterHtml;
                if (File.Exists(sourcefile))
                {
                    File.Copy(sourcefile, Application.StartupPath + "\\images\\" + newfilename, true);
                    node.Attributes["src"].Value = newfilename;
                }
                else if (File.Exists(Application.StartupPath + "\\" + sourcefile))
                {
                    File.Copy(Application.StartupPath + "\\" + sourcefile, Application.StartupPath + "\\images\\" + newfilename, true);
                    node.Attributes["src"].Value = newfilename;
                }
                return node.OuterHtml;
            }
            else if (!String.IsNullOrEmpty(style) && (style.Contains("vertical-align:super") || style.Contains("vertical-align:sub")))
            {
                if (style.Contains("vertical-align:super"))
                    return "<sup>" + node.InnerText + "</sup>";
                else if (style.Contains("vertical-align:sub"))
                    return "<sub>" + node.InnerText + "</sub>";
                else
                    return dealstring(node.OuterHtml);
            }
            else if (String.IsNullOrEmpty(node.InnerText))
                return "";
            else
                return dealstring(node.OuterHtml);
        }

        /// <summary>
        /// 处理某些字符串的问题
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string dealstring(string str)
        {
            // Every whitespace character, including newlines and tabs, becomes one space each,
            // with runs left uncollapsed, and the literal &#xa0; entity text is removed.
            str = System.Text.RegularExpressions.Regex.Replace(str, @"\s", " ");
            str = str.Replace("&#xa0;", "");
            return str;
        }

        /// <summary>
        /// 判断路径是否位于指定目录内
        /// </summary>
        private static bool IsInFolder(string folder, string path)
        {
            try
            {
                // Both paths are made absolute first, so .. segments are resolved, and the root
                // gets a trailing separator so that a sibling folder such as images2 does not pass
                // as inside images. images\..\x.png resolves outside and gives false. Invalid path
                // characters make GetFullPath throw, which also gives false.
                string root = Path.GetFullPath(folder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="content">html文本</param>
        /// <param name="strkemu">科目</param>
        /// <returns></returns>
        public static string DownImage(string content,string strkemu)
        {
            if (String.IsNullOrEmpty(content))
                return "";
            HtmlDocument _HtmlDocument = new HtmlDocument();
            _HtmlDocument.LoadHtml(content);
            HtmlNodeCollection ImgNodes = _HtmlDocument.DocumentNode.SelectNodes("//img[@src]");
            string imgpath = Application.StartupPath + "\\images\\";
            if (ImgNodes != null)
            {
                for (int i = 0; i < ImgNodes.Count; i++)
                {
                    string str_src = ImgNodes[i].Attributes["src"].Value;
                    // src values that would resolve outside the images folder are skipped and keep
                    // their original value.
                    if (!IsInFolder(imgpath, imgpath + str_src))
                        continue;
                    if (!File.Exists(imgpath + str_src))
                        DataClass.DealFile.DealFile.DownLoadFile("http://" + MyModule.ServerAddress + "/dbzujuansystem/"+strkemu+"//" + str_src, imgpath + str_src);
                    string base64 = DataClass.Utils.ConverterUtil.PathImageToBase64(imgpath + str_src);
                    ImgNodes[i].Attributes["src"].Value =  base64 ;
                }
            }
            return _HtmlDocument.DocumentNode.InnerHtml;
        }

        /// <summary>
        /// 修改html中img的路径
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string ChangeImgPath(string filepath,bool booldocfile,string wordfilepath)
        {
            //新建文档
            HtmlDocument _HtmlDocument = new HtmlDocument();
            // Loads the HTML from a file and prefixes each img src with wordfilepath when
            // booldocfile is true, or otherwise with the HTML file's own folder, so relative image
            // names become full paths.
            _HtmlDocument.Load(filepath);
            HtmlNodeCollection ImgNodes = _HtmlDocument.DocumentNode.SelectNodes("//img[@src]");
            if (ImgNodes != null)
            {
                for (int i = 0; i < ImgNodes.Count; i++)
                {
                    if (booldocfile)
                        ImgNodes[i].Attributes["src"].Value = wordfilepath + "\\" + ImgNodes[i].Attributes["src"].Value;
                    else
                        ImgNodes[i].Attributes["src"].Value = Path.GetDirectoryName(filepath) + "\\" + ImgNodes[i].Attributes["src"].Value;
                }
            }
            return _HtmlDocument.DocumentNode.OuterHtml;
        }
      
    }
}
