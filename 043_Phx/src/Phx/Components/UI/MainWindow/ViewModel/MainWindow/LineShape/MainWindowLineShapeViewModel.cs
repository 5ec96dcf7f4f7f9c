/*
 * Sets up the plain LineShape variant of the line-shape main window. The base constructor
 * registers the tool windows first; this constructor then casts the project's file options to the
 * line-shape option type and creates the ribbon for the shape collection.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;

public class MainWindowLineShapeViewModel : MainWindowLineShapeViewModelBase
{
    // C O N S T R U C T O R   ///////////////////////////////////////////////
    public MainWindowLineShapeViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        : base(shapeCollectionViewModel, MainWindowType.LineShape)
    {
        // Throws InvalidCastException if the project's file option is not an
        // ILineShapeOptionViewModel.
        FileOptionViewModel = (ILineShapeOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

        RibbonViewModel = new RibbonLineShapeViewModel(this, ShapeCollectionViewModel);
    }

    // P R O P E R T I E S   /////////////////////////////////////////////////

    public new RibbonLineShapeViewModel RibbonViewModel { get => (RibbonLineShapeViewModel)base.RibbonViewModel; internal set => base.RibbonViewModel = value; }
    public new ILineShapeOptionViewModel FileOptionViewModel { get => (ILineShapeOptionViewModel)base.FileOptionViewModel; internal set => base.FileOptionViewModel = value; }
}
