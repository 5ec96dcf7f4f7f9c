using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that sends a request for a feature.
/// </summary>
public interface IRequestFeatureDialog : IDialogBase
{
}
