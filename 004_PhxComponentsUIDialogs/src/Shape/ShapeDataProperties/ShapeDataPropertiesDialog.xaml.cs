using System;
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.ShapeGradingDescription;
using Phx.Components.UI.VmControls.Shape.ShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.ShapeDataProperties
{
    /// <summary>
    /// The shape data properties window (declared nowhere; the main window's shape data properties
    /// service opens it modeless through <see cref="IShapeDataPropertiesDialog"/>): it shows 048's
    /// shape properties view over the shape collection and its grading description, as the
    /// grading description dialog builds that description, and cleans up when it closes, as no
    /// caller does for a modeless window.
    /// </summary>
    public partial class ShapeDataPropertiesDialog : DialogBase, IShapeDataPropertiesDialog
    {
        private ShapePropertiesViewModel viewModel;

        public ShapeDataPropertiesDialog()
        {
            InitializeComponent();
        }

        public void Init(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            viewModel = new ShapePropertiesViewModel(shapeCollectionViewModel, new ShapeGradingDescriptionViewModel(shapeCollectionViewModel));
            DataContext = viewModel;
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            return viewModel != null && viewModel.HandleHotKey(e);
        }

        public override void Cleanup()
        {
            viewModel?.ShapeGradingDescriptionViewModel.Cleanup();
            viewModel?.Cleanup();
            viewModel = null;
            base.Cleanup();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Cleanup();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
