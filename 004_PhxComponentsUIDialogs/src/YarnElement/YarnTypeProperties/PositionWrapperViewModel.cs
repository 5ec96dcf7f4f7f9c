using System;
using System.Windows.Media;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieParameter;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

/// <summary>
/// A point of the yarn's cross section that the yarn type dialog shows (and lets the user move)
/// on its square canvas: the yarn circle (radius 1, as the yarn's plie layout measures) fills the
/// canvas, its centre in the middle, Y up.
/// </summary>
public abstract class PositionWrapperViewModel : BindingBase, ICleanup
{
    private Color color = Colors.Black;

    protected PositionWrapperViewModel(double canvasSize)
    {
        CanvasSize = canvasSize;
    }

    public double CanvasSize { get; }

    /// <summary>
    /// The position on the canvas, in canvas units from its left edge.
    /// </summary>
    public abstract double X { get; set; }

    /// <summary>
    /// The position on the canvas, in canvas units from its top edge.
    /// </summary>
    public abstract double Y { get; set; }

    public Color Color
    {
        get => color;
        set
        {
            if (color != value)
            {
                color = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public virtual void Cleanup()
    {
    }

    /// <summary>
    /// Canvas units per yarn radius.
    /// </summary>
    protected double Scale => CanvasSize / 2;

    protected double ToCanvasX(double x) => CanvasSize / 2 + x * Scale;

    protected double ToCanvasY(double y) => CanvasSize / 2 - y * Scale;

    protected double FromCanvasX(double x) => (x - CanvasSize / 2) / Scale;

    protected double FromCanvasY(double y) => (CanvasSize / 2 - y) / Scale;

    protected void RaisePositionChanged()
    {
        OnPropertyChanged(nameof(X));
        OnPropertyChanged(nameof(Y));
    }
}

/// <summary>
/// The yarn's core radius as a point right of the centre; moving it changes the radius (0 to 1).
/// </summary>
public class CoreRadiusPositionWrapperViewModel : PositionWrapperViewModel
{
    private readonly IYarnTypeViewModel yarnTypeViewModel;

    public CoreRadiusPositionWrapperViewModel(IYarnTypeViewModel yarnTypeViewModel, double canvasSize)
        : base(canvasSize)
    {
        this.yarnTypeViewModel = yarnTypeViewModel;
        yarnTypeViewModel.Changed += OnYarnTypeViewModelChanged;
    }

    public override double X
    {
        get => ToCanvasX(yarnTypeViewModel.CoreRadius);
        set => yarnTypeViewModel.CoreRadius = (float)Math.Clamp(FromCanvasX(value), 0, 1);
    }

    public override double Y
    {
        get => ToCanvasY(0);
        set { }
    }

    public override void Cleanup()
    {
        yarnTypeViewModel.Changed -= OnYarnTypeViewModelChanged;
    }

    private void OnYarnTypeViewModelChanged(object sender, EventArgs<YarnTypeDataProperties> e)
    {
        if (e.Argument == YarnTypeDataProperties.CoreRadius)
        {
            RaisePositionChanged();
        }
    }
}

/// <summary>
/// The start of a plie: its centre distance (0 to 1) and start angle (radians, counter-clockwise
/// from the right) as a point; moving it sets both.
/// </summary>
public class PlieStartPositionWrapperViewModel : PositionWrapperViewModel
{
    public PlieStartPositionWrapperViewModel(YarnPlieWrapperViewModel yarnPlieWrapperViewModel, IPlieStartParameterViewModel plieStartParameterViewModel, double canvasSize)
        : base(canvasSize)
    {
        YarnPlieWrapperViewModel = yarnPlieWrapperViewModel;
        PlieStartParameterViewModel = plieStartParameterViewModel;
        plieStartParameterViewModel.Changed += OnPlieStartParameterChanged;
    }

    public YarnPlieWrapperViewModel YarnPlieWrapperViewModel { get; }

    public IPlieStartParameterViewModel PlieStartParameterViewModel { get; }

    public override double X
    {
        get => ToCanvasX(PlieStartParameterViewModel.CenterDistance * Math.Cos(PlieStartParameterViewModel.StartAngle));
        set => MoveTo(FromCanvasX(value), FromCanvasY(Y));
    }

    public override double Y
    {
        get => ToCanvasY(PlieStartParameterViewModel.CenterDistance * Math.Sin(PlieStartParameterViewModel.StartAngle));
        set => MoveTo(FromCanvasX(X), FromCanvasY(value));
    }

    public override void Cleanup()
    {
        PlieStartParameterViewModel.Changed -= OnPlieStartParameterChanged;
    }

    private void MoveTo(double x, double y)
    {
        var distance = Math.Min(1, Math.Sqrt(x * x + y * y));
        var angle = Math.Atan2(y, x);
        if (angle < 0)
        {
            angle += 2 * Math.PI;
        }
        PlieStartParameterViewModel.SetCenterDistanceAndStartAngle((float)distance, (float)angle);
    }

    private void OnPlieStartParameterChanged(object sender, EventArgs<PlieStartParameterDataProperties> e)
    {
        RaisePositionChanged();
    }
}
