// Stand-in for Microsoft.Office.Interop.Word: Word is a host program reached through COM, which
// this machine lacks. Only the types and members that DataClass names; every call that would
// drive Word throws NotSupportedException.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// These enums carry only the members DataClass names, while Word's own enums have more.
    /// </summary>
    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }

    public enum WdFindWrap { wdFindStop = 0, wdFindContinue = 1, wdFindAsk = 2 }

    public enum WdViewType { wdNormalView = 1, wdPrintView = 3, wdPrintPreview = 4 }

    public enum WdInlineShapeType { wdInlineShapeEmbeddedOLEObject = 1, wdInlineShapeLinkedOLEObject = 2, wdInlineShapePicture = 3, wdInlineShapeLinkedPicture = 4 }

    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatHTML = 8, wdFormatFilteredHTML = 10 }

    /// <summary>
    /// Creating this object launches nothing, unlike Word's interop Application, which starts Word
    /// through COM. Visible only stores the flag.
    /// </summary>
    public class Application
    {
        public bool Visible { get; set; }
        public Selection Selection { get { throw NotHere(); } }
        public Documents Documents { get { throw NotHere(); } }
        public Window ActiveWindow { get { throw NotHere(); } }

        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument) { throw NotHere(); }

        internal static Exception NotHere() { return new NotSupportedException("Microsoft Word is not available."); }
    }

    public class Documents
    {
        public Document Open(ref object fileName, ref object confirmConversions, ref object readOnly, ref object addToRecentFiles,
            ref object passwordDocument, ref object passwordTemplate, ref object revert, ref object writePasswordDocument,
            ref object writePasswordTemplate, ref object format, ref object encoding, ref object visible,
            ref object openAndRepair, ref object documentDirection, ref object noEncodingDialog, ref object xmlTransform)
        { throw Application.NotHere(); }
    }

    public class Document
    {
        public InlineShapes InlineShapes { get { throw Application.NotHere(); } }
        public Window ActiveWindow { get { throw Application.NotHere(); } }

        public void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password,
            ref object addToRecentFiles, ref object writePassword, ref object readOnlyRecommended, ref object embedTrueTypeFonts,
            ref object saveNativePictureFormat, ref object saveFormsData, ref object saveAsAOCELetter, ref object encoding,
            ref object insertLineBreaks, ref object allowSubstitutions, ref object lineEnding, ref object addBiDiMarks)
        { throw Application.NotHere(); }

        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument) { throw Application.NotHere(); }
    }

    public class Window
    {
        public View View { get { throw Application.NotHere(); } }
        public Selection Selection { get { throw Application.NotHere(); } }
    }

    public class View
    {
        public WdViewType Type { get; set; }
    }

    public class Selection
    {
        public Find Find { get { throw Application.NotHere(); } }
        public InlineShapes InlineShapes { get { throw Application.NotHere(); } }
    }

    public class Find
    {
        public Replacement Replacement { get { throw Application.NotHere(); } }
        /// <summary>
        /// These settings only store values and affect nothing, whereas in Word they set the live
        /// find options.
        /// </summary>
        public string Text { get; set; }
        public bool Forward { get; set; }
        public WdFindWrap Wrap { get; set; }
        public bool Format { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool MatchByte { get; set; }
        public bool MatchWildcards { get; set; }
        public bool MatchSoundsLike { get; set; }
        public bool MatchAllWordForms { get; set; }

        public void ClearFormatting() { throw Application.NotHere(); }

        public bool Execute(ref object findText, ref object matchCase, ref object matchWholeWord, ref object matchWildcards,
            ref object matchSoundsLike, ref object matchAllWordForms, ref object forward, ref object wrap, ref object format,
            ref object replaceWith, ref object replace, ref object matchKashida, ref object matchDiacritics,
            ref object matchAlefHamza, ref object matchControl)
        { throw Application.NotHere(); }
    }

    public class Replacement
    {
        public string Text { get; set; }

        public void ClearFormatting() { throw Application.NotHere(); }
    }

    public class InlineShapes : IEnumerable
    {
        public int Count { get { throw Application.NotHere(); } }

        public InlineShape AddPicture(string fileName, ref object linkToFile, ref object saveWithDocument, ref object range) { throw Application.NotHere(); }

        public IEnumerator GetEnumerator() { throw Application.NotHere(); }
    }

    public class InlineShape
    {
        public WdInlineShapeType Type { get { throw Application.NotHere(); } }
        public LinkFormat LinkFormat { get { throw Application.NotHere(); } }

        public void Select() { throw Application.NotHere(); }
    }

    public class LinkFormat
    {
        public string SourceFullName { get; set; }
    }
}
