namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;

using System.Runtime.InteropServices;

[Guid("08956885-2B71-4BAD-A8ED-EBECEA945642")]
public interface IGoreDataRef : IDataContractRef
{
    /// <summary>
    /// Raised with the changed property set, so listeners can react to just the members that
    /// changed.
    /// </summary>
    event EventHandler<EventArgs<GoreDataRefProperties>> Changed;

    /// <summary> Liefert eine Referenz auf die Shapeline, die die Größe dieses Keils über Bundstäbe meldet </summary>
    [CanBeNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    bool IsBare { get; }

    /// <summary>
    /// Writes this entry's values into target; target must not be null.
    /// </summary>
    void CopyTo([NotNull] IGoreDataRef target);


    /// <summary> Kennzeichen, dass der Variante mit der kleinsten Zeilenhöhe das Abketten verarbeitet werden soll. </summary>
    bool IsBindOff { get; set; }

    /// <summary> Kennzeichen, dass in NumberOfRowsInGore_ nicht die tatsächliche Anzahl der Strickarbeitsraumzeilen des Keils
    ///           sondern die Anzahl der Zeilen des Keils enthalten ist, denen ein fester Wert zugeordnet ist (1-3994).
    ///           Die Anzahl dieser Zeilen wird als Zeilensumme festgelegt
    /// </summary>
    bool IsAlignNumberOfRows { get; set; }

    /// <summary>
    /// Holds either the real row count or, when IsAlignNumberOfRows is set, only the rows that have
    /// a fixed value.
    /// </summary>
    short NumberOfRowsInGore { get; set; }

    /// <summary>
    /// Rows added on top of NumberOfRowsInGore.
    /// </summary>
    short NumberOfRowsAdditional { get; set; }
}
