/*
 * Carries the options for a horizontal needle insert: how many needles, to which side, what to
 * copy, whether new needles stay selected, and optional drawing attributes. The computed
 * properties combine these options, so the derived flags stay consistent with the settings they
 * read.
 */
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Native.Drawing;
using JetBrains.Annotations;

namespace Phx.Components.UI.RasterViews.Common.Helpers;

public class InsertNeedleParameter
{
    public int InsertCount { get; set; }

    public InsertDirectionHorizontalKind InsertDirection { get; set; }

    public CopyModeKind CopyMode { get; set; }

    public bool DeselectNewNeedles { get; set; }

    /// <summary>
    /// Needle data is copied only when the CopyMode flags include NeedleData and the insert is not
    /// a drawing-attribute insert, so the two kinds of insert never both copy.
    /// </summary>
    public bool DoCopyNeedleData => this.IsInsertModeDrawingAttributes == false && this.CopyMode.HasFlag(CopyModeKind.NeedleData);

    [CanBeNull]
    public IDictionaryDrawingAttributes DrawingAttributes { get; set; }

    public InsertModeKind InsertMode { get; set; }

    public bool IsInsertRight => this.InsertDirection == InsertDirectionHorizontalKind.Right;

    public bool IsInsertLeft => this.InsertDirection == InsertDirectionHorizontalKind.Left;

    /// <summary>
    /// Both conditions are needed: choosing InsertDrawingAttributes while DrawingAttributes is null
    /// counts as not a drawing-attribute insert, which lets DoCopyNeedleData apply again.
    /// </summary>
    public bool IsInsertModeDrawingAttributes => this.InsertMode == InsertModeKind.InsertDrawingAttributes && this.DrawingAttributes != null;

    public int InsertNeedle { get; set; }
}
