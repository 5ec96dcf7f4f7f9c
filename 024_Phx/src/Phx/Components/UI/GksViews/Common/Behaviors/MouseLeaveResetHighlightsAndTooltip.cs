/*
 * While the pointer is over the ScrollViewer, its GksViewViewModelBase data context is registered
 * as the application service's hot-key mouse-over client. When the pointer leaves, the client is
 * reset, and every SingleShapeVisualHostBase below the viewer has its highlighting and tooltip
 * reset. Both handlers do nothing when the data context is of another type. Both also skip the
 * service call when HotKeyMouseOverService is null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

public class MouseLeaveResetHighlightsAndTooltip : BehaviorBase<ScrollViewer>
{
    public override void AttachEvents()
    {
        base.AttachEvents();
        AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
        AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
    }


    public override void DetachEvents()
    {
        base.DetachEvents();
        AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
        AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
    }

    private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
    {
        if (AssociatedObject.DataContext is GksViewViewModelBase gksViewViewModelBase)
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService?.SetHotKeyMouseOverClient(gksViewViewModelBase);
        }
    }

    private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
    {
        if (AssociatedObject.DataContext is not GksViewViewModelBase gksViewViewModelBase)
        {
            return;
        }

        DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService?.ResetHotKeyMouseOverClient(gksViewViewModelBase);

        // OriginalSource is the innermost element the leave came from, which is used only to tell
        // whether a scrollbar was involved.
        GetAllInterestedSingleShapePanels(e.OriginalSource as FrameworkElement).ForEach(d => d.ResetHighLightingAndTooltip());
    }

    private IEnumerable<SingleShapeVisualHostBase>? GetAllInterestedSingleShapePanels(FrameworkElement? originalSource)
    {
        // A leave that originates inside a ScrollBar yields null instead of the panel list.
        if (originalSource.FindAncestor<ScrollBar>() != null)
        {
            return null;
        }

        // This searches the whole visual subtree of the ScrollViewer, not just the part under the
        // original source.
        return VisualHelperClass.FindInVisualTreeDown<SingleShapeVisualHostBase>(AssociatedObject);
    }
}
