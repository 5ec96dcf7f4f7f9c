/*
 * Stores the options of a polygon drawing tool and turns them into hit points and snapped grasper
 * positions. Each option setter stores a new value only when it differs, then raises a
 * property-change notification and a drawing-property event tagged with its own
 * Drawing2PropertyKind. CalculateHitPointsAlgorithm hands the whole object to a Drawing2Wrapper to
 * build the hit-point matrix and keeps the wrapper's info text for GetScreenInfoText.
 * UpdateGrasperPositionAccordingOptions snaps a dragged point against its origin using the
 * stepping options, and ResetOptions writes the Default_ fields back through the setters.
 */
namespace Phx.Components.Native.Drawing;

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;
using global::Phx.Components.Business.Drawing;
using global::Phx.Components.Data;

public class Drawing2Polygon : Drawing2, IDrawing2Polygon
{
    /// <summary>
    /// Values ResetOptions restores; the fields without an initializer hold their enum's default
    /// value, the same as the matching option fields below.
    /// </summary>
    private bool Default_IsFilled = false;
    private bool Default_IsClosed = false;
    private int Default_Dots = 1;
    private LineTypeKind Default_LineType /* other version: = LineTypeKind.Full */;
    private int Default_Spaces = 0;
    private Adjustment Default_ThicknessAdjustment /* other version: = Adjustment.NotSet */;
    private int Default_Thickness = 1;
    private ushort Default_SteppingPresetX = 1;
    private ushort Default_SteppingPresetY = 1;
    private SteppingPresetKind Default_SteppingPresetModeX /* other version: = SteppingPresetKind.Angle */;
    private SteppingPresetKind Default_SteppingPresetModeY /* other version: = SteppingPresetKind.Angle */;
    private bool Default_IsFirstHorizontalThenVertical = true;

    /// <summary>
    /// Option fields start equal to their Default_ counterparts, so a new polygon begins in its
    /// reset state.
    /// </summary>
    private bool isFilled = false;
    private bool isClosed = false;
    private int dots = 1;
    private LineTypeKind lineType /* other version: = LineTypeKind.Full */;
    private int spaces = 0;
    private Adjustment thicknessAdjustment /* other version: = Adjustment.NotSet */;
    private int thickness = 1;
    private ushort steppingPresetX = 1;
    private ushort steppingPresetY = 1;
    private SteppingPresetKind steppingPresetModeX /* other version: = SteppingPresetKind.Angle */;
    private SteppingPresetKind steppingPresetModeY /* other version: = SteppingPresetKind.Angle */;
    private bool isFirstHorizontalThenVertical = true;
    /// <summary>
    /// Info text from the last hit-point calculation; empty until CalculateHitPointsAlgorithm has
    /// run.
    /// </summary>
    private string? infoText = string.Empty;

    public Drawing2Polygon()
        : base(DrawingToolKind.Polygon)
    {
    }

