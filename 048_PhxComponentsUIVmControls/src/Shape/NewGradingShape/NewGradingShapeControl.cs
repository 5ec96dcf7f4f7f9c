using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape;

/// <summary>
/// The new grading shape control that the start page holds (declared nowhere; written from the
/// start page's calls): the view of <see cref="NewGradingShapeControlViewModel"/>, which
/// <see cref="Init"/> creates for the given shapes.
/// </summary>
public class NewGradingShapeControl : UserControlBase
{
    public NewGradingShapeControlViewModel ViewModel => this.DataContext as NewGradingShapeControlViewModel;

    public IShapeCollection ShapeData => this.ViewModel?.ShapeData;

    public void Init(IShapeCollection shapeData, bool useAsAdjustShapeType)
    {
        this.ViewModel?.Cleanup();
        this.DataContext = new NewGradingShapeControlViewModel(shapeData, useAsAdjustShapeType);
    }

    public bool ApplyData() => this.ViewModel?.ApplyData() ?? false;

    public override void Cleanup()
    {
        this.ViewModel?.Cleanup();
        base.Cleanup();
    }
}
