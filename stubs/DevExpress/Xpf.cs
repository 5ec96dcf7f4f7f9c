// Stand-in for DevExpress.Xpf.Reports.UserDesigner: the designer control, the designer document (its
// report and source) and the event telling that a document was opened in the designer.
using System;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Reports.UserDesigner
{
    public class ReportDesignerDocument
    {
        public ReportDesignerDocument(XtraReport report, object source)
        {
            Report = report;
            Source = source;
        }

        public XtraReport Report { get; }

        /// <summary>Where the document came from (a file name or a report); null for a new one.</summary>
        public object Source { get; }
    }

    public class ReportDesignerDocumentEventArgs : EventArgs
    {
        public ReportDesignerDocumentEventArgs(ReportDesignerDocument document)
        {
            Document = document;
        }

        public ReportDesignerDocument Document { get; }
    }

    /// <summary>
    /// The report designer control. The stand-in has no designer surface: it shows nothing and opens
    /// no document, so DocumentOpened is never raised.
    /// </summary>
    public class ReportDesigner : System.Windows.Controls.Control
    {
        public event EventHandler<ReportDesignerDocumentEventArgs> DocumentOpened;
    }
}
