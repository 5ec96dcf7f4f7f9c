/*
 * Sets up the LineShapeKw variant of the line-shape main window. The base constructor registers
 * the tool windows first; this constructor then casts the project's file options to the Kw
 * line-shape type and creates the Kw ribbon for the shape collection.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;

public class MainWindowKwLineShapeViewModel : MainWindowLineShapeViewModelBase
{
    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowKwLineShapeViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        : base(shapeCollectionViewModel, MainWindowType.LineShapeKw)
    {
        // Throws InvalidCastException if the project's file option is not an
        // ILineShapeKwOptionViewModel.
        FileOptionViewModel = (ILineShapeKwOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

        RibbonViewModel = new RibbonKwLineShapeViewModel(this, ShapeCollectionViewModel);
    }

    // P R O P E R T I E S   /////////////////////////////////////////////////

    public new RibbonKwLineShapeViewModel RibbonViewModel { get => (RibbonKwLineShapeViewModel)base.RibbonViewModel; internal set => base.RibbonViewModel = value; }
    public new ILineShapeKwOptionViewModel FileOptionViewModel { get => (ILineShapeKwOptionViewModel)base.FileOptionViewModel; internal set => base.FileOptionViewModel = value; }
}
