/*
 * Wraps an IDrawing2ScaleSelection drawing as a bindable view model for scaling a selected area.
 * The drawing holds the scale as a Point of factors per axis, where 1.0 leaves a side unchanged.
 * The view model shows that scale three ways: as raw factors, as percentages, and as stitch
 * counts. The stitch counts are derived from the needle and row counts of the selection area. The
 * ScaleXY setter notifies the percent and stitch views itself, while changes that start in the
 * drawing arrive through OnDrawingPropertyChanged. The scaling flag, external start position and
 * window serialization id live only in the view model. Load and Save persist the keep-ratio flag
 * and both factors in invariant culture.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

#endregion

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaScaleSelectionViewModel
    : DrawingNdAreaBaseViewModel<IDrawing2ScaleSelection>, IDrawingNdAreaScaleSelectionViewModel
{
    /// <summary>
    /// Kept only in the view model; no drawing property and no persistence in this class touch it.
    /// </summary>
    private Guid documentWindowSerializationId;
    /// <summary>
    /// Null means no start position; ResetOptions clears it, unlike isScalingActive.
    /// </summary>
    private Position<int>? externalStartPosition;
    private bool isScalingActive;

    public DrawingNdAreaScaleSelectionViewModel(IDrawing2ScaleSelection drawing)
        : base(drawing)
    {
    }

    #region IDrawingNdAreaScaleSelectionViewModel Members

    public bool IsScalingActive
    {
        get => this.isScalingActive;
        set
        {
            if (this.isScalingActive == value)
            {
                return;
            }
            this.isScalingActive = value;
            OnAutoPropertyChanged();
        }
    }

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

    public bool IsKeepRatio
    {
        get => this.Drawing.IsKeepRatio;
        set
        {
            if (IsKeepRatio != value)
            {
                this.Drawing.IsKeepRatio = value;

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets or sets the offset by which the scale should be applied
    /// </summary>
    public Position<int> Offset
    {
        get => this.Drawing.Offset;
        set
        {
            if (Offset != value)
            {
                this.Drawing.Offset = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int OffsetX
    {
        get => this.Drawing.Offset.X;
        set
        {
            if (OffsetX != value)
            {
                // Rebuilds the offset from the new X and the current OffsetY, so the Y part is
                // kept.
                this.Drawing.Offset = new Position<int>(value, OffsetY);
                OnAutoPropertyChanged();
            }
        }
    }

    public int OffsetY
    {
        get => this.Drawing.Offset.Y;
        set
        {
            if (OffsetY != value)
            {
                this.Drawing.Offset = new Position<int>(OffsetX, value);
                OnAutoPropertyChanged();
            }
        }
    }

    public ScaleFixPointKind ScaleFixPoint
    {
        get => this.Drawing.ScaleFixPoint;
        set
        {
            if (ScaleFixPoint != value)
            {
                this.Drawing.ScaleFixPoint = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> PositionOfScaledSelectionArea => this.Drawing.PositionOfScaledSelectionArea;

    /// <summary>
    ///   Gets the list of potential fix points
    /// </summary>
    /// <value> The list of potential fix points. </value>
    public ScaleFixPointKind[] ScaleFixPoints
    {
        // Enumerates every ScaleFixPointKind value and builds a new array on each read.
        get => (from ScaleFixPointKind scaleFixPointKind in Enum.GetValues(typeof(ScaleFixPointKind))
            select scaleFixPointKind).ToArray();
    }

    /// <summary>
    ///   Gets the X scaling factor used while scaling a selection area in percent
    /// </summary>
    /// <value> The X scaling factor used while scaling a selection area in percent. </value>
    public double ScalePercentX
    {
        // Percent is the factor times 100; a factor of 1.5 reads as 150.
        get => ScaleXY.X * 100.0;
        set
        {
            // Uses a tolerance of 0.0001 percent so rounding noise does not count as a change.
            // Writing 150 stores 1.5 through ScaleXY, which also notifies the other derived views.
            if (Math.Abs(ScalePercentX - value) > 0.0001)
            {
                ScaleXY = new Point(value / 100.0, ScaleXY.Y);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets the Y scaling factor used while scaling a selection area in percent
    /// </summary>
    /// <value> The Y scaling factor used while scaling a selection area in percent. </value>
    public double ScalePercentY
    {
        get => ScaleXY.Y * 100.0;
        set
        {
            if (Math.Abs(ScalePercentY - value) > 0.0001)
            {
                ScaleXY = new Point(ScaleXY.X, value / 100.0);
                OnAutoPropertyChanged();
            }
        }
    }

    public double ScaleStepPercentX => ScaleStepX * 100.0;

    public double ScaleStepPercentY => ScaleStepY * 100.0;

    public double ScaleStepX
    {
        get
        {
            var floatNrTimes = 1.0;
            // Division binds tighter than ??, so this is (1.0 / nullable needle count) ?? 1.0.
            // With no selection area the quotient is null and the step is 1.0. With 40 needles the
            // step is 0.025, so a factor of 1.0 equals 40 stitches.
            return floatNrTimes / SelectionArea?.StateData.NrOfNeedles ?? 1.0;
        }
    }

    public double ScaleStepY
    {
        get
        {
            var floatNrTimes = 1.0;

            // Same as ScaleStepX but per row: no selection area gives 1.0, and 20 rows give 0.05.
            return floatNrTimes / SelectionArea?.StateData.NrOfRows ?? 1.0;
        }
    }

    public int ScaleStitchX
    {
        // Converts the factor into a stitch count by dividing by the step, and the cast truncates
        // toward zero. With 40 needles and a factor of 1.5 the result is 1.5 / 0.025 = 60.
        get => (int)(ScaleXY.X / ScaleStepX);
        set
        {
            if (ScaleStitchX != value)
            {
                // With the ratio kept, both axes get the same magnitude and Y keeps its own sign.
                // For example, 80 stitches at a step of 0.025 gives 2.0, and a Y factor of -0.5
                // becomes -2.0. A Y factor of 0 stays 0 because Math.Sign(0) is 0.
                if (IsKeepRatio)
                {
                    double newFactor = value * ScaleStepX;
                    double curFactor = Math.Abs(newFactor) * Math.Sign(ScaleXY.Y);
                    ScaleXY = new Point(newFactor, curFactor);
                }
                else
                {
                    ScaleXY = new Point(value * ScaleStepX, ScaleXY.Y);
                }
                OnAutoPropertyChanged();
            }
        }
    }

    public int ScaleStitchY
    {
        get => (int)(ScaleXY.Y / ScaleStepY);
        set
        {
            if (ScaleStitchY != value)
            {
                if (IsKeepRatio)
                {
                    // Mirror of the X case: X takes the new magnitude while keeping its own sign.
                    double newFactor = value * ScaleStepY;
                    double curFactor = Math.Abs(newFactor) * Math.Sign(ScaleXY.X);
                    ScaleXY = new Point(curFactor, newFactor);
                }
                else
                {
                    ScaleXY = new Point(ScaleXY.X, value * ScaleStepY);
                }
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> ScaleStitchXY
    {
        get => new(ScaleStitchX, ScaleStitchY);
        set
        {
            if (ScaleStitchXY != value)
            {
                // Sets both axes directly from the stitch counts and ignores IsKeepRatio. The
                // ScaleXY setter notifies ScaleStitchX and ScaleStitchY, and this setter adds the
                // notification for the combined property.
                ScaleXY = new Point(value.X * ScaleStepX, value.Y * ScaleStepY);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets or sets the X and Y scaling factor used while scaling a selection area
    /// </summary>
    /// <value> The X and Y scaling factor used while scaling a selection area. </value>
    public Point ScaleXY
    {
        get => this.Drawing.ScaleXY;
        set
        {
            // Point equality is exact. A real change is written to the drawing and then notifies
            // every view derived from the factors, so bound percent and stitch fields stay in
            // step.
            if (ScaleXY != value)
            {
                this.Drawing.ScaleXY = value;
                OnPropertyChanged(() => ScalePercentX);
                OnPropertyChanged(() => ScalePercentY);
                OnPropertyChanged(() => ScaleStitchX);
                OnPropertyChanged(() => ScaleStitchY);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets the X scaling factor used while scaling a selection area
    /// </summary>
    /// <value> The X scaling factor used while scaling a selection area. </value>
    public double ScaleX
    {
        get => this.Drawing.ScaleXY.X;
        set
        {
            if (Math.Abs(ScaleX - value) > 0.0001)
            {
                // Writes to the drawing directly and bypasses the ScaleXY setter, so only ScaleX
                // is notified here. The percent and stitch views refresh only if the drawing
                // reports ScaleSelection_ScaleXY back.
                this.Drawing.ScaleXY = new Point(value, this.Drawing.ScaleXY.Y);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets the Y scaling factor used while scaling a selection area
    /// </summary>
    /// <value> The Y scaling factor used while scaling a selection area. </value>
    public double ScaleY
    {
        get => this.Drawing.ScaleXY.Y;
        set
        {
            if (Math.Abs(ScaleY - value) > 0.0001)
            {
                // Same as ScaleX, for the Y factor; only ScaleY is notified from here.
                this.Drawing.ScaleXY = new Point(this.Drawing.ScaleXY.X, value);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets or sets the document window serialization id.
    /// </summary>
    /// <value> The document window serialization id. </value>
    public Guid DocumentWindowSerializationId
    {
        get => this.documentWindowSerializationId;
        set
        {
            if (this.documentWindowSerializationId == value)
            {
                return;
            }
            this.documentWindowSerializationId = value;
            OnAutoPropertyChanged();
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

    /// <summary>
    ///   Gets or sets the selection area
    /// </summary>
    public IPatternElementData? SelectionArea
    {
        get => this.Drawing.SelectionArea;
        set
        {
            // A new area changes the needle and row counts behind ScaleStepX and ScaleStepY. Their
            // notifications come from the ScaleSelection_SelectionArea case.
            if (SelectionArea != value)
            {
                this.Drawing.SelectionArea = value;
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    /// <summary>
    /// Only the external start position is cleared here before the base reset; IsScalingActive and
    /// the serialization id keep their values.
    /// </summary>
    public override void ResetOptions()
    {
        ExternalStartPosition = null;
        base.ResetOptions();
    }

    public override void Cleanup()
    {
    }

    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        // Each drawing change kind refreshes the properties computed from it. A scale change
        // refreshes the percent and stitch views. A selection area change refreshes the step
        // sizes, which divide by the area's counts. Kinds not listed go to the base class.
        switch (e)
        {
            case Drawing2PropertyKind.ScaleSelection_ScaleXY:
                OnPropertyChanged(() => ScalePercentX);
                OnPropertyChanged(() => ScalePercentY);
                OnPropertyChanged(() => ScaleStitchX);
                OnPropertyChanged(() => ScaleStitchY);
                OnPropertyChanged(() => ScaleXY);
                break;
            case Drawing2PropertyKind.ScaleSelection_IsKeepRatio:
                OnPropertyChanged(() => IsKeepRatio);
                break;
            case Drawing2PropertyKind.ScaleSelection_ScaleFixPoint:
                OnPropertyChanged(() => ScaleFixPoint);
                break;
            case Drawing2PropertyKind.ScaleSelection_SelectionArea:
                OnPropertyChanged(() => SelectionArea);
                OnPropertyChanged(() => ScaleStepX);
                OnPropertyChanged(() => ScaleStepY);
                OnPropertyChanged(() => ScaleStepPercentX);
                OnPropertyChanged(() => ScaleStepPercentY);
                break;

            case Drawing2PropertyKind.ScaleSelection_SourcePosition:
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
    /// Rejects a wrong element name or a missing or non-integer v by returning false. For version 1
    /// it applies IsKeepRatio at once, collects both factors, and returns AddError's result at the
    /// first missing or invalid attribute. For any other version the element is accepted and
    /// ScaleXY becomes the zero point.
    /// </summary>
    protected override bool Load([NotNull] System.Xml.Linq.XElement node)
    {
        const string scaleSelectionViewModelNodeName = @"DrawingScaleSelectionViewModel";

        if (node.Name != scaleSelectionViewModelNodeName)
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

        // Both factors are gathered here first so that ScaleXY is written, and notifies, only once
        // both have parsed.
        var localScaleXY = new Point();

        if (value == 1)
        {
            var tag = DrawingNdAreaScaleSelectionViewModel.XAttributeNames.IsKeepRatio;
            if (node.Attribute(tag.ToString()) is { } isKeepRatioAttribute)
            {
                if (!bool.TryParse(isKeepRatioAttribute.Value, out var mIsKeepRatio))
                {
                    return AddError(tag.ToString(), FileReport.ErrorType.InvalidValue);
                }

                IsKeepRatio = mIsKeepRatio;
            }
            else
            {
                return AddError(tag.ToString(), FileReport.ErrorType.AttributeMissing);
            }

            tag = DrawingNdAreaScaleSelectionViewModel.XAttributeNames.ScaleX;
            if (node.Attribute(tag.ToString()) is { } xmlAttribute)
            {
                // Parses in invariant culture to match Save, so "1.5" reads back as 1.5 whatever
                // the machine's locale.
                if (double.TryParse(
                        xmlAttribute.Value,
                        NumberStyles.Float | NumberStyles.AllowThousands,
                        CultureInfo.InvariantCulture,
                        out var scaleX) == false)
                {
                    return AddError(tag.ToString(), FileReport.ErrorType.InvalidValue);
                }

                localScaleXY.X = scaleX;
            }
            else
            {
                return AddError(tag.ToString(), FileReport.ErrorType.AttributeMissing);
            }

            tag = DrawingNdAreaScaleSelectionViewModel.XAttributeNames.ScaleY;
            if (node.Attribute(tag.ToString()) is { } scaleAttribute)
            {
                if (double.TryParse(
                        scaleAttribute.Value,
                        NumberStyles.Float | NumberStyles.AllowThousands,
                        CultureInfo.InvariantCulture,
                        out var scaleY) == false)
                {
                    return AddError(tag.ToString(), FileReport.ErrorType.InvalidValue);
                }

                localScaleXY.Y = scaleY;
            }
            else
            {
                return AddError(tag.ToString(), FileReport.ErrorType.AttributeMissing);
            }
        }

        // Goes through the ScaleXY setter so the percent and stitch views are notified along with
        // the drawing update.
        ScaleXY = localScaleXY;

        return true;
    }

    [NotNull]
    protected override System.Xml.Linq.XElement Save([NotNull] IStorageSchema schema)
    {
        // Writes version 1, both factors in invariant culture and the keep-ratio flag. Load reads
        // these names back; a factor of 1.5 is always stored as "1.5".
        var drawingScaleSelectionViewModelElement = new System.Xml.Linq.XElement("DrawingScaleSelectionViewModel");
        drawingScaleSelectionViewModelElement.SetAttributeValue("v", $"{1.ToString(CultureInfo.InvariantCulture)}");
        drawingScaleSelectionViewModelElement.SetAttributeValue(
            "ScaleX",
            $"{ScaleXY.X.ToString(CultureInfo.InvariantCulture)}");
        drawingScaleSelectionViewModelElement.SetAttributeValue(
            "ScaleY",
            $"{ScaleXY.Y.ToString(CultureInfo.InvariantCulture)}");
        drawingScaleSelectionViewModelElement.SetAttributeValue(
            "IsKeepRatio",
            $"{IsKeepRatio}");
        return drawingScaleSelectionViewModelElement;
    }

    protected override System.Xml.Linq.XElement OptionSerialize
    {
        get => InterProcessData.GetDrawingScaleOptionV2();
        set => InterProcessData.SetDrawingScaleOptionV2(value);
    }

    #region Nested type: XAttributeNames

    /// <summary>
    /// The member names are the attribute names Load looks up through ToString, so they must match
    /// the literal names Save writes.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingScaleSelectionViewModel,
        v,
        IsKeepRatio,
        ScaleX,
        ScaleY
    }

    #endregion
}
