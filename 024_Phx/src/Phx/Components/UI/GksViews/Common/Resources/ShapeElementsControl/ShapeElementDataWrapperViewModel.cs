using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.UI.GksViews.Common.Resources.ShapeElementsControl
{
    /// <summary>
    /// One row of the shape element list of a GKS view: a shape element of the shown fabric piece
    /// together with the view that lists it. The view sorts the rows by the element's ZIndex and
    /// selects the element of the row through the selection service.
    /// </summary>
    public class ShapeElementDataWrapperViewModel : BindingBase
    {
        public ShapeElementDataWrapperViewModel(GksViewViewModelBase gksViewViewModelBase,
                                                IShapeElementDataViewModel shapeElementDataViewModel)
        {
            GksViewViewModelBase = gksViewViewModelBase;
            ShapeElementDataViewModel = shapeElementDataViewModel;
        }

        public GksViewViewModelBase GksViewViewModelBase { get; }

        public IShapeElementDataViewModel ShapeElementDataViewModel { get; }

        /// <summary>
        /// A hot key pressed while this row's element is selected (the line shape view asks it
        /// before it hands the key to the base view). No hot key action belongs to a shape element
        /// row (HotkeyActions names none), so no key is handled here.
        /// </summary>
        public bool HandleHotKey(KeyEventArgs e) => false;
    }
}
