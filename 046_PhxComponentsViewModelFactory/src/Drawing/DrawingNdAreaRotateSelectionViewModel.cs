/*
 * Exposes the options of an IDrawing2RotateSelection drawing as bindable properties for rotating a
 * selected area. Angle, IsFixedAngle, SourcePosition and SelectionArea live on the wrapped
 * Drawing. IsRotationActive, ExternalStartPosition and DocumentWindowSerializationId are held in
 * private fields of this view model instead of on the drawing. OnDrawingPropertyChanged relays the
 * drawing's rotate change kinds as property notifications, including the derived StepSize. Only
 * Angle and IsFixedAngle are written to and read from XML.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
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
public class DrawingNdAreaRotateSelectionViewModel(IDrawing2RotateSelection drawing) : 
    DrawingNdAreaBaseViewModel<IDrawing2RotateSelection>(drawing),
    IDrawingNdAreaRotateSelectionViewModel
{
    /// <summary>
    /// These fields are kept only in this view model, and Save writes none of them.
    /// </summary>
    private Guid documentWindowSerializationId;
    private Position<int>? externalStartPosition;
    private bool isRotationActive;

    public bool IsRotationActive       
    {
        get => isRotationActive;
        set
        {
            if (isRotationActive == value) return;
            isRotationActive = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Derived from IsFixedAngle: 45 when the angle is fixed, otherwise 1. The setter discards any
    /// value it is given, so the step changes only when IsFixedAngle is toggled.
    /// </summary>
    public int StepSize         
    {
        get => IsFixedAngle ? 45 : 1;
        set { }     
    }

    public int Angle
    {
        get => Drawing.Angle;
        set
        {
            if (Angle == value) return;
            Drawing.Angle = value;
            OnAutoPropertyChanged();
        }
    }

    public Position<int>? ExternalStartPosition
    {
        get => externalStartPosition;
        set
        {
            if (externalStartPosition == value) return;
            externalStartPosition = value;
            OnAutoPropertyChanged();
        }
    }

    public Guid DocumentWindowSerializationId
    {
        get => documentWindowSerializationId;
        set
        {
            if (documentWindowSerializationId == value) return;
            documentWindowSerializationId = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsFixedAngle
    {
        get => Drawing.IsFixedAngle;
        set
        {
            if (IsFixedAngle == value) return;
            Drawing.IsFixedAngle = value;
            OnAutoPropertyChanged();
        }
    }

    public Position<int> SourcePosition
    {
        get => Drawing.SourcePosition;
        set
        {
            if (SourcePosition == value) return;
            Drawing.SourcePosition = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Replaces the whole SourcePosition and keeps Y. From (2,5), setting SourcePositionX to 8
    /// stores (8,5), and setting SourcePositionY to 1 afterwards stores (8,1).
    /// </summary>
    public int SourcePositionX
    {
        get => Drawing.SourcePosition.X;
        set
        {
            if (SourcePositionX == value) return;
            Drawing.SourcePosition = new Position<int>(value, Drawing.SourcePosition.Y);
            OnAutoPropertyChanged();
        }
    }

    public int SourcePositionY
    {
        get => Drawing.SourcePosition.Y;
        set
        {
            if (SourcePosition.Y == value) return;
            Drawing.SourcePosition = new Position<int>(Drawing.SourcePosition.X, value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// == on an interface-typed value compares references, so assigning a different object with
    /// equal content still writes through and notifies.
    /// </summary>
    public IPatternElementData? SelectionArea
    {
        get => Drawing.SelectionArea;
        set
        {
            if (SelectionArea == value) return;
            Drawing.SelectionArea = value;
            OnAutoPropertyChanged();
        }
    }

    #region Methods

    /// <summary>
    /// Clears the externally supplied start position and notifies that change before running the
    /// base reset.
    /// </summary>
    public override void ResetOptions()
    {
        ExternalStartPosition = null;
        base.ResetOptions();
    }

    public override void Cleanup() { }

    #endregion

    /// <summary>
    /// IsFixedAngle also raises StepSize, because StepSize is computed from it. A source position
    /// change raises the combined property and both of its component properties.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.RotateSelection_Angle:
                OnPropertyChanged(() => Angle);
                break;
            case Drawing2PropertyKind.RotateSelection_IsFixedAngle:
                OnPropertyChanged(() => IsFixedAngle);
                OnPropertyChanged(() => StepSize);
                break;
            case Drawing2PropertyKind.RotateSelection_SelectionArea:
                OnPropertyChanged(() => SelectionArea);
                break;
            case Drawing2PropertyKind.RotateSelection_SourcePosition:
                OnPropertyChanged(() => SourcePosition);
                OnPropertyChanged(() => SourcePositionX);
                OnPropertyChanged(() => SourcePositionY);
                break;
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }

    private enum XAttributeNames
    {
        DrawingRotateSelectionViewModel,
        v,
        Angle,
        IsFixedAngle
    }

    #region Serialization

    /// <summary>
    /// Returns false without recording an error when the element name is wrong or the v attribute
    /// is missing or not an integer. For version 1, IsFixedAngle is read before Angle, and the
    /// first missing or invalid attribute returns the AddError result. Other versions return true
    /// with nothing changed.
    /// </summary>
    protected override bool Load(XElement node)
    {
        const string tagName = "DrawingRotateSelectionViewModel";
        if (node.Name != tagName) return false;
        var vAttribute = node.Attribute(XAttributeNames.v.ToString());
        if (vAttribute is null) return false;
        if (!int.TryParse(vAttribute.Value, out int version)) return false;

        if (version == 1)
        {
            var xAttributeName = XAttributeNames.IsFixedAngle;
            var attribute = node.Attribute(xAttributeName.ToString())
                            ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!bool.TryParse(attribute.Value, out bool nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                // Setting IsFixedAngle here also changes StepSize, because StepSize reads the same
                // drawing flag.
                IsFixedAngle = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);

            xAttributeName = XAttributeNames.Angle;
            attribute = node.Attribute(xAttributeName.ToString())
                        ?? node.Attribute(xAttributeName.ToString());
            if (attribute != null)
            {
                if (!int.TryParse(attribute.Value, out int nValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                Angle = nValue;
            }
            else return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);
        }
        return true;
    }

    /// <summary>
    /// Only Angle and IsFixedAngle are written. The source position, the selection area and this
    /// view model's own fields are not part of the element.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {
        var result = new XElement("DrawingRotateSelectionViewModel");
        // Increment this value for new serialized value!
        result.SetAttributeValue("v", 1.ToString(CultureInfo.InvariantCulture));
        result.SetAttributeValue(nameof(Angle), Angle.ToString());
        result.SetAttributeValue(nameof(IsFixedAngle), IsFixedAngle.ToString());
        return result;
    }

    protected override XElement OptionSerialize
    {
        // Option storage goes through the InterProcessData rotate option accessors.
        get => InterProcessData.GetDrawingRotateOptionV2();
        set => InterProcessData.SetDrawingRotateOptionV2(value);
    }

    #endregion
}
