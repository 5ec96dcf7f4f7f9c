/*
 * Runs the stitch-density step of a shape import as a dialog window. Init loads the XAML, binds a
 * new ImportSHPShapeDialogViewModel as DataContext and restores the stored window geometry.
 * OnClosed copies the view model's StitchDensityKey into SelectedStitchDensityKey and stores the
 * geometry again. Callers must call Init before showing the window, because the constructor does
 * not load the XAML. Callers can read SelectedStitchDensityKey once the window has closed.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Windows;
using solution = Phx;

namespace Phx.Components.UI.Dialogs.Shape.ImportSHPShape
{
    /// <summary>
    /// Interaction logic for ImportSHPShapeDialog.xaml
    /// </summary>
    public partial class ImportSHPShapeDialog : DialogBase, IImportSHPShapeDialog
    {
        public ImportSHPShapeDialog()
        {
        }

        /// <summary>
        /// Init resets this to Key16.Empty, and OnClosed overwrites it on every close, whichever
        /// way the window was closed.
        /// </summary>
        public Key16 SelectedStitchDensityKey { get; set; }

        public void Init(
            IPatternProjectDataViewModel patternProjectDataViewModel,
            double defaultStitchDensityNeedles,
            double defaultStitchDensityRows)
        {
            InitializeComponent();

            SelectedStitchDensityKey = Key16.Empty;
            ImportSHPShapeDialogViewModel dialogViewModel = new(patternProjectDataViewModel, defaultStitchDensityNeedles, defaultStitchDensityRows);
            DataContext = dialogViewModel;

            InitViewModel();
            LoadDialogSize();
            // These run after the stored geometry is applied, so they fit the restored size and
            // position to the screen and move them into view.
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            // This is read before base.OnClosed. The null-forgiving cast assumes DataContext is
            // still the view model Init set, so any other DataContext makes this line throw.
            SelectedStitchDensityKey = (DataContext as ImportSHPShapeDialogViewModel)!.StitchDensityKey;
            SaveDialogSize();

            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = solution.DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetImportSHPShapeDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = solution.DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetImportSHPShapeDialogPosition(this.GetPositionSizeAndWindowsState());
        }
    }
}
