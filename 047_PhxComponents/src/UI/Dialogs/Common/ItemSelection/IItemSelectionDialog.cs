/*
 * Declares an item selection contract fed an untyped IDictionary of items, key bounds and a
 * description; results come back as SelectedItem, as the SelectedItems list under a WPF
 * SelectionMode, or typed through GetSelectedItem.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Controls;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.ItemSelection;

[Guid("B3865FF6-32A4-4C98-8EA6-C3FE5365ACE5")]
public interface IItemSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
{
    int MinimumKey { get; set; }

    int MaximumKey { get; set; }

    string Description { get; set; }

    IDictionary SelectableItems { get; set; }

    /// <summary>
    /// With an unconstrained T, the ? adds nullability only for reference types; a value type T
    /// comes back as plain T.
    /// </summary>
    T? GetSelectedItem<T>();

    object? SelectedItem { get; }

    SelectionMode SelectionMode { get; set; }

    IList? SelectedItems { get; }
}