    /// <summary>
    /// All option setters follow one pattern: an equal value is ignored and no events fire, while a
    /// new value raises OnPropertyChanged before FireDrawingPropertyChanged.
    /// </summary>
    public virtual bool IsFilled
    {
        get => this.isFilled;
        set
        {
            if (this.isFilled != value)
            {
                this.isFilled = value;
                this.OnPropertyChanged(nameof(this.IsFilled));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_IsFilled);
            }
        }
    }

    public virtual bool IsClosed
    {
        get => this.isClosed;
        set
        {
            if (this.isClosed != value)
            {
                this.isClosed = value;
                this.OnPropertyChanged(nameof(this.IsClosed));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_IsClosed);
            }
        }
    }

    public virtual int Dots
    {
        // The stored value is returned only while the internal element width and the element
        // height are both 1; for any larger element the getter reports 1, though the setter still
        // stores what it is given.
        get => (this.InternalDrawingSizeOfDrawingElement.Width == 1) &&
               (this.SizeOfDrawingElement.Height == 1)
            ? this.dots
            : 1;
        set
        {
            if (this.dots != value)
            {
                this.dots = value;
                this.OnPropertyChanged(nameof(this.Dots));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_Dots);
            }
        }
    }

    public virtual LineTypeKind LineType
    {
        get => this.lineType;
        set
        {
            if (this.lineType != value)
            {
                this.lineType = value;
                this.OnPropertyChanged(nameof(this.LineType));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_LineType);
            }
        }
    }

    public virtual int Spaces
    {
        // Same rule as Dots: the stored count is visible only for a 1x1 element, otherwise the
        // getter reports 0.
        get => (this.InternalDrawingSizeOfDrawingElement.Width == 1) &&
               (this.SizeOfDrawingElement.Height == 1)
            ? this.spaces
            : 0;
        set
        {
            if (this.spaces != value)
            {
                this.spaces = value;
                this.OnPropertyChanged(nameof(this.Spaces));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_Spaces);
            }
        }
    }

    public virtual Adjustment ThicknessAdjustment
    {
        get => this.thicknessAdjustment;
        set
        {
            if (this.thicknessAdjustment != value)
            {
                this.thicknessAdjustment = value;
                this.OnPropertyChanged(nameof(this.ThicknessAdjustment));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_ThicknessAdjustment);
            }
        }
    }

    public virtual int Thickness
    {
        get => this.thickness;
        set
        {
            if (this.thickness != value)
            {
                this.thickness = value;
                this.OnPropertyChanged(nameof(this.Thickness));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_Thickness);
            }
        }
    }

    public virtual SteppingPresetKind SteppingPresetModeX
    {
        get => this.steppingPresetModeX;
        set
        {
            if (this.steppingPresetModeX != value)
            {
                this.steppingPresetModeX = value;
                this.OnPropertyChanged(nameof(this.SteppingPresetModeX));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_SteppingPresetModeX);
            }
        }
    }

    public virtual SteppingPresetKind SteppingPresetModeY
    {
        get => this.steppingPresetModeY;
        set
        {
            if (this.steppingPresetModeY != value)
            {
                this.steppingPresetModeY = value;
                this.OnPropertyChanged(nameof(this.SteppingPresetModeY));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_SteppingPresetModeY);
            }
        }
    }

    public virtual ushort SteppingPresetX
    {
        get => this.steppingPresetX;
        set
        {
            if (this.steppingPresetX != value)
            {
                this.steppingPresetX = value;
                this.OnPropertyChanged(nameof(this.SteppingPresetX));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_SteppingPresetX);
            }
        }
    }

    public virtual ushort SteppingPresetY
    {
        get => this.steppingPresetY;
        set
        {
            if (this.steppingPresetY != value)
            {
                this.steppingPresetY = value;
                this.OnPropertyChanged(nameof(this.SteppingPresetY));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_SteppingPresetY);
            }
        }
    }

    /// <summary>
    /// Copied into SteppingPresetParam.IsFirstHorizontalThenVertical each time a grasper is
    /// snapped.
    /// </summary>
    public virtual bool IsFirstHorizontalThenVertical
    {
        get => this.isFirstHorizontalThenVertical;
        set
        {
            if (this.isFirstHorizontalThenVertical != value)
            {
                this.isFirstHorizontalThenVertical = value;
                this.OnPropertyChanged(nameof(this.IsFirstHorizontalThenVertical));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Polygon_SteppingPreset_IsFirstHorizontalThenVertical);
            }
        }
    }

    /// <summary>
    /// No fixed grasper count: up to int.MaxValue graspers can be placed.
    /// </summary>
    public override int MaxGraspers => int.MaxValue;

    public override bool HasFixedNumberOfGraspers => false;

    public override void ResetOptions()
    {
        // Only the line and stepping options are reset; IsFilled and IsClosed keep their values.
        // The setters run inside a BeginInit/EndInit pair, and each still skips a value that
        // already matches.
        this.BeginInit();

        this.Dots = this.Default_Dots;
        this.LineType = this.Default_LineType;
        this.Spaces = this.Default_Spaces;
        this.ThicknessAdjustment = this.Default_ThicknessAdjustment;
        this.Thickness = this.Default_Thickness;
        this.SteppingPresetX = this.Default_SteppingPresetX;
        this.SteppingPresetY = this.Default_SteppingPresetY;
        this.SteppingPresetModeX = this.Default_SteppingPresetModeX;
        this.SteppingPresetModeY = this.Default_SteppingPresetModeY;
        this.IsFirstHorizontalThenVertical = this.Default_IsFirstHorizontalThenVertical;

        this.EndInit();
    }

    public virtual string? GetScreenInfoText() => this.infoText;

    protected override unsafe void CalculateHitPointsAlgorithm()
    {
        // The wrapper is initialised from this object, so the matrix reflects the option values at
        // the moment of the call.
        Drawing2Wrapper drawingUsed = new();
        drawingUsed.Init(this);
        CloudOfPointsInformation hitPointsDummy = this.cloudOfPoints;
        hitPointsDummy.HitPoints = Drawing2Helper.CreateHitPointMatrix(drawingUsed, this.InternalDrawingSizeOfDrawingElement);

        // Read after the matrix is built so GetScreenInfoText returns the text from this
        // calculation.
        this.infoText = drawingUsed.GetInfotext();

        // Kw layer data is laid over the freshly assigned HitPoints, so this step must follow the
        // matrix assignment.
        this.InitKwLayerInMatrix(this.cloudOfPoints.HitPoints);
        // Keeps this object alive until the calls above have completed.
        GC.KeepAlive(this);
    }

    protected override Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
    {
        Drawing2Wrapper drawingUsed = new();
        // Gathers both stepping values, both stepping modes, the element size and the axis order
        // into one parameter object for the snap call.
        SteppingPresetParam steppingPreset = new();
        steppingPreset.SteppingPresetKindX = this.SteppingPresetModeX;
        steppingPreset.SteppingPresetKindY = this.SteppingPresetModeY;
        steppingPreset.SteppingPresetValueX = this.SteppingPresetX;
        steppingPreset.SteppingPresetValueY = this.SteppingPresetY;
        steppingPreset.SizeOfDrawingElement = this.SizeOfDrawingElement;
        steppingPreset.IsFirstHorizontalThenVertical = this.IsFirstHorizontalThenVertical;

        // Snaps position relative to originPosition using LineType, the element size and the
        // stepping preset; the third argument is passed as 0, and the result replaces the dragged
        // position.
        Position<int> positionBack = drawingUsed.CalculateSnappingAnglePosition_Static(originPosition, position, 0, this.LineType, this.SizeOfDrawingElement, steppingPreset);
        GC.KeepAlive(this);

        return positionBack;
    }
}
