/*
 * Pairs a gore knitting options view model with the XAML view bound to it, so callers can build,
 * show, update and tear down the editor through one object. Init must run first, because View,
 * UpdateFromTemplate and Cleanup all work on the fields it sets.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Shape.GoreTemplatesSelection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System.Windows;

namespace Phx.Components.UI.VmControls.Shape.GoreKnittingOptions
{
    public class GoreKnittingOptionsControl
    {
        private GoreKnittingOptionsControlView view;
        /// <summary>
        /// Stays null until Init runs, so UpdateFromTemplate or Cleanup called earlier throws a
        /// NullReferenceException.
        /// </summary>
        private GoreKnittingOptionsControlViewModel viewModel = null!;

        public FrameworkElement View
        {
            // Returns null before Init; each Init call replaces it with a new view.
            get { return view; }
        }

        public void UpdateFromTemplate(GoreTemplateItem item)
        {
            viewModel.UpdateFromTemplate(item);
        }

        public void Init(bool isGks, ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeLineViewModel tableItemShapeLineViewModel, bool isTemplate = false)
        {
            viewModel = new GoreKnittingOptionsControlViewModel(isGks, singleShapeDataViewModel, tableItemShapeLineViewModel, isTemplate);
            view = new GoreKnittingOptionsControlView() { DataContext = viewModel };
            view.DataContext = viewModel;
        }

        public void Cleanup()
        {
            // Only the view model is cleaned up; the view is left as it is.
            viewModel.Cleanup();
        }
    }

    /// <summary>
    /// Interaction logic for GoreKnittingOptionsControlView.xaml
    /// </summary>
    public partial class GoreKnittingOptionsControlView : UserControlBase
    {
        public GoreKnittingOptionsControlView()
        {
            InitializeComponent();
        }
    }
}
