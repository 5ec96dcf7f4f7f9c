namespace Phx.Components.UI.VmControls.Shape.Interfaces;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;

/// <summary>
/// Represents the state of <see cref="CustomerFieldsViewModel"/>.
/// </summary>
public interface ICustomerFields
{
    /// <summary> Die Customerfelder </summary>
    ObservableCollection<CustomerFieldViewModel> CustomerFields { get; set; }

    /// <summary> Der Validator. </summary>
    Validator NameValidation { get; }

    /// <summary>
    /// No rule is shown that keeps this list in step with CustomerFields; callers that rename or
    /// delete fields must update both.
    /// </summary>
    List<string> AlreadyUsedNames { get; set; }

    /// <summary>
    /// Der Befehl, um das Element umzubenennen.
    /// </summary>
    ActionRibbonCommand<CustomerFieldViewModel> RenameCommand { get; }

    /// <summary>
    /// Der Befehl, um das Element löschen.
    /// </summary>
    ActionRibbonCommand<CustomerFieldViewModel> DeleteItemCommand { get; }
}
