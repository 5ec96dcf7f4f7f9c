/*
 * Shows a full-size raster preview of a color arrangement in a tooltip. When the tooltip opens
 * over a ColorArrangementItemWrapperViewModel whose parent has ShowPreview set, it first loads any
 * templates the arrangement still needs. It then builds a FullSizeRasterView and its view model
 * from the arrangement's state data and places the view in RasterViewContentPresenter. On close it
 * clears the presenter, cleans up the view model and drops both references, so they exist only
 * while the tooltip is open.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ColorArrangementList
{
  public partial class ColorArrangementToolTip: ToolTip
  {
    /// <summary>
    /// Set in OnOpened only when a preview is built and reset to null in OnClosed, so it is null
    /// whenever the tooltip is closed or no preview was shown.
    /// </summary>
    private FullSizeRasterView fullSizeRasterView;
    private FullSizeRasterViewViewModel fullSizeRasterViewViewModel;

    public ColorArrangementToolTip() 
    {
      InitializeComponent();
    }

    protected override void OnOpened(RoutedEventArgs e)
    {
      if (this.DataContext is ColorArrangementItemWrapperViewModel colorArrangementItemWrapperViewModel)
      {
        if (colorArrangementItemWrapperViewModel.ParentViewModel.ShowPreview && true /* other version: colorArrangementItemWrapperViewModel.ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProject.PatternProjectKind.Composite (no such project kind here) */)
        {
          this.fullSizeRasterView = new FullSizeRasterView();
          // Templates are loaded only when the project reports none are loaded, so later openings
          // skip the load.
          if (!colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.PatternProject.AreTemplatesLoaded)
          {
            DependencyInjectionFactory.GetInstance<Data.ITemplateManager>().LoadTemplates(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData);
          }

          // An empty TableRowRangeMark list gets a specific template loaded into it, and a
          // non-empty one is left as it is, so this load also runs at most until the list is
          // filled.
          if (colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.TableRowRangeMark.Count == 0)
          {
            DependencyInjectionFactory.GetInstance<Data.ITemplateManager>().LoadSpezificTemplate(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.TableRowRangeMark);
          }

          this.fullSizeRasterViewViewModel = new FullSizeRasterViewViewModel(
            colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.StateData,
            9);
          this.fullSizeRasterView.DataContext = this.fullSizeRasterViewViewModel;
          // The view is shown only after its DataContext is set, so it never appears without a
          // view model.
          this.RasterViewContentPresenter.Content = this.fullSizeRasterView;
        }
      }
      base.OnOpened(e);
    }

    protected override void OnClosed(RoutedEventArgs e)
    {
      // The presenter is cleared first so the view leaves the visual tree before its DataContext
      // and view model are torn down.
      this.RasterViewContentPresenter.Content = null;
      if (this.fullSizeRasterView is not null)
      {
        this.fullSizeRasterView.DataContext = null;
        this.fullSizeRasterView = null;
      } 
      // This null check covers a tooltip that closed without a preview being built, such as when
      // ShowPreview was false or the DataContext was another type.
      if(this.fullSizeRasterViewViewModel is not null)
      {
        this.fullSizeRasterViewViewModel.Cleanup();
        this.fullSizeRasterViewViewModel = null;
      }

      base.OnClosed(e);
    }
  }
}
