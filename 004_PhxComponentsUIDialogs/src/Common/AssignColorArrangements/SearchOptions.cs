/*
 * Defines five search scopes, numbered 0 to 4 in declaration order.
 */
using System.Windows;
using System.Windows.Threading;
using Phx.Components.UI.Dialogs.Shape.SingleSintral;

namespace Phx.Components.UI.Dialogs.Common.AssignColorArrangements
{
    public enum SearchOptions { Selection, Pattern, Group, Order, Project }

}
