/*
 * Fills a tooltip with a full-size raster preview of a module arrangement while it is open, and
 * tears the preview down when it closes. OnOpened builds a new view and view model from the item's
 * state data, loading the pattern project's templates first if needed, and places the view in
 * RasterViewContentPresenter. OnClosed clears the presenter and cleans up the view model, so each
 * opening starts from a fresh preview.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ModuleArrangementList
{
    public partial class ModuleArrangementToolTip : ToolTip
    {
        #region Private Members

        /// <summary>
        /// Both fields are null unless a preview is showing, and OnClosed checks each one before
        /// releasing it.
        /// </summary>
        private FullSizeRasterView fullSizeRasterView;
        private FullSizeRasterViewViewModel fullSizeRasterViewViewModel;

        #endregion

        #region Constructor

        public ModuleArrangementToolTip()
        {
            this.InitializeComponent();
        }

        #endregion

        protected override void OnOpened(RoutedEventArgs e)
        {
            // A preview is built only when the tooltip's DataContext is an item wrapper whose
            // parent list has ShowPreview on; otherwise the presenter keeps whatever content it
            // has.
            if (this.DataContext is ModuleArrangementItemWrapperViewModel vm &&
                vm.ParentViewModel.ShowPreview &&
                true /* other version: vm.ParentViewModel.PatternProjectDataViewModel.ProjectKind !=
                Data.PatternData.PatternProject.PatternProjectKind.Stickdatei (no such project kind here) */)
            {
                this.fullSizeRasterView = new FullSizeRasterView();
                
                // Templates are loaded through the injected template manager only when the project
                // reports that they are not loaded yet, and always before the view model is
                // created from the state data.
                if (!vm.ModuleArrangementViewModelBase.ModuleArrangementData.PatternProject.AreTemplatesLoaded)
                {
                    var templateManager = DependencyInjectionFactory.GetInstance<Data.ITemplateManager>();
                    templateManager.LoadTemplates(vm.ModuleArrangementViewModelBase.ModuleArrangementData);
                }
              
                this.fullSizeRasterViewViewModel = new FullSizeRasterViewViewModel(vm.ModuleArrangementViewModelBase.ModuleArrangementData.StateData, 9);
            
                this.fullSizeRasterView.DataContext = this.fullSizeRasterViewViewModel;

                this.RasterViewContentPresenter.Content = this.fullSizeRasterView;
            }

            base.OnOpened(e);
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            // The presenter is cleared first, so it stops showing the view before the view's
            // DataContext and the view model are released.
            this.RasterViewContentPresenter.Content = null;

            if (this.fullSizeRasterView != null)
            {
                this.fullSizeRasterView.DataContext = null;
                this.fullSizeRasterView = null;
            }

            if (this.fullSizeRasterViewViewModel != null)
            {
                this.fullSizeRasterViewViewModel.Cleanup();
                this.fullSizeRasterViewViewModel = null;
            }

            base.OnClosed(e);
        }
    }
}
