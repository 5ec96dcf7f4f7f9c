/*
 * Keeps a docking flag for each document window type as attributes of one XML element taken from
 * InterProcessData. The constructor loads that element once. If nothing is stored, it builds a new
 * element with every DocumentWindowType set to true. GetCanDock reads only from this in-memory
 * element, while SetCanDock updates it and writes the whole element back.
 */
using Phx.Components.DataProvider.Settings;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Xml.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel;

public class DocumentWindowSettingsManager : BindingBase
{
    private XElement canDockElement;
    private const bool defaultCanDock = true;

    public DocumentWindowSettingsManager()
    {
        LoadSettings();
    }

    public void SetCanDock(DocumentWindowType documentWindowType, bool value)
    {
        canDockElement.SetAttributeValue(documentWindowType.ToString(), value);
        InterProcessData.SetCanDockToolWindowSettings(canDockElement);
    }

    public bool GetCanDock(DocumentWindowType documentWindowType)
    {
        var attribute = canDockElement.Attribute(documentWindowType.ToString());
        if (attribute == null)
        {
            return defaultCanDock;
        }

        // An attribute whose text bool.TryParse rejects falls back to true, the same as a missing
        // attribute.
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
        foreach (DocumentWindowType value in Enum.GetValues(typeof(DocumentWindowType)))
        {
            canDockElement.SetAttributeValue(value.ToString(), true);
        }
    }
}
