// Stand-in for Aspose.Words (paid, not used here): only the members DataClass calls.
// A .docx is a zip holding word/document.xml; each w:p of the body is one paragraph.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Html
    }

    public class Document
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Only a .docx zip is read, whereas Aspose.Words also loads .doc and other formats; those
        /// fail here when the file is opened as a zip.
        /// </summary>
        public Document(string fileName)
        {
            XDocument xml;
            using (ZipArchive zip = ZipFile.OpenRead(fileName))
            using (Stream stream = zip.GetEntry("word/document.xml").Open())
                xml = XDocument.Load(stream);
            // Only the w:t runs are joined, so tabs, breaks and field characters, which
            // Aspose.Words includes in GetText, are dropped.
            List<Paragraph> paragraphs = xml.Root.Element(W + "body").Elements(W + "p")
                .Select(p => new Paragraph(string.Concat(p.Descendants(W + "t").Select(t => t.Value)) + "\r"))
                .ToList();
            FirstSection = new Section(new Body(new ParagraphCollection(paragraphs)));
        }

        public Section FirstSection { get; private set; }

        /// <summary>
        /// The format argument is ignored and only escaped paragraph text is written; Aspose.Words'
        /// HTML export also keeps formatting, tables and images.
        /// </summary>
        public void Save(string fileName, SaveFormat format)
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>\r\n");
            foreach (Paragraph paragraph in FirstSection.Body.Paragraphs)
                html.Append("<p>" + paragraph.GetText().TrimEnd('\r').Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</p>\r\n");
            html.Append("</body></html>");
            File.WriteAllText(fileName, html.ToString(), Encoding.UTF8);
        }
    }

    public class Section
    {
        internal Section(Body body)
        {
            Body = body;
        }

        public Body Body { get; private set; }
    }

    public class Body
    {
        internal Body(ParagraphCollection paragraphs)
        {
            Paragraphs = paragraphs;
        }

        public ParagraphCollection Paragraphs { get; private set; }
    }

    public class ParagraphCollection : IEnumerable<Paragraph>
    {
        private readonly List<Paragraph> items;

        internal ParagraphCollection(List<Paragraph> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public Paragraph this[int index] { get { return items[index]; } }

        public IEnumerator<Paragraph> GetEnumerator() { return items.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Paragraph
    {
        private readonly string text;

        internal Paragraph(string text)
        {
            this.text = text;
        }

        /// <summary>The paragraph's text with its closing "\r".</summary>
        public string GetText() { return text; }
    }
}
