/*
 * Holds the tooltip data for one yarn carrier record of a row's control data: the raw
 * IControlDataYc plus values that ControlDataYcsToolTipViewModel assigns after construction
 * through the internal setters. Record fields stored in tenths are exposed divided by ten. The
 * border position and clamp instruction are turned into translated text by switching over their
 * enum values. Nothing is cached, so each getter reflects the current record and the current
 * translation.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;

/// <summary>
/// The constructor sets only the parent and the record, so a new item has null table references,
/// false flags and zero needles and offsets until the parent's constructor fills them in.
/// </summary>
public class ControlDataItemYcsToolTipViewModel(ControlDataYcsToolTipViewModel parentViewModel, IControlDataYc controlDataYc) : BindingBase, IControlDataItemYcsToolTipViewModel, IRepositoryItem
{
    public ControlDataYcsToolTipViewModel ParentViewModel { get; } = parentViewModel;

    public IControlDataYc                 ControlDataYc                  { get; } = controlDataYc;

    /// <summary>
    /// Assigned only when a yarn carrier table row has the record's colour key; otherwise it stays
    /// null and the needle, offset, last-row and direction members keep their defaults.
    /// </summary>
    public ITableItemYcViewModel?                           YcTableItemViewModel           { get; internal set; }

    /// <summary>
    /// Plating rows are checked in slot order 1 to 8, so when several slots match, this holds the
    /// last match while every matching ShowYpi flag stays true.
    /// </summary>
    public ITableItemPlatingYarnCarrierViewModel?           TableItemPlatingYarnCarrierViewModel           { get; internal set; }

    /// <summary>
    /// Each ShowYpiN is true when some plating table row has the record's key in its Nth colour
    /// slot; the flags are independent, so several can be true.
    /// </summary>
    public bool                           ShowYpi1                       { get; internal set; }

    public bool                           ShowYpi2                       { get; internal set; }

    public bool                           ShowYpi3                       { get; internal set; }

    public bool                           ShowYpi4                       { get; internal set; }

    public bool                           ShowYpi5                       { get; internal set; }

    public bool                           ShowYpi6                       { get; internal set; }

    public bool                           ShowYpi7                       { get; internal set; }

    public bool                           ShowYpi8                       { get; internal set; }

    public IRowData?                      LastUsedRow                    { get; internal set; }

    /// <summary>
    /// One-based: the record's left colour position plus one, so position 0 becomes needle 1.
    /// </summary>
    public int                            StartNeedle                    { get; internal set; }

    public int                            EndNeedle                      { get; internal set; }

    /// <summary>
    /// Both are false when the row has no carriage direction instruction; otherwise exactly one is
    /// true.
    /// </summary>
    public bool                           MoveToRight                    { get; internal set; }
    
    public bool                           MoveToLeft                    { get; internal set; }

    /// <summary>
    /// Correction values from the Yci table, converted from tenths (25 becomes 2.5); they stay 0
    /// when no value is found.
    /// </summary>
    public double                         YcLeft                         { get; internal set; }

    public double                         YcRight                        { get; internal set; }

    /// <summary>
    /// Stored as integers in tenths; dividing by 10d keeps the fraction, so -15 becomes -1.5.
    /// </summary>
    public double                         CorrectionLeftDeziNic          => ControlDataYc.CorrectionLeftDeziNic / 10d;

    public double                         CorrectionRightDeziNic         => ControlDataYc.CorrectionRightDeziNic / 10d;

    public double                         YdOptimizeLeftDeziNic          => ControlDataYc.YdOptimizeLeftDeziNic / 10d;

    public double                         YdOptimizeRightDeziNic         => ControlDataYc.YdOptimizeRightDeziNic / 10d;

    /// <summary>
    /// The working-position case appends the offset needle after an arrow; values not listed give
    /// an empty string.
    /// </summary>
    public string                         BorderPos                      =>
        ControlDataYc.BorderPos switch
        {
            // IControlDataEnums.YCBorderPos.TillWorkingPos    => string.Empty, (other version)
            IControlDataEnums.YCBorderPos.SenPos            => Translation["SymbolView_Tooltip_YcBorderPosSenPos"].ToString(),
            IControlDataEnums.YCBorderPos.WPos             => $"{Translation["SymbolView_Tooltip_YcBorderPosWPos"]} => {ControlDataYc.BorderPosOffsetNeedle}",
            IControlDataEnums.YCBorderPos.ClampPos          => Translation["ControlData_ItemYcBorderClampPos"].ToString(),
            _                                          => string.Empty
        };

    /// <summary>
    /// ClampOpen with row offset 0 shows the plain open text; any other offset shows the same
    /// open-after text as ClampOpenAfterRows, so offset 3 gives that text followed by "=&gt; 3".
    /// </summary>
    public string                         Clamp                          =>
        ControlDataYc.Clamp switch
        {
            // ClampInstruction.NoCarriageClampExpander                  => string.Empty, (other version)
            // ClampInstruction.CarriageClampExpander                    => Translation["ClampingDiaConfigClampExpander"].ToString(), (other version)
            ClampInstruction.DontClamp                                => Translation["ClampNotHeaderTables"].ToString(),
            ClampInstruction.ClampOnPatternEnd                        => Translation["ClampInstruction_ClampOnPatternEnd"].ToString(),
            ClampInstruction.ClampOnStartEnd                          => Translation["ClampInstruction_ClampOnStartEnd"].ToString(),
            ClampInstruction.ClampAfterDesignRows                     => Translation["ClampInstruction_ClampAfterDesignRows"].ToString(),
            ClampInstruction.ClampAfterTechnicRows                    => Translation["ClampInstruction_ClampAfterTechnicRows"].ToString(),
            ClampInstruction.ClampOpenAfterRows                       => $"{Translation["SymbolView_Tooltip_TextPartOpenClampAfter"]} => {ControlDataYc.ClampOffsetRow}",
            ClampInstruction.ClampOpen                                => ControlDataYc.ClampOffsetRow == 0 ? Translation["YcPreset_ClampOpen"].ToString() : $"{Translation["SymbolView_Tooltip_TextPartOpenClampAfter"]} => {ControlDataYc.ClampOffsetRow}",
            ClampInstruction.ClampDoNotOpen                           => Translation["SymbolView_Tooltip_TextPartClampNotOpen"].ToString(),
            ClampInstruction.ClampOutsideCollectionClamp              => Translation["ClampInstruction_ClampOutsideCollectionClamp"].ToString(),
          
            _                                                         => string.Empty, // Avoids unexpected exceptions
        };

    /// <summary>
    /// Raises a change notification for Translation only; BorderPos and Clamp are rebuilt from
    /// Translation on every read, so they show the new language the next time they are read.
    /// </summary>
    public void ChangeLanguage() => OnPropertyChanged(() => Translation);
}
