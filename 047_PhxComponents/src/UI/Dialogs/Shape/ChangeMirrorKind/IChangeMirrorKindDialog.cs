using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.ChangeMirrorKind;

/// <summary>
/// Dialog asking in which direction a shape is mirrored.
/// </summary>
[Guid("829CCBBE-D2EF-4CA9-8F4A-3DE96C8AE976")]
public interface IChangeMirrorKindDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary> Gets a value indicating whether the user wants mirroring from left (master piece) to right, otherwise from right to left. </summary>
  bool IsMirroredLeftToRight { get; }
}
