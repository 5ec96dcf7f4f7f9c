/*
 * Marks the knitting element list as a drop target, and only for accepted data. On each drag enter
 * and drag over it sets Copy for files the knitting element service can handle, or for non-empty
 * pattern project groups that come from another instance or from the server. All other data gets
 * None.
 */
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.KnittingElementList.Behaviors;

internal class DropKnittingElementBehavior : Behavior<Grid>
{
  protected override void OnAttached()
  {
    base.OnAttached();
    this.AssociatedObject.PreviewDragEnter += this.DragOver;
    this.AssociatedObject.PreviewDragOver += this.DragOver;
  }

  void DragOver(object sender, DragEventArgs dragEventArgs)
  {
    // The effect starts at None, so an early return or an unmatched format refuses the drop.
    dragEventArgs.Effects = DragDropEffects.None;
    var formats = dragEventArgs.Data.GetFormats();

    if (this.AssociatedObject.DataContext is not KnittingElementListViewModel viewModel)
    {
      // This returns before Handled is set, so the event keeps routing when the DataContext is not
      // the list view model.
      return;
    }

    if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
    {
      var files = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop);

      // One handled file is enough for Copy, even if the other dropped files are not handled.
      if (files != null && files.Any(@file => viewModel.ApplicationService.KnittingElementService.CanHandleFileDrop(@file)))
      {
        dragEventArgs.Effects = DragDropEffects.Copy;
      }
    }
    else if (formats.Any(d => d == "PatternProjectGroupDescriptor"))
    {
      var patternProjectDescriptorGroup = dragEventArgs.Data.GetPatterProjectGroupData(false);

      // A group from this instance is accepted only when its source is Server.
      if (patternProjectDescriptorGroup.InstanceId != Business.StaticIdentifier.Id || patternProjectDescriptorGroup.Source == Business.ProjectSource.Server)
      {
        if (patternProjectDescriptorGroup.Descriptors.Any())
        {
          dragEventArgs.Effects = DragDropEffects.Copy;
        }
      }
    }


    // The event is marked handled so later handlers do not change the chosen effect.
    dragEventArgs.Handled = true;
  }

  protected override void OnDetaching()
  {
    this.AssociatedObject.PreviewDragEnter -= this.DragOver;
    this.AssociatedObject.PreviewDragOver -= this.DragOver;
    base.OnDetaching();
  }
}
