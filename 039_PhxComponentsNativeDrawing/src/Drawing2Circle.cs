namespace Phx.Components.Native.Drawing;

using global::System;
using global::Phx.Components.Data;

/// <summary>
/// Circle and ellipse drawing tool defined by exactly two handles: the corners of the shape's
/// bounds, or its centre and a corner when it starts on the centre. The drawing engine builds the
/// hit points from the handles and the options.
/// </summary>
public class Drawing2Circle : Drawing2, IDrawing2Circle
{
    private bool Default_IsCircle = false;
    private StartpointType Default_StartOn = StartpointType.Corner;
    private int Default_Thickness = 1;
    private Dimension<int> Default_Offset = new Dimension<int>(0, 0);

    private bool isFilled = true;
    private bool isCircle = false;
    private StartpointType startOn = StartpointType.Corner;
    private int thickness = 1;
    private Dimension<int> offset = new Dimension<int>(0, 0);
    private Double scaleFactorY = 1;

    public Drawing2Circle()
        : base(DrawingToolKind.Circle)
    {
    }

    public virtual bool IsFilled
    {
        get => this.isFilled;
        set
        {
            if (this.isFilled != value)
            {
                this.isFilled = value;
                this.OnPropertyChanged(nameof(this.IsFilled));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Circle_IsFilled);
            }
        }
    }

    public virtual bool IsCircle
    {
        get => this.isCircle;
        set
        {
            if (this.isCircle != value)
            {
                this.isCircle = value;
                this.OnPropertyChanged(nameof(this.IsCircle));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Circle_IsCircle);
            }
        }
    }

    /// <summary>
    /// Follows the state's stitch density (set by the drawing repository), so it is no option and
    /// the reset leaves it.
    /// </summary>
    public virtual Double ScaleFactorY
    {
        get => this.scaleFactorY;
        set
        {
            if (this.scaleFactorY != value)
            {
                this.scaleFactorY = value;
                this.OnPropertyChanged(nameof(this.ScaleFactorY));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Circle_ScaleFactorY);
            }
        }
    }

    public virtual StartpointType StartOn
    {
        get => this.startOn;
        set
        {
            if (this.startOn != value)
            {
                this.startOn = value;
                this.OnPropertyChanged(nameof(this.StartOn));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Circle_StartOn);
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
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Circle_Thickness);
            }
        }
    }

    public virtual Dimension<int> Offset
    {
        get => this.offset;
        set
        {
            if (this.offset != value)
            {
                this.offset = value;
                this.OnPropertyChanged(nameof(this.Offset));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Circle_Offset);
            }
        }
    }

    public override int MaxGraspers => 2;
    public override bool HasFixedNumberOfGraspers => true;

    /// <summary>
    /// IsFilled is not part of the reset, as with the rectangle; CanResetDefaultOptions ignores it
    /// too.
    /// </summary>
    public override void ResetOptions()
    {
        this.BeginInit();

        this.IsCircle = this.Default_IsCircle;
        this.StartOn = this.Default_StartOn;
        this.Thickness = this.Default_Thickness;
        this.Offset = this.Default_Offset;

        this.EndInit();
    }

    /// <summary>
    /// True while any resettable option differs from its default.
    /// </summary>
    public override bool CanResetDefaultOptions() => ((this.IsCircle != this.Default_IsCircle) ||
                                                       (this.StartOn != this.Default_StartOn) ||
                                                       (this.Thickness != this.Default_Thickness) ||
                                                       (this.Offset != this.Default_Offset));
}
