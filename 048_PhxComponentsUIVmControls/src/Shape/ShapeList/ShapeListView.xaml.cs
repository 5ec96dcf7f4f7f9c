/*
 * Opens a shape on double-click: a left press on an element bound to a SingleShapeWrapperViewModel
 * that has shape data asks the application service's view manager to open a line shape view for
 * that shape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.ShapeElement;
using Phx.Components.UI.ApplicationService;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService.ClipboardAdaption;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.CommandLibrary.Commands.Shape;
using Dalranix.Cps.Vision.Models.CodingModel;

namespace Phx.Components.UI.VmControls.Shape.ShapeList
{
    public partial class ShapeListView : Phx.Components.UI.BasicControls.BaseClasses.UserControlBase
    {
        public ShapeListView()
        {
            InitializeComponent();
        }

        void ElementPanelPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var singleData = (e.OriginalSource as FrameworkElement)?.DataContext as SingleShapeWrapperViewModel;
            // ClickCount 2 marks the second press of a double-click; single presses and elements
            // bound to other data do nothing.
            if (singleData?.SingleShapeDataViewModel != null && e.ClickCount == 2)
            {
                var shapeApplicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                // The wait cursor covers the OpenView call and is set back to Arrow once it
                // returns.
                Cursor = Cursors.Wait;

                shapeApplicationService.ViewManagerService.OpenView(new OpenLineShapeViewParameter { SingleShapeData = singleData.SingleShapeDataViewModel.SingleShape });
                Cursor = Cursors.Arrow;
            }
        }
    }
}
