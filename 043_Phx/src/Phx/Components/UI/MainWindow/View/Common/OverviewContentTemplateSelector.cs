/*
 * Chooses between RasterViewDataTemplate and YcViewDataTemplate by the view model type of the
 * overview content; any other item, null included, gets the base DataTemplateSelector result,
 * which is null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.YcView.ViewModels;

namespace Phx.Components.UI.MainWindow.View.Common;

public class OverviewContentTemplateSelector : DataTemplateSelector
{
    public DataTemplate RasterViewDataTemplate { get; set; }
    public DataTemplate YcViewDataTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        return item switch
        {
            RasterViewViewModel => RasterViewDataTemplate,
            YcViewViewModel => YcViewDataTemplate,
            _ => base.SelectTemplate(item, container),
        };
    }
}
