using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// A fixed interface GUID for COM-visible identity. Keep it stable once it has been published.
    /// </summary>
    [Guid("9991156A-C21B-4B7B-83A1-50932B0D784F")]
    public interface ICustomerLayout : IDataContract, IPrintItemsPresenter
    {
        /// <summary>
        /// This names the paper the layout was created or scaled for. It is set through Create or
        /// Scale, not directly.
        /// </summary>
        string PaperId { get; }

        /// <summary>
        /// True wenn, der CustomerLayout vom DefaultLayout abweicht
        /// </summary>
        bool IsCustomized { get; }


        /// <summary>
        /// Setzen des CustomerLayout Papers (Dimensionen werden der IPrintItemsPresenter vom ReferenceLayout übernommen).
        /// Zurücksetzen zum ReferenceLayout.
        /// </summary>
        void Create(string id);

        /// <summary>
        /// This is separate from IsCustomized: it tracks unsaved edits, while IsCustomized tracks
        /// differences from the default layout.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Both return false on failure, so callers must check the result instead of waiting for an
        /// exception.
        /// </summary>
        bool LoadFile(string filename);
        bool SaveFile(string filename);
        /// <summary>
        /// Reads only the preview size from the file, without loading the whole layout.
        /// </summary>
        Dimension<int>? LoadPreview(string filename);


        /// <summary>
        /// Zurücksetzen des PaperSize auf paperId. Alle Objekte werden entsprechen xScale und yScale neu skaliert. 
        /// </summary>
        /// <param name="newPaperId"></param>
        /// <param name="xScale"></param>
        /// <param name="yScale"></param>
        void Scale(string newPaperId, double xScale, double yScale);
    }
}
