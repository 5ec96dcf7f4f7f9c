/*
 * Code-behind for the color arrangement list. It creates a drag-and-drop helper for the control
 * and resolves the list view model from either kind of DataContext.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;
using System.Windows;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ColorArrangementList
{
  public partial class ColorArrangementsListView : UserControlBase
  {
    /// <summary>
    /// Created before InitializeComponent and set to null in Cleanup.
    /// </summary>
    internal DragAndDrop DragAndDrop { get; private set; }

    public ColorArrangementsListView()
    {
      this.DragAndDrop = new DragAndDrop(this);
      this.InitializeComponent();
    }

    #region Properties

    public ColorArrangementListViewModel ViewModel
    {
      // A ToolWindowCaViewModel yields its ContentViewModel. A null DataContext falls through to
      // the cast and gives null, and any other type makes the cast throw InvalidCastException.
      get => this.DataContext switch
      {
        Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowCaViewModel toolWindowViewModel when toolWindowViewModel.ContentViewModel is ColorArrangementListViewModel colorArrangementListViewModel => colorArrangementListViewModel,
        _ => (ColorArrangementListViewModel)this.DataContext,
      };
    }
    #endregion

    public override void Cleanup()
    {
      this.DragAndDrop = null;
      base.Cleanup();
    }
  }
}
