/*
 * Keeps a docking flag for each tool window type as attributes of one XML element taken from
 * InterProcessData. The constructor loads it once and, if nothing is stored, builds an element
 * with every ToolWindowType set to true. GetCanDock reads the in-memory element; SetCanDock
 * updates it and writes the whole element back.
 */
using Phx.Components.DataProvider.Settings;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Xml.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel;

public class ToolWindowSettingsManager : BindingBase
{
    private XElement canDockElement;
    private const bool defaultCanDock = true;

    public ToolWindowSettingsManager()
    {
        LoadSettings();
    }

    public void SetCanDock(ToolWindowType toolWindowType, bool value)
    {
        canDockElement.SetAttributeValue(toolWindowType.ToString(), value);
        InterProcessData.SetCanDockToolWindowSettings(canDockElement);
    }

    public bool GetCanDock(ToolWindowType toolWindowType)
    {
        var attribute = canDockElement.Attribute(toolWindowType.ToString());
        if (attribute == null)
        {
            return defaultCanDock;
        }

        // Text that bool.TryParse rejects falls back to true, as a missing attribute does.
        return bool.TryParse(attribute.Value, out var result) ? result : defaultCanDock;
    }

    private void LoadSettings()
    {
        canDockElement = InterProcessData.GetCanDockToolWindowSettings();
        if (canDockElement != null)
        {
            return;
        }

        canDockElement = new("CanDockToolWindowSettings");
        foreach (ToolWindowType value in Enum.GetValues(typeof(ToolWindowType)))
        {
            canDockElement.SetAttributeValue(value.ToString(), true);
        }
    }
}
