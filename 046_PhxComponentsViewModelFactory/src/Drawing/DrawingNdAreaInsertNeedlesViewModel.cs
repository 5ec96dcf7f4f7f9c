/*
 * Exposes the needle-insertion settings of an IDrawing2InsertNeedles drawing for binding and
 * stores four of them as XML. The plain properties write through to Drawing and notify only on
 * change. IsCopyNeedleData is a view of one bit of CopyMode. IsDuplicate,
 * IsInsertDrawingAttributes and IsInsertEmpty work as a radio group over InsertMode that also sets
 * or clears that bit. When the drawing reports a CopyMode or InsertMode change,
 * OnDrawingPropertyChanged notifies these derived properties along with their source. Load and
 * Save use a DrawingInsertNeedlesViewModel element stamped v=1, and OptionSerialize passes such
 * elements through InterProcessData.
 */
using System.Globalization;
using System.Xml.Linq;
using ActiproSoftware.Shared;
using ActiproSoftware.Windows;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaInsertNeedlesViewModel : DrawingNdAreaBaseViewModel<IDrawing2InsertNeedles>, IDrawingNdAreaInsertNeedlesViewModel
{

    #region  Load And  Save
    /// <summary>
    /// Member names are the stored element and attribute names, so renaming one changes the format.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingInsertNeedlesViewModel,
        v,
        CopyMode,
        InsertCount,
        InsertDirection,
        InsertMode,
    }
    /// <summary>
    /// Returns false without an error for a foreign element or a bad v. It returns AddError's
    /// result at the first missing or unparsable attribute, with earlier values already written to
    /// Drawing, and true otherwise. Versions other than 1 read nothing.
    /// </summary>
    protected override bool Load(XElement node)
    {
        if (node.Name != XAttributeNames.DrawingInsertNeedlesViewModel.ToString())
            return false;
        var attrvalidation = node.Attribute(nameof(XAttributeNames.v));
        if (attrvalidation == null) return false;
        if (!int.TryParse(attrvalidation.Value, out int intValidation)) return false;

        if (intValidation == 1)
        {
            // Enum.TryParse is case-sensitive in this form and also accepts numeric text.
            XAttributeNames attrName = XAttributeNames.CopyMode;
            XAttribute? attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!Enum.TryParse<CopyModeKind>(attr.Value, out CopyModeKind isSearchBackgroundColor))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                CopyMode = isSearchBackgroundColor;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }

            // InsertCount must fit a ushort: "70000" or "-1" ends the load with InvalidValue,
            // while "0" is accepted.
            attrName = XAttributeNames.InsertCount;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!ushort.TryParse(attr.Value, out var insertCount))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                InsertCount = insertCount;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            attrName = XAttributeNames.InsertDirection;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!Enum.TryParse<InsertDirectionHorizontalKind>(attr.Value, out var insertDirection))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                InsertDirection = insertDirection;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            // The plain InsertMode setter does not touch CopyMode. A load therefore keeps the
            // CopyMode read above, even where the radio properties would have set the NeedleData
            // bit differently.
            attrName = XAttributeNames.InsertMode;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!Enum.TryParse<InsertModeKind>(attr.Value, out var insertMode))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                InsertMode = insertMode;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the enums by member name and InsertCount as decimal text, matching what Load parses.
    /// HorizontalStateOffset is not stored.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {         
        XElement drawingInsertNeedlesViewModel = new XElement(XAttributeNames.DrawingInsertNeedlesViewModel.ToString());
        drawingInsertNeedlesViewModel.SetAttributeValue(nameof(XAttributeNames.v), 1.ToString(CultureInfo.InvariantCulture));
        drawingInsertNeedlesViewModel.SetAttributeValue(nameof(XAttributeNames.CopyMode), CopyMode.ToString());
        drawingInsertNeedlesViewModel.SetAttributeValue(nameof(XAttributeNames.InsertCount), InsertCount.ToString());
        drawingInsertNeedlesViewModel.SetAttributeValue(nameof(XAttributeNames.InsertDirection), InsertDirection.ToString());
        drawingInsertNeedlesViewModel.SetAttributeValue(nameof(XAttributeNames.InsertMode), InsertMode.ToString());

        return drawingInsertNeedlesViewModel;
    }

    /// <summary>
    /// Reads and writes go through InterProcessData; this class keeps no copy of the element.
    /// </summary>
    protected override XElement OptionSerialize
    {
        get => InterProcessData.GetDrawingInsertNeedleOptionV2();
        set => InterProcessData.SetDrawingInsertNeedleOptionV2(value);
    }

    #endregion


    #region Binding
    public CopyModeKind CopyMode
    {
        get => Drawing.CopyMode;
        set
        {
            if (Drawing.CopyMode != value)
            {
                Drawing.CopyMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int HorizontalStateOffset
    {
        get => Drawing.HorizontalStateOffset;
        set
        {
            if (Drawing.HorizontalStateOffset != value)
            {
                Drawing.HorizontalStateOffset = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public ushort InsertCount
    {
        get => Drawing.InsertCount;
        set
        {
            if (Drawing.InsertCount != value)
            {
                Drawing.InsertCount = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public InsertDirectionHorizontalKind InsertDirection
    {
        get => Drawing.InsertDirection;
        set
        {
            if (Drawing.InsertDirection != value)
            {
                Drawing.InsertDirection = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public InsertModeKind InsertMode
    {
        get => Drawing.InsertMode;
        set
        {
            if (Drawing.InsertMode != value)
            {
                Drawing.InsertMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// True when the NeedleData bit is set in CopyMode, and false when Drawing is null. The setter
    /// compares through this getter and changes only that bit. For example, if CopyMode holds
    /// NeedleData plus another flag, clearing leaves the other flag in place.
    /// </summary>
    public bool IsCopyNeedleData
    {
        get => Drawing != null && (Drawing.CopyMode & CopyModeKind.NeedleData) != 0x0;
        set
        {
            if (IsCopyNeedleData != value)
            {
                if (value)
                    Drawing.CopyMode |= CopyModeKind.NeedleData;
                else
                    Drawing.CopyMode &= ~CopyModeKind.NeedleData;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// One of three mutually exclusive views of InsertMode. Assigning false is ignored; only
    /// selecting another option clears it. Selecting this one sets InsertMode to Duplicate and
    /// turns needle-data copying on. It then notifies the other two options, whose getters now read
    /// the new InsertMode.
    /// </summary>
    public bool IsDuplicate
    {
        get => Drawing.InsertMode == InsertModeKind.Duplicate;
        set
        {
            if (IsDuplicate != value)
            {
                if (value)
                {
                    Drawing.InsertMode = InsertModeKind.Duplicate;
                    IsCopyNeedleData = true;
                    OnPropertyChanged(() => IsInsertDrawingAttributes);
                    OnPropertyChanged(() => IsInsertEmpty);
                    OnAutoPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// Selecting this option switches InsertMode and clears the NeedleData bit, which raises
    /// IsCopyNeedleData's own notification. Assigning false is ignored, as for IsDuplicate.
    /// </summary>
    public bool IsInsertDrawingAttributes
    {
        get => Drawing.InsertMode == InsertModeKind.InsertDrawingAttributes;
        set
        {
            if (IsInsertDrawingAttributes != value)
            {
                if (value)
                {
                    Drawing.InsertMode = InsertModeKind.InsertDrawingAttributes;
                    IsCopyNeedleData = false;
                    OnPropertyChanged(() => IsDuplicate);
                    OnPropertyChanged(() => IsInsertEmpty);
                    OnAutoPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// Selecting an empty insertion also clears needle-data copying and refreshes the other two
    /// options.
    /// </summary>
    public bool IsInsertEmpty
    {
        get => Drawing.InsertMode == InsertModeKind.Empty;
        set
        {
            if (IsInsertEmpty != value)
            {
                if (value)
                {
                    Drawing.InsertMode = InsertModeKind.Empty;
                    IsCopyNeedleData = false;
                    OnPropertyChanged(() => IsDuplicate);
                    OnPropertyChanged(() => IsInsertDrawingAttributes);
                    OnAutoPropertyChanged();
                }
            }
        }
    }
    #endregion

    
    
    public DrawingNdAreaInsertNeedlesViewModel(IDrawing2InsertNeedles drawing) : base(drawing)
    {
    }

    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
    }

    /// <summary>
    /// A CopyMode change also refreshes IsCopyNeedleData, and an InsertMode change refreshes all
    /// three radio properties. Their getters derive from those values and would otherwise show
    /// stale state when the drawing changes them directly. HorizontalStateOffset has no case here
    /// and goes to the base handler.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {


            case Drawing2PropertyKind.InsertNeedles_CopyMode:
                OnPropertyChanged(() => CopyMode);
                OnPropertyChanged(() => IsCopyNeedleData);
                break;
            case Drawing2PropertyKind.InsertNeedles_InsertCount:
                OnPropertyChanged(() => InsertCount);
                break;
            case Drawing2PropertyKind.InsertNeedles_InsertDirection:
                OnPropertyChanged(() => InsertDirection);
                break;
            case Drawing2PropertyKind.InsertNeedles_InsertMode:
                OnPropertyChanged(() => InsertMode);
                OnPropertyChanged(() => IsInsertDrawingAttributes);
                OnPropertyChanged(() => IsDuplicate);
                OnPropertyChanged(() => IsInsertEmpty);
                break;
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }
}
