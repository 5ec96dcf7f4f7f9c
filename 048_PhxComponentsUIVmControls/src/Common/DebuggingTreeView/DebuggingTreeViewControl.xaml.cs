using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Common.DebuggingTreeView;

/// <summary>
/// Interaction logic for .xaml.
/// </summary>
public partial class DebuggingTreeViewControl : UserControlBase
{
    #region Constructors and Destructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="DebuggingTreeViewControl" /> class.
    /// </summary>
    public DebuggingTreeViewControl()
    {
        this.InitializeComponent();
    }

    #endregion

    #region Methods

    /// <summary>
    ///     Mouse button up event.
    /// </summary>
    /// <param name="e">
    ///     Event parameter.
    /// </param>
    protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
    {
        base.OnMouseRightButtonUp(e);

        // The hard cast throws if DataContext holds another non-null type; the null check covers
        // only a missing DataContext.
        DebuggingTreeViewControlViewModel viewModel = (DebuggingTreeViewControlViewModel)DataContext;
        viewModel?.Update();

        // Force the header and selected header templates to be reevaluated:
        foreach (TreeViewItem treeViewItem in VisualHelperClass.FindChildren<TreeViewItem>(this))
        {
            // UpdateSource pushes values back through the converters, whose ConvertBack returns
            // null.
            treeViewItem.GetBindingExpression(HeaderedItemsControl.HeaderProperty)?.UpdateSource();

            treeViewItem.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateSource();
        }

        // Force the TextBlocks' bindings to be updated:
        foreach (TextBlock textBlock in VisualHelperClass.FindChildren<TextBlock>(this))
        {
            // Each right-click re-reads every visible property value through reflection.
            textBlock.GetBindingExpression(TextBlock.TextProperty)?.UpdateSource();
        }
    }
        #endregion
}
