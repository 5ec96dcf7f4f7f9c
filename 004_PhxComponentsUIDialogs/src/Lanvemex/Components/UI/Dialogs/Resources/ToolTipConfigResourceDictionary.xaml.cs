/*
 * Code-behind for a resource dictionary; its constructor has an empty body.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.Resources
{
    public partial class ToolTipConfigResourceDictionary : ResourceDictionary
    {
        public ToolTipConfigResourceDictionary()
        {
        }
    }
}
