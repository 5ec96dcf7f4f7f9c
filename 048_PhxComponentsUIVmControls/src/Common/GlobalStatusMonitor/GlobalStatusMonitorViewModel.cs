/*
 * Shows the global status object as a tree of items, built by reflection from its public
 * properties. The constructor builds the tree and subscribes to the status's property change and
 * drawing-attribute change events; each handler updates the matching child's value in place.
 * Refresh queues a full rebuild on JobEngine, which replaces the root and re-announces Items. The
 * handlers and the rebuild lock on the instance, so an update never runs against a root while it
 * is being replaced. Cleanup removes both subscriptions.
 */
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusMonitor;

/// <summary>
///     Contains methods and properties for provide data to view.
/// </summary>
[HelpTopic(HelpTopicId.GlobalStatusMonitor)]
public class GlobalStatusMonitorViewModel : ToolWindowContentViewModelBase
{
    #region Fields

    private readonly IGlobalStatus globalStatus;
    /// <summary>
    /// Not readonly, because UpdateGlobalStatus swaps in a new root.
    /// </summary>
    private GlobalStatusItem root = new("GlobalStatus");

    #endregion Fields


    public GlobalStatusMonitorViewModel()
    {
        globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        globalStatus.Changed += GlobalStatus_Changed;
        globalStatus.DrawingAttributes.Changed += GlobalStatus_DrawingAttributesChanged;
        foreach (var property in globalStatus.GetType().GetProperties())
        {
            root.AddProperty(property, globalStatus);
        }

        OnPropertyChanged(() => Items);
    }

    public override void Cleanup()
    {
        globalStatus.Changed -= GlobalStatus_Changed;
        globalStatus.DrawingAttributes.Changed -= GlobalStatus_DrawingAttributesChanged;
        base.Cleanup();
    }

    public IEnumerable<GlobalStatusItem> Items => root.Items;

    public void Refresh()
    {
        // The rebuild runs through JobEngine rather than inside the click handler.
        JobEngine.Add(new Action(UpdateGlobalStatus));
    }

    private void GlobalStatus_Changed(object sender, EventArgs<string> e)
    {
        lock (this)
        {
            // Changes to a property with no matching child are ignored.
            var globalStatusItem = root.GetChild(e.Argument);
            if (globalStatusItem != null)
            {
                globalStatusItem.DataValue = globalStatus.GetPropertyValue(e.Argument);
            }
        }
    }

    private void GlobalStatus_DrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        lock (this)
        {
            var globalStatusItem = root.GetChild("DrawingAttributes");
            if (globalStatusItem != null)
            {
                globalStatusItem.DataValue = globalStatus.GetPropertyValue("DrawingAttributes");
            }
        }
    }

    private void UpdateGlobalStatus()
    {
        lock (this)
        {
            // A new root replaces the old one rather than being cleared, so bindings receive a new
            // Items sequence through the notification below.
            root = new GlobalStatusItem("GlobalStatus");
            foreach (var property in globalStatus.GetType().GetProperties())
            {
                root.AddProperty(property, globalStatus);
            }

            OnPropertyChanged(() => Items);
        }
    }
}
