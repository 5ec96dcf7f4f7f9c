/*
 * Exposes the options of an IDrawing2Rectangle drawing as bindable view model properties and
 * stores them as XML. Most setters write straight through to the wrapped Drawing and raise a
 * change notification only when the value differs. OnDrawingPropertyChanged turns change kinds
 * reported by the drawing into notifications for the matching properties and hands other kinds to
 * the base class. Load and Save read and write a "DrawingRectangleViewModel" element carrying a
 * version attribute. Both add the KwLayerMode attribute only when the global project kind is
 * PatternKw, so both sides depend on that project kind at the time they run.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Repository geometry drawing view model.
/// </summary>
public class DrawingNdAreaRectangleViewModel(IDrawing2Rectangle drawing) : 
    DrawingNdAreaBaseViewModel<IDrawing2Rectangle>(drawing),
    IDrawingNdAreaRectangleViewModel
{
    /// <summary>
    /// Looks up the translated rectangle description through the Translation indexer, keyed by the
    /// resource name, and asserts with the null-forgiving operator that the result is not null.
    /// </summary>
    public override string TextDescription =>
        Translation[nameof(Language.common.DrawingOption_RectangleDescription)].ToString()!;

    public bool IsStartOnCenter
    {
        get => Drawing.IsStartOnCenter;
        set
        {
            if (Drawing.IsStartOnCenter == value) return;
            Drawing.IsStartOnCenter = value;
            OnAutoPropertyChanged();
        }
    }

    public int Thickness
    {
        get => Drawing.Thickness;
        set
        {
            if (Drawing.Thickness == value) return;
            Drawing.Thickness = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsFilled
    {
        get => Drawing.IsFilled;
        set
        {
            if (Drawing.IsFilled == value) return;
            Drawing.IsFilled = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsSquare
    {
        get => Drawing.IsSquare;
        set
        {
            if (Drawing.IsSquare == value) return;
            Drawing.IsSquare = value;
            OnAutoPropertyChanged();
        }
    }

    public double ScaleFactorY
    {
        get => Drawing.ScaleFactorY;
        internal set
        {
            // double.Equals is used so that writing NaN over NaN counts as unchanged, which ==
            // would not do. The setter is internal, so only this assembly can change the Y scale.
            if (Drawing.ScaleFactorY.Equals(value)) return;
            Drawing.ScaleFactorY = value;
            OnAutoPropertyChanged();
        }
    }

    #region Cleanup

    /// <summary>
    /// Overrides without calling base, so whatever the base class Cleanup does is not run for
    /// rectangle view models.
    /// </summary>
    public override void Cleanup() { }

    #endregion

    /// <summary>
    /// Maps each rectangle-specific change kind to a notification for the property that reads it.
    /// Any other kind goes to the base, so the shared area properties still update.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.Rectangle_IsFilled:
                OnPropertyChanged(() => IsFilled);
                break;
            case Drawing2PropertyKind.Rectangle_IsSquare:
                OnPropertyChanged(() => IsSquare);
                break;
            case Drawing2PropertyKind.Rectangle_ScaleFactorY:
                OnPropertyChanged(() => ScaleFactorY);
                break;
            case Drawing2PropertyKind.Rectangle_Thickness:
                OnPropertyChanged(() => Thickness);
                break;
            // OffsetX and OffsetY are read from Offset, so one offset change must raise all three
            // names or bindings to the single components go stale.
            case Drawing2PropertyKind.Rectangle_Offset:
                OnPropertyChanged(() => Offset);
                OnPropertyChanged(() => OffsetX);
                OnPropertyChanged(() => OffsetY);
                break;
            case Drawing2PropertyKind.Rectangle_IsStartOnCenter:
                OnPropertyChanged(() => IsStartOnCenter);
                break;
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }

    public Dimension<int> Offset
    {
        get => Drawing.Offset;
        set
        {
            if (Drawing.Offset == value) return;
            Drawing.Offset = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Rebuilds the whole Offset and keeps the other component. With Offset (3,4), setting OffsetX
    /// to 7 stores (7,4), and setting OffsetY to 9 afterwards stores (7,9). Only the name of the
    /// property that was set is notified here.
    /// </summary>
    public int OffsetX
    {
        get => Drawing.Offset.Width;
        set
        {
            if (Drawing.Offset.Width == value) return;
            Drawing.Offset = new Dimension<int>(value, Drawing.Offset.Height);
            OnAutoPropertyChanged();
        }
    }

    public int OffsetY
    {
        get => Drawing.Offset.Height;
        set
        {
            if (Drawing.Offset.Height == value) return;
            Drawing.Offset = new Dimension<int>(Drawing.Offset.Width, value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Member names become attribute names through ToString in Load, while Save writes the same
    /// strings through nameof. Renaming a property or a member on only one side stops saved files
    /// from reading back.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingRectangleViewModel,
        v,
        IsFilled,
        IsSquare,
        IsStartOnCenter,
        Thickness,
        OffsetX,
        OffsetY,
        KwLayerMode
    }

    /// <summary>
    /// Returns false without recording an error when the element name is wrong or the v attribute
    /// is missing or not an integer. For version 1 it reads the attributes one by one, and the
    /// first missing or unparsable one stops loading and returns the result of AddError, leaving
    /// the values already assigned in place. Any other version returns true with nothing read.
    /// </summary>
    protected override bool Load(XElement node)
    {
        const string tagName = "DrawingRectangleViewModel";
        if (node.Name != tagName) return false;
        var vAttribute = node.Attribute(XAttributeNames.v.ToString());
        if (vAttribute is null) return false;
        if (!int.TryParse(vAttribute.Value, out int version)) return false;

        if (version == 1)
        {
            var xAttributeName = XAttributeNames.IsFilled;
            var attribute = node.Attribute(xAttributeName.ToString())
                            ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                // bool.TryParse ignores case, so both the "True"/"False" written by Save and
                // lowercase forms load.
                if (!bool.TryParse(attribute.Value, out bool nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                // Assigning through the property setters writes to the drawing and raises change
                // notifications, just as a user edit would.
                IsFilled = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            xAttributeName = XAttributeNames.IsSquare;
            attribute = node.Attribute(xAttributeName.ToString())
                        ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!bool.TryParse(attribute.Value, out bool nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                IsSquare = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            xAttributeName = XAttributeNames.IsStartOnCenter;
            attribute = node.Attribute(xAttributeName.ToString())
                        ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!bool.TryParse(attribute.Value, out bool nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                IsStartOnCenter = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            xAttributeName = XAttributeNames.Thickness;
            attribute = node.Attribute(xAttributeName.ToString())
                        ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!int.TryParse(attribute.Value, out int nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                Thickness = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            xAttributeName = XAttributeNames.OffsetX;
            attribute = node.Attribute(xAttributeName.ToString())
                        ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!int.TryParse(attribute.Value, out int nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                OffsetX = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            xAttributeName = XAttributeNames.OffsetY;
            attribute = node.Attribute(xAttributeName.ToString())
                        ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!int.TryParse(attribute.Value, out int nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                OffsetY = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            // KwLayerMode is required only in PatternKw projects. In such a project an element
            // saved without it fails here with AttributeMissing, and outside one the attribute is
            // ignored even when present.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
            {
                xAttributeName = XAttributeNames.KwLayerMode;
                attribute = node.Attribute(xAttributeName.ToString())
                            ?? node.Attribute(xAttributeName.ToString());
                if (attribute != null)
                {
                    // Enum.TryParse is case-sensitive here and also accepts numeric strings, so a
                    // number that matches no named member can still parse.
                    if (!Enum.TryParse(attribute.Value, out Data.PatternData.State.KwLayer layer))
                        return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    KwLayerMode = layer;
                }
                else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);
            }
        }
        return true;
    }

    /// <summary>
    /// Writes version 1 and each attribute that Load expects, using the property name. Booleans are
    /// written through ToString as "True" or "False", the form Load parses.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {
        var result = new XElement("DrawingRectangleViewModel");
        result.SetAttributeValue("v", 1.ToString(CultureInfo.InvariantCulture));
        result.SetAttributeValue(nameof(IsFilled), IsFilled.ToString());
        result.SetAttributeValue(nameof(IsSquare), IsSquare.ToString());
        result.SetAttributeValue(nameof(IsStartOnCenter), IsStartOnCenter.ToString());
        result.SetAttributeValue(nameof(Thickness), Thickness.ToString());
        result.SetAttributeValue(nameof(OffsetX), OffsetX.ToString());
        result.SetAttributeValue(nameof(OffsetY), OffsetY.ToString());
        // Uses the same condition as Load, so an element saved in a PatternKw project carries
        // KwLayerMode and one saved elsewhere does not.
        if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
            result.SetAttributeValue(nameof(KwLayerMode), KwLayerMode.ToString());
        return result;
    }

    protected override XElement OptionSerialize
    {
        // Option storage is delegated to the InterProcessData rectangle option accessors instead
        // of being kept in this object.
        get => InterProcessData.GetDrawingRectangleOptionV2();
        set => InterProcessData.SetDrawingRectangleOptionV2(value);
    }
}
