using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.YarnCarrier;

/// <summary> An enum for yarn carrier dialog mode </summary>
public enum YarnCarrierDialogMode : byte
{
  /// <summary>
  /// Byte-backed values; keep them fixed if they are stored or compared as numbers.
  /// </summary>
  Pattern = 0,
  Recolor = 1,
}
