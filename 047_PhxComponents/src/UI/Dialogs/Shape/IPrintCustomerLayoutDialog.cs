using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape;

/// <summary>
/// Dialog that prints the customer layout of the shapes.
/// </summary>
public interface IPrintCustomerLayoutDialog : IDialogBase
{
}
