/*
 * Wraps an IDrawing2Rotate drawing as a bindable view model for the rotate tool. Most properties
 * read and write straight through to the drawing and raise a notification only when the value
 * really changes. Changes that start in the drawing arrive through OnDrawingPropertyChanged. That
 * method fans each change kind out to the composite property and its split X/Y or width/height
 * views. The rotation-active flag and the external start position live only here and are cleared
 * by ResetOptions. Load and Save persist just the angle and the fixed-angle flag in a versioned
 * XML element.
 */
#region Using Directives

using System;
using System.Globalization;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

#endregion

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaRotateViewModel : DrawingNdAreaBaseViewModel<IDrawing2Rotate>, IDrawingNdAreaRotateViewModel
{
    /// <summary>
    /// Held only in the view model and never forwarded to the drawing; null means no start
    /// position, and ResetOptions sets it back to null.
    /// </summary>
    private Position<int>? externalStartPosition;
    private bool isRotationActive;

    public DrawingNdAreaRotateViewModel(IDrawing2Rotate drawing)
        : base(drawing)
    {
    }

    #region IDrawingNdAreaRotateViewModel Members

    public bool IsRotationActive
    {
        get => this.isRotationActive;
        set
        {
            // The equality guard keeps repeated writes of the same value from raising extra change
            // notifications.
            if (this.isRotationActive == value)
            {
                return;
            }
            this.isRotationActive = value;
            OnAutoPropertyChanged();
        }
    }

    #endregion

    public override string TextDescription
    {
        get { return this.Translation["DrawingOption_RotateDescription"].ToString(); }
    }

    public int StepSize
    {
        // The step follows IsFixedAngle alone: 45 degrees when fixed, 1 otherwise. The setter
        // discards whatever is written, and listeners learn of a new step from the
        // Rotate_IsFixedAngle case of OnDrawingPropertyChanged.
        get => IsFixedAngle ? 45 : 1;
        set
        {
        }
    }

    public int Angle
    {
        get => this.Drawing.Angle;
        set
        {
            // Compares against the drawing's current angle, so writing the same angle neither
            // touches the drawing nor notifies.
            if (Angle != value)
            {
                this.Drawing.Angle = value;
                OnAutoPropertyChanged();
            }
        }
    }

    [CanBeNull]
    public Position<int>? ExternalStartPosition
    {
        get => this.externalStartPosition;
        set
        {
            if (this.externalStartPosition == value)
            {
                return;
            }
            this.externalStartPosition = value;
            OnAutoPropertyChanged();
        }
    }

    public int HeightOfRotatedDrawingElement
    {
        get => this.Drawing.SizeOfRotatedDrawingElement.Height;
        set
        {
            if (HeightOfRotatedDrawingElement != value)
            {
                // Rebuilds the size and keeps the current width; a size of 20x10 set to height 15
                // becomes 20x15. Only this property is notified here. The width and composite
                // views refresh only if the drawing reports Rotate_SizeOfRotatedDrawingElement
                // back.
                this.Drawing.SizeOfRotatedDrawingElement = new Dimension<int>(SizeOfRotatedDrawingElement.Width, value);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsFixedAngle
    {
        get => this.Drawing.IsFixedAngle;
        set
        {
            if (IsFixedAngle != value)
            {
                this.Drawing.IsFixedAngle = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Read-only; its notification and those of the X and Y views come only from the
    /// Rotate_PositionOfRotatedElement case.
    /// </summary>
    public Position<int> PositionOfRotatedElement => this.Drawing.PositionOfRotatedElement;
    public int PositionOfRotatedElementX => this.Drawing.PositionOfRotatedElement.X;

    public int PositionOfRotatedElementY => this.Drawing.PositionOfRotatedElement.Y;

    public Dimension<int> SizeOfRotatedDrawingElement
    {
        get => this.Drawing.SizeOfRotatedDrawingElement;
        set
        {
            if (SizeOfRotatedDrawingElement != value)
            {
                this.Drawing.SizeOfRotatedDrawingElement = value;

                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> SourcePosition
    {
        get => this.Drawing.SourcePosition;
        set
        {
            if (SourcePosition != value)
            {
                this.Drawing.SourcePosition = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int SourcePositionX
    {
        get => this.Drawing.SourcePosition.X;
        set
        {
            if (SourcePositionX != value)
            {
                // Builds a new position that keeps the drawing's current Y, so only X changes.
                this.Drawing.SourcePosition = new Position<int>(value, this.Drawing.SourcePosition.Y);
                OnAutoPropertyChanged();
            }
        }
    }

    public int SourcePositionY
    {
        get => this.Drawing.SourcePosition.Y;
        set
        {
            // Reads SourcePosition.Y, the same value SourcePositionY returns.
            if (SourcePosition.Y != value)
            {
                this.Drawing.SourcePosition = new Position<int>(this.Drawing.SourcePosition.X, value);
                OnAutoPropertyChanged();
            }
        }
    }

    public int WidthOfRotatedDrawingElement
    {
        get => this.Drawing.SizeOfRotatedDrawingElement.Width;
        set
        {
            if (WidthOfRotatedDrawingElement != value)
            {
                this.Drawing.SizeOfRotatedDrawingElement = new Dimension<int>(value, SizeOfRotatedDrawingElement.Height);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Clears the view-model-only state first and then lets the base class reset its own options.
    /// </summary>
    public override void ResetOptions()
    {
        ExternalStartPosition = null;
        IsRotationActive = false;
        base.ResetOptions();
    }

    public override void Cleanup()
    {
    }

    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        // Maps each drawing change kind to every property derived from it. For example, a
        // fixed-angle change also refreshes StepSize, whose value depends on it. Kinds not listed
        // go to the base class.
        switch (e)
        {
            case Drawing2PropertyKind.Rotate_Angle:
                OnPropertyChanged(() => Angle);
                break;
            case Drawing2PropertyKind.Rotate_IsFixedAngle:
                OnPropertyChanged(() => IsFixedAngle);
                OnPropertyChanged(() => StepSize);
                break;
            case Drawing2PropertyKind.Rotate_PositionOfRotatedElement:
                OnPropertyChanged(() => PositionOfRotatedElement);
                OnPropertyChanged(() => PositionOfRotatedElementX);
                OnPropertyChanged(() => PositionOfRotatedElementY);
                break;
            case Drawing2PropertyKind.Rotate_SizeOfRotatedDrawingElement:
                OnPropertyChanged(() => SizeOfRotatedDrawingElement);
                OnPropertyChanged(() => HeightOfRotatedDrawingElement);
                OnPropertyChanged(() => WidthOfRotatedDrawingElement);
                break;
            case Drawing2PropertyKind.Rotate_SourcePosition:
                OnPropertyChanged(() => SourcePosition);
                OnPropertyChanged(() => SourcePositionX);
                OnPropertyChanged(() => SourcePositionY);
                break;
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }

    /// <summary>
    /// Returns false when the element name is wrong or the v attribute is missing or not an
    /// integer. For version 1 it applies IsFixedAngle and then Angle, and stops at the first
    /// missing or invalid attribute with AddError's result. An earlier value is already applied
    /// when a later one fails. Other versions return true and change nothing.
    /// </summary>
    protected override bool Load([NotNull] System.Xml.Linq.XElement node)
    {
        const string rotateViewModelNodeName = @"DrawingRotateViewModel";

        if (node.Name != rotateViewModelNodeName)
        {
            return false;
        }

        var attribute = node.Attribute("v");

        if (attribute == null)
        {
            return false;
        }

        if (int.TryParse(attribute.Value, out var value) == false)
        {
            return false;
        }

        if (value == 1)
        {
            var tag = DrawingNdAreaRotateViewModel.XAttributeNames.IsFixedAngle;
            // The empty property pattern both tests the attribute for null and binds it.
            if (node.Attribute(tag.ToString()) is { } attributeIsFixedAngle)
            {
                if (!bool.TryParse(attributeIsFixedAngle.Value, out var isFixedAngleValue))
                {
                    return AddError(tag.ToString(), FileReport.ErrorType.InvalidValue);
                }

                IsFixedAngle = isFixedAngleValue;
            }
            else
            {
                return AddError(tag.ToString(), FileReport.ErrorType.AttributeMissing);
            }

            tag = DrawingNdAreaRotateViewModel.XAttributeNames.Angle;
            if (node.Attribute(tag.ToString()) is { } angleAttribute)
            {
                if (int.TryParse(angleAttribute.Value, out var angleValue) == false)
                {
                    return AddError(tag.ToString(), FileReport.ErrorType.InvalidValue);
                }

                Angle = angleValue;
            }
            else
            {
                return AddError(tag.ToString(), FileReport.ErrorType.AttributeMissing);
            }
        }

        return true;
    }

    [NotNull]
    protected override System.Xml.Linq.XElement Save([NotNull] IStorageSchema schema)
    {
        // Writes version 1 with Angle and IsFixedAngle. The flag is written as True or False,
        // which bool.TryParse in Load reads back regardless of case.
        var drawingRotateViewModelElement = new System.Xml.Linq.XElement("DrawingRotateViewModel");
        drawingRotateViewModelElement.SetAttributeValue("v", $"{1.ToString(CultureInfo.InvariantCulture)}");
        drawingRotateViewModelElement.SetAttributeValue("Angle", $"{Angle}");
        drawingRotateViewModelElement.SetAttributeValue("IsFixedAngle", $"{IsFixedAngle}");
        return drawingRotateViewModelElement;
    }

    protected override System.Xml.Linq.XElement OptionSerialize
    {
        get => InterProcessData.GetDrawingRotateOptionV2();
        set => InterProcessData.SetDrawingRotateOptionV2(value);
    }

    #region Nested type: XAttributeNames

    /// <summary>
    /// The member names double as the attribute names that Load looks up through ToString, so they
    /// must match the literal names Save writes.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingRotateViewModel,
        v,
        Angle,
        IsFixedAngle
    }

    #endregion
}
