/*
 * Code-behind for the Yd detail view. It exposes a Rails dependency property for a sequence of
 * YdRailViewModel, registered without metadata, so its default value is null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.Ydi.DetailView;

public partial class YdDetailView
{
    public static readonly DependencyProperty RailsProperty = DependencyProperty.Register("Rails", typeof(IEnumerable<YdRailViewModel>), typeof(YdDetailView));

    public YdDetailView() => InitializeComponent();

    public IEnumerable<YdRailViewModel> Rails
    {
        get => (IEnumerable<YdRailViewModel>)GetValue(RailsProperty);
        set => SetValue(RailsProperty, value);
    }
}
