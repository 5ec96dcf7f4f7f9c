/*
 * Exposes the scale settings of an IDrawing2Scale drawing for binding. The scale factor is offered
 * as raw values, as percentages and as whole stitch counts, alongside the offset, source position
 * and scaled element size. Most setters write through to the drawing and raise a change
 * notification only when the value really differs. Changes made on the drawing itself arrive
 * through OnDrawingPropertyChanged, which raises every view-model property derived from the
 * changed drawing property. Load and Save read and write the scale factors and keep-ratio flag as
 * attributes of a versioned XML element.
 */
namespace Phx.Components.ViewModelFactory.Drawing;

using JetBrains.Annotations;
using Native.Drawing;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

public class DrawingNdAreaScaleViewModel(IDrawing2Scale drawing) : DrawingNdAreaBaseViewModel<IDrawing2Scale>(drawing),
    IDrawingNdAreaScaleViewModel
{
    #region Fields

    /// <summary>
    /// Held only in the view model, not in the drawing, and cleared again by ResetOptions.
    /// </summary>
    private Data.Position<int>? externalStartPosition;
    /// <summary>
    /// View-model-only flag, not stored on the drawing and not written by Save; ResetOptions sets
    /// it back to false.
    /// </summary>
    private bool isScalingActive;

    #endregion

    /// <summary>
    /// Member names double as the XML element and attribute names through nameof and ToString, so
    /// renaming a member changes the stored format.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingScaleViewModel,
        v,
        IsKeepRatio,
        ScaleX,
        ScaleY,
    }

    #region IDrawingScaleViewModel members

    #region Properties

    public bool IsScalingActive
    {
        get => isScalingActive;
        set
        {
            if (isScalingActive == value) return;
            isScalingActive = value;
            OnAutoPropertyChanged();
        }
    }

    #region Overrides of DrawingBaseViewModel

    public override string TextDescription => Translation["MainWindowPattern_DrawingScaleCommand_Tooltip"].ToString();

    #endregion

    #region Drawing2

    public bool IsKeepRatio
    {
        get => Drawing.IsKeepRatio;
        set
        {
            if (IsKeepRatio == value) return;
            Drawing.IsKeepRatio = value;
            OnAutoPropertyChanged();
        }
    }

    public ScaleFixPointKind ScaleFixPoint
    {
        get => Drawing.ScaleFixPoint;
        set
        {
            if (ScaleFixPoint == value) return;
            Drawing.ScaleFixPoint = value;
            OnAutoPropertyChanged();
        }
    }

    public ScaleFixPointKind[] ScaleFixPoints => Enum.GetValues(typeof(ScaleFixPointKind))
                                                     .OfType<ScaleFixPointKind>()
                                                     .ToArray();

    /// <summary>
    /// Percent view of the horizontal factor: entering 150 stores 1.5. The setter goes through
    /// ScaleXY so the stitch counts are raised too, and it ignores changes within 0.0001 percent.
    /// </summary>
    public double ScalePercentX
    {
        get => Drawing.ScaleXY.X * 100;
        set
        {
            if (Math.Abs(ScalePercentX - value) <= 0.0001) return;
            ScaleXY = new Point(value / 100, ScaleXY.Y);
            OnAutoPropertyChanged();
        }
    }

    public double ScalePercentY
    {
        get => Drawing.ScaleXY.Y * 100;
        set
        {
            if (Math.Abs(ScalePercentY - value) <= 0.0001) return;
            ScaleXY = new Point(ScaleXY.X, value / 100);
            OnAutoPropertyChanged();
        }
    }

    public double ScaleStepPercentX => ScaleStepX * 100;

    public double ScaleStepPercentY => ScaleStepY * 100;

    /// <summary>
    /// One stitch expressed as a scale factor, the reciprocal of the unscaled element width. For a
    /// width of 200 the step is 0.005, shown by ScaleStepPercentX as 0.5 percent.
    /// </summary>
    public double ScaleStepX => 1.0 / Drawing.SizeOfDrawingElement.Width;

    public double ScaleStepY => 1.0 / Drawing.SizeOfDrawingElement.Height;

    /// <summary>
    /// Number of stitches the scaled width spans, the factor divided by the step and rounded with
    /// Math.Round's default to-even rule. For a width of 200 and a factor of 1.5 it is 300.
    /// </summary>
    public int ScaleStitchX
    {
        get => (int)Math.Round(ScaleXY.X / ScaleStepX);
        set
        {
            if (ScaleStitchX == value) return;
            if (IsKeepRatio)
            {
                var scaleX = value * ScaleStepX;
                // With the ratio kept, Y takes the magnitude of the new X factor but keeps its own
                // sign, so a mirrored axis stays mirrored. Only when Y is exactly zero does the
                // sign come from the entered value. Example: step 0.005, value 300 and Y of -0.8
                // give X 1.5 and Y -1.5.
                var sy = ScaleXY.Y != 0.0 ? Math.Sign(ScaleXY.Y) : Math.Sign(value);
                var scaleY = Math.Abs(scaleX) * sy;
                // Keeping the ratio makes the two factors equal, not the stitch counts, so
                // ScaleStitchY then differs from the entered value whenever width and height
                // differ.
                ScaleXY = new Point(scaleX, scaleY);
            }
            else
            {
                ScaleXY = new Point(value * ScaleStepX, ScaleXY.Y);
            }

            OnAutoPropertyChanged();
        }
    }

    public int ScaleStitchY
    {
        get => (int)Math.Round(ScaleXY.Y / ScaleStepY);
        set
        {
            if (ScaleStitchY == value) return;
            if (IsKeepRatio)
            {
                var scaleY = value * ScaleStepY;
                // Mirrors ScaleStitchX: X takes the magnitude of the new Y factor with its own
                // sign, or the entered value's sign when X is zero.
                var sx = ScaleXY.X != 0.0 ? Math.Sign(ScaleXY.X) : Math.Sign(value);
                var scaleX = Math.Abs(scaleY) * sx;
                ScaleXY = new Point(scaleX, scaleY);
            }
            else
            {
                ScaleXY = new Point(ScaleXY.X, value * ScaleStepY);
            }

            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Converts both counts with their own step and does not look at IsKeepRatio, so a pair can set
    /// an aspect ratio that the single-axis setters would not allow.
    /// </summary>
    public Data.Position<int> ScaleStitchXY
    {
        get => new(ScaleStitchX, ScaleStitchY);
        set
        {
            if (ScaleStitchXY == value) return;
            ScaleXY = new Point(value.X * ScaleStepX, value.Y * ScaleStepY);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Central scale setter used by the percent and stitch setters. It raises every derived
    /// property itself, because those setters only raise their own name.
    /// </summary>
    public Point ScaleXY
    {
        get => Drawing.ScaleXY;
        set
        {
            if (ScaleXY == value) return;
            Drawing.ScaleXY = value;
            OnPropertyChanged(() => ScalePercentX);
            OnPropertyChanged(() => ScalePercentY);
            OnPropertyChanged(() => ScaleStitchX);
            OnPropertyChanged(() => ScaleStitchY);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Writes Drawing.ScaleXY directly rather than going through the ScaleXY setter, so only ScaleX
    /// is raised here. Like ScalePercentX, it ignores changes of 0.0001 or less.
    /// </summary>
    public double ScaleX
    {
        get => Drawing.ScaleXY.X;
        set
        {
            if (Math.Abs(ScaleX - value) <= 0.0001) return;
            Drawing.ScaleXY = new Point(value, Drawing.ScaleXY.Y);
            OnAutoPropertyChanged();
        }
    }

    public double ScaleY
    {
        get => Drawing.ScaleXY.Y;
        set
        {
            if (Math.Abs(ScaleY - value) <= 0.0001) return;
            Drawing.ScaleXY = new Point(Drawing.ScaleXY.X, value);
            OnAutoPropertyChanged();
        }
    }

    #endregion

    #region IDrawingScaleViewModel2

    /// <summary>
    /// Null when no external start has been given; ResetOptions returns it to null.
    /// </summary>
    [CanBeNull]
    public Data.Position<int>? ExternalStartPosition
    {
        get => externalStartPosition;
        set
        {
            if (externalStartPosition == value) return;
            externalStartPosition = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Rebuilds the size from the current width and the new height, since the drawing takes the
    /// size as one value.
    /// </summary>
    public int HeightOfScaledDrawingElement
    {
        get => Drawing.SizeOfScaledDrawingElement.Height;
        set
        {
            if (HeightOfScaledDrawingElement == value) return;
            Drawing.SizeOfScaledDrawingElement = new Data.Dimension<int>(SizeOfScaledDrawingElement.Width, value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Read-only mirrors of the drawing; they are only refreshed by the
    /// Scale_PositionOfScaledElement case in OnDrawingPropertyChanged.
    /// </summary>
    public Data.Position<int> PositionOfScaledElement => Drawing.PositionOfScaledElement;

    public int PositionOfScaledElementX => Drawing.PositionOfScaledElement.X;

    public int PositionOfScaledElementY => Drawing.PositionOfScaledElement.Y;

    public Data.Position<int> Offset
    {
        get => Drawing.Offset;
        set
        {
            if (Offset == value) return;
            Drawing.Offset = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Each single-axis offset setter rebuilds the position with the other axis taken unchanged
    /// from the drawing.
    /// </summary>
    public int OffsetX
    {
        get => Drawing.Offset.X;
        set
        {
            if (OffsetX == value) return;
            Drawing.Offset = new Data.Position<int>(value, OffsetY);
            OnAutoPropertyChanged();
        }
    }

    public int OffsetY
    {
        get => Drawing.Offset.Y;
        set
        {
            if (OffsetY == value) return;
            Drawing.Offset = new Data.Position<int>(OffsetX, value);
            OnAutoPropertyChanged();
        }
    }

    public Data.Dimension<int> SizeOfScaledDrawingElement
    {
        get => Drawing.SizeOfScaledDrawingElement;
        set
        {
            if (SizeOfScaledDrawingElement == value) return;
            Drawing.SizeOfScaledDrawingElement = value;
            OnAutoPropertyChanged();
        }
    }

    public Data.Position<int> SourcePosition
    {
        get => Drawing.SourcePosition;
        set
        {
            if (SourcePosition == value) return;
            Drawing.SourcePosition = value;
            OnAutoPropertyChanged();
        }
    }

    public int SourcePositionX
    {
        get => Drawing.SourcePosition.X;
        set
        {
            if (SourcePositionX == value) return;
            Drawing.SourcePosition = new Data.Position<int>(value, Drawing.SourcePosition.Y);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Compares against SourcePosition.Y, which reads the same drawing value as the getter, then
    /// rebuilds the position keeping X.
    /// </summary>
    public int SourcePositionY
    {
        get => Drawing.SourcePosition.Y;
        set
        {
            if (SourcePosition.Y == value) return;
            Drawing.SourcePosition = new Data.Position<int>(Drawing.SourcePosition.X, value);
            OnAutoPropertyChanged();
        }
    }

    public int WidthOfScaledDrawingElement
    {
        get => Drawing.SizeOfScaledDrawingElement.Width;
        set
        {
            if (WidthOfScaledDrawingElement == value) return;
            Drawing.SizeOfScaledDrawingElement = new Data.Dimension<int>(value, SizeOfScaledDrawingElement.Height);
            OnAutoPropertyChanged();
        }
    }

    #endregion

    #endregion

    #endregion

    #region Methods

    /// <summary>
    /// Clears the view-model-only state first, then lets the base class reset the rest.
    /// </summary>
    public override void ResetOptions()
    {
        ExternalStartPosition = null;
        IsScalingActive = false;
        base.ResetOptions();
    }

    #region Overrides of ViewModelBase

    /// <summary>
    /// Overrides the base cleanup with an empty body, so the base implementation is not run.
    /// </summary>
    public override void Cleanup()
    {
    }

    #endregion

    #region Overrides of DrawingBaseViewModel

    /// <summary>
    /// Routes each change reported by the drawing to the properties that depend on it. Kinds not
    /// handled here fall through to the base class.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
        // A change of the drawing's original size alters both step sizes, so all four step values
        // are raised.
        // case Drawing2PropertyKind.OrgWidth: (other version)
            // OnPropertyChanged(() => ScaleStepPercentX);
            // OnPropertyChanged(() => ScaleStepPercentY);
            // OnPropertyChanged(() => ScaleStepX);
            // OnPropertyChanged(() => ScaleStepY);
            // break;
        // Every value derived from ScaleXY is raised, including the stitch counts, which also
        // depend on the step.
        case Drawing2PropertyKind.Scale_ScaleXY:
            OnPropertyChanged(() => ScalePercentX);
            OnPropertyChanged(() => ScalePercentY);
            OnPropertyChanged(() => ScaleStitchX);
            OnPropertyChanged(() => ScaleStitchY);
            OnPropertyChanged(() => ScaleXY);
            break;
        case Drawing2PropertyKind.Scale_IsKeepRatio:
            OnPropertyChanged(() => IsKeepRatio);
            break;
        case Drawing2PropertyKind.Scale_ScaleFixPoint:
            OnPropertyChanged(() => ScaleFixPoint);
            break;
        // The whole position and its two axis views are raised together, because they share one
        // drawing value.
        case Drawing2PropertyKind.Scale_PositionOfScaledElement:
            OnPropertyChanged(() => PositionOfScaledElement);
            OnPropertyChanged(() => PositionOfScaledElementX);
            OnPropertyChanged(() => PositionOfScaledElementY);
            break;
        // Raised as a set, because the width and height properties both read parts of the same
        // size value.
        case Drawing2PropertyKind.Scale_SizeOfScaledDrawingElement:
            OnPropertyChanged(() => SizeOfScaledDrawingElement);
            OnPropertyChanged(() => HeightOfScaledDrawingElement);
            OnPropertyChanged(() => WidthOfScaledDrawingElement);
            break;
        case Drawing2PropertyKind.Scale_SourcePosition:
            OnPropertyChanged(() => SourcePosition);
            OnPropertyChanged(() => SourcePositionX);
            OnPropertyChanged(() => SourcePositionY);
            break;
        default:
            base.OnDrawingPropertyChanged(e);
            break;
        }
    }

    #endregion

    /// <summary>
    /// Returns false when the element name differs or the version attribute is missing or not an
    /// integer. For version 1 it reads IsKeepRatio, ScaleX and ScaleY in that order, and the first
    /// one missing or unparsable ends the load with AddError's result. IsKeepRatio is applied at
    /// once, so a later failure leaves it changed. Any other version number returns true without
    /// reading anything.
    /// </summary>
    protected override bool Load(XElement node)
    {
        const string elementName = nameof(XAttributeNames.DrawingScaleViewModel);
        if (node.Name != elementName) return false;
        var version = node.Attribute(nameof(XAttributeNames.v));
        if (version is null || !int.TryParse(version.Value, out var v)) return false;

        Point scaleXY = default;
        if (v == 1)
        {
            var nameOfIsKeepRatio = XAttributeNames.IsKeepRatio;
            // The lookup is tried a second time with the plain ToString form of the name.
            var xIsKeepRatio = node.Attribute(nameOfIsKeepRatio.ToString(CultureInfo.InvariantCulture)) ??
       node.Attribute(nameOfIsKeepRatio.ToString());
            if (xIsKeepRatio is not null)
            {
                if (bool.TryParse(xIsKeepRatio.Value, out var isKeepRatio))
                {
                    IsKeepRatio = isKeepRatio;
                }
                else
                {
                    return AddError(nameOfIsKeepRatio.ToString(),
                        Data.PatternData.FileReport.ErrorType.InvalidValue);
                }
            }
            else
            {
                return AddError(nameOfIsKeepRatio.ToString(), Data.PatternData.FileReport.ErrorType.AttributeMissing);
            }

            var nameOfScaleX = XAttributeNames.ScaleX;
            var xScaleX =
                node.Attribute(nameOfScaleX.ToString(CultureInfo.InvariantCulture)) ??
                node.Attribute(nameOfScaleX.ToString());
            if (xScaleX is not null)
            {
                // Parsed with the invariant culture so a dot decimal like "1.5" reads the same
                // under any UI culture, matching what Save writes.
                if (double.TryParse(xScaleX.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var scaleX))
                {
                    scaleXY.X = scaleX;
                }
                else
                {
                    return AddError(nameOfScaleX.ToString(),
                        Data.PatternData.FileReport.ErrorType.InvalidValue);
                }
            }
            else
            {
                return AddError(nameOfScaleX.ToString(), Data.PatternData.FileReport.ErrorType.AttributeMissing);
            }

            var nameOfScaleY = XAttributeNames.ScaleY;
            var xScaleY = node.Attribute(nameOfScaleY.ToString(CultureInfo.InvariantCulture)) ??
            node.Attribute(nameOfScaleY.ToString());
            if (xScaleY is not null)
            {
                if (double.TryParse(xScaleY.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var scaleY))
                {
                    scaleXY.Y = scaleY;
                    // Scale is applied only once both factors parsed, through the setter so that
                    // the percent and stitch values are raised.
                    ScaleXY = scaleXY;
                }
                else
                {
                    return AddError(nameOfScaleY.ToString(),
                        Data.PatternData.FileReport.ErrorType.InvalidValue);
                }
            }
            else
            {
                return AddError(nameOfScaleY.ToString(), Data.PatternData.FileReport.ErrorType.AttributeMissing);
            }
        }

        return true;
    }

    /// <summary>
    /// Always writes version 1 with both factors in invariant culture. IsKeepRatio is written as
    /// "True" or "False", which bool.TryParse in Load accepts.
    /// </summary>
    protected override XElement Save(Data.PatternData.IStorageSchema schema)
    {
        var node = new XElement(nameof(XAttributeNames.DrawingScaleViewModel));
        node.SetAttributeValue(nameof(XAttributeNames.v), 1.ToString(CultureInfo.InvariantCulture));
        node.SetAttributeValue(XAttributeNames.ScaleX.ToString(CultureInfo.InvariantCulture),
            ScaleXY.X.ToString(CultureInfo.InvariantCulture));
        node.SetAttributeValue(XAttributeNames.ScaleY.ToString(CultureInfo.InvariantCulture),
            ScaleXY.Y.ToString(CultureInfo.InvariantCulture));
        node.SetAttributeValue(XAttributeNames.IsKeepRatio.ToString(), IsKeepRatio.ToString());
        return node;
    }

    /// <summary>
    /// The option element is not held here: it is fetched from and stored into InterProcessData on
    /// every access.
    /// </summary>
    protected override XElement OptionSerialize
    {
        get => InterProcessData.GetDrawingScaleOptionV2();
        set => InterProcessData.SetDrawingScaleOptionV2(value);
    }

    #endregion
}
