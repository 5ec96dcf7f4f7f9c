/*
 * Defines three name modes, valued 0 to 2 in declaration order.
 */
using System.Windows;

namespace Phx.Components.UI.Dialogs.Common.Options.Pages
{
    public enum SintralNameMode { Project, Pattern, ProjectAndPattern }
}
