/*
 * Presents the filling settings of an IDrawing2Filling drawing to bindings and stores some of them
 * as XML. Each bound property reads and writes straight through to Drawing and raises a change
 * notification only when the new value differs. OnDrawingPropertyChanged turns change kinds
 * reported by the drawing into the matching property notifications, so edits made on either side
 * reach the view. Save writes a DrawingFillingViewModel element stamped v=1 and Load reads it
 * back. Both check the project kind in the global status to decide whether KwLayerMode is
 * included. OptionSerialize passes the same kind of element to and from InterProcessData.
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

public class DrawingNdAreaFillingViewModel : DrawingNdAreaBaseViewModel<IDrawing2Filling>, IDrawingNdAreaFillingViewModel
{

    #region  Load And  Save
    /// <summary>
    /// Member names double as the XML element and attribute names through ToString and nameof, so
    /// renaming a member changes the stored format and existing data can no longer be read.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingFillingViewModel,
        v,
        IsSearchBackgroundColor,
        IsRegardRegionBorder,
        IsSearchInOutShape,
        IsSearchNeedleactionKe,
        IsSearchSelection,
        IsGrowDiagonal,
        KwLayerMode
    }
    /// <summary>
    /// Returns false without recording an error when the node is not this view model's element or
    /// lacks an integer v attribute. Otherwise it assigns the attributes in order, stops at the
    /// first one that is missing or cannot be parsed, and returns AddError's result. Values
    /// assigned before that point stay written to Drawing, so a failed load can leave the drawing
    /// partly updated.
    /// </summary>
    protected override bool Load(XElement node)
    {
        //Drawing Filling
        if (node.Name != XAttributeNames.DrawingFillingViewModel.ToString())
            return false;
        var attrvalidation = node.Attribute(nameof(XAttributeNames.v));
        if (attrvalidation == null) return false;
        if (!int.TryParse(attrvalidation.Value, out int intValidation)) return false;

        // Only version 1 is read; any other integer, for example 2, skips every attribute and
        // still returns true, leaving the current settings untouched.
        if (intValidation == 1)
        {
            // bool.TryParse ignores case, so both "True" as written by Save and "true" are
            // accepted, while "1" or "yes" end the load with InvalidValue. Assigning through the
            // property also raises its notification when the value changes.
            XAttributeNames attrName = XAttributeNames.IsSearchBackgroundColor;
            XAttribute? attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!bool.TryParse(attr.Value, out var isSearchBackgroundColor))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                IsSearchBackgroundColor = isSearchBackgroundColor;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }

            attrName = XAttributeNames.IsRegardRegionBorder;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!bool.TryParse(attr.Value, out var isRegardRegionBorder))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                IsRegardRegionBorder = isRegardRegionBorder;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            attrName = XAttributeNames.IsSearchInOutShape;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!bool.TryParse(attr.Value, out var isSearchInOutShape))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                IsSearchInOutShape = isSearchInOutShape;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            attrName = XAttributeNames.IsSearchNeedleactionKe;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!bool.TryParse(attr.Value, out var isSearchNeedleactionKe))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                IsSearchNeedleactionKe = isSearchNeedleactionKe;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            attrName = XAttributeNames.IsSearchSelection;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!bool.TryParse(attr.Value, out var isSearchSelection))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                IsSearchSelection = isSearchSelection;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            attrName = XAttributeNames.IsGrowDiagonal;
            attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
            if (attr != null) {
                if (!bool.TryParse(attr.Value, out var isGrowDiagonal))
                    return AddError(attrName.ToString(), ErrorType.InvalidValue);
                IsGrowDiagonal = isGrowDiagonal;
            }
            else
            {
                return AddError( attrName.ToString(), ErrorType.AttributeMissing);
            }
            
            //KwLayer
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                // KwLayerMode is read, and required, only while the current project kind is
                // PatternKw, as in Save. An element saved under another project kind has no such
                // attribute, so loading it while a PatternKw project is open fails with
                // AttributeMissing after the six flags above are already applied. In the opposite
                // case an existing attribute is ignored.
                attrName = XAttributeNames.KwLayerMode;
                attr = node.Attribute(attrName.ToString()) ?? node.Attribute( attrName.ToString());
                if (attr != null) {
                    // Enum.TryParse is case-sensitive in this form and also accepts numeric text,
                    // so "1" parses even if no KwLayer member has that value.
                    if (!Enum.TryParse<KwLayer>(attr.Value, out KwLayer kwLayerMode))
                        return AddError(attrName.ToString(), ErrorType.InvalidValue);
                    KwLayerMode = kwLayerMode;
                }
                else
                {
                    return AddError( attrName.ToString(), ErrorType.AttributeMissing);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the version stamp and the six flags as "True"/"False" strings. BackgroundMode,
    /// HorizontalStateOffset and IsRackingMode are not written, so Load leaves whatever value the
    /// drawing already holds for them.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {         
        XElement drawingFillingViewModel = new XElement(XAttributeNames.DrawingFillingViewModel.ToString());
        // The version written here must match the intValidation == 1 test in Load; any other
        // number would make Load skip all attributes.
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.v), 1.ToString(CultureInfo.InvariantCulture));
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.IsSearchBackgroundColor), IsSearchBackgroundColor.ToString());
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.IsRegardRegionBorder), IsRegardRegionBorder.ToString());
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.IsSearchInOutShape), IsSearchInOutShape.ToString());
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.IsSearchNeedleactionKe), IsSearchNeedleactionKe.ToString());
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.IsSearchSelection), IsSearchSelection.ToString());
        drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.IsGrowDiagonal), IsGrowDiagonal.ToString());

        // Uses the same project-kind test as Load, read from the global status at save time.
        // Whether the attribute is present therefore depends on the project open when saving, not
        // on the drawing.
        if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
        {
            drawingFillingViewModel.SetAttributeValue(nameof(XAttributeNames.KwLayerMode), KwLayerMode.ToString());
        }


        return drawingFillingViewModel;
    }

    /// <summary>
    /// Reads and writes go through InterProcessData; this class keeps no copy of the element.
    /// </summary>
    protected override XElement OptionSerialize
    {
        get => InterProcessData.GetDrawingFillingOptionV2();
        set => InterProcessData.SetDrawingFillingOptionV2(value);
    }

    #endregion


    #region Binding
    /// <summary>
    /// As in the other bound properties, the guard skips both the write to Drawing and the
    /// notification when the value is unchanged, so a binding that echoes the same value back
    /// raises no extra event.
    /// </summary>
    public DisplayBackgroundType BackgroundMode
    {
        get => Drawing.BackgroundMode;
        set
        {
            if (Drawing.BackgroundMode != value)
            {
                Drawing.BackgroundMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsGrowDiagonal
    {
        get => Drawing.IsGrowDiagonal;
        set
        {
            if (Drawing.IsGrowDiagonal != value)
            {
                Drawing.IsGrowDiagonal = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Bound but not stored by Save or Load in this class.
    /// </summary>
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

    /// <summary>
    /// There is no case for this property in OnDrawingPropertyChanged, so a change reported by the
    /// drawing for it goes to the base handler instead of being notified here.
    /// </summary>
    public bool IsRackingMode
    {
        get => Drawing.IsRackingMode;
        set
        {
            if (Drawing.IsRackingMode != value)
            {
                Drawing.IsRackingMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsRegardRegionBorder
    {
        get => Drawing.IsRegardRegionBorder;
        set
        {
            if (Drawing.IsRegardRegionBorder != value)
            {
                Drawing.IsRegardRegionBorder = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSearchBackgroundColor
    {
        get => Drawing.IsSearchBackgroundColor;
        set
        {
            if (Drawing.IsSearchBackgroundColor != value)
            {
                Drawing.IsSearchBackgroundColor = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSearchInOutShape
    {
        get => Drawing.IsSearchInOutShape;
        set
        {
            if (Drawing.IsSearchInOutShape != value)
            {
                Drawing.IsSearchInOutShape = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSearchNeedleactionKe
    {
        get => Drawing.IsSearchNeedleactionKe;
        set
        {
            if (Drawing.IsSearchNeedleactionKe != value)
            {
                Drawing.IsSearchNeedleactionKe = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSearchSelection
    {
        get => Drawing.IsSearchSelection;
        set
        {
            if (Drawing.IsSearchSelection != value)
            {
                Drawing.IsSearchSelection = value;
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion
    /// <summary>
    /// All state lives in the drawing passed to the base constructor; this class adds no fields.
    /// </summary>
    public DrawingNdAreaFillingViewModel(IDrawing2Filling drawing) : base(drawing)
    {
    }

    /// <summary>
    /// Left empty because the class adds no resources of its own to release.
    /// </summary>
    public override void Cleanup()
    {
    }

    /// <summary>
    /// Left empty because the class holds no localized text.
    /// </summary>
    public override void ChangeLanguage()
    {
    }

    /// <summary>
    /// Maps each filling-related change kind to a notification for the property whose getter reads
    /// it. Kinds not listed, including any for IsRackingMode, fall through to the base class.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.Filling_BackgroundMode:
                OnPropertyChanged(() => BackgroundMode);
                break;
            case Drawing2PropertyKind.Filling_IsGrowDiagonal:
                OnPropertyChanged(() => IsGrowDiagonal);
                break;
            case Drawing2PropertyKind.Filling_IsRegardRegionBorder:
                OnPropertyChanged(() => IsRegardRegionBorder);
                break;
            case Drawing2PropertyKind.Filling_IsSearchBackgroundColor:
                OnPropertyChanged(() => IsSearchBackgroundColor);
                break;
            case Drawing2PropertyKind.Filling_IsSearchInOutShape:
                OnPropertyChanged(() => IsSearchInOutShape);
                break;
            case Drawing2PropertyKind.Filling_IsSearchNeedleactionKe:
                OnPropertyChanged(() => IsSearchNeedleactionKe);
                break;
            case Drawing2PropertyKind.Filling_IsSearchSelection:
                OnPropertyChanged(() => IsSearchSelection);
                break;
            case Drawing2PropertyKind.Filling_HorizontalStateOffset:
                OnPropertyChanged(() => HorizontalStateOffset);
                break;
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }
}
