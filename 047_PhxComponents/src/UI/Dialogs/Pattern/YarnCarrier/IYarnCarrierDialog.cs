/*
 * Yarn carrier dialog contract that is initialised with recolor state and an update service, and
 * that can report and restore its on-screen position as a string.
 */
using System.Runtime.InteropServices;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.UI.Dialogs.Pattern.YarnCarrier;

/// <summary> An interface for the yarn carrier dialog </summary>
[Guid("D7F3EAFB-048C-41D5-B75A-056689CFDE2A")]
public interface IYarnCarrierDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IRecolorSlimStateViewModel recolorSlimStateViewModel, IUpdateRecolorSlimStateService updateRecolorSlimStateService);

  string GetDialogPosition();

  /// <summary>
  /// This is the counterpart of GetDialogPosition; both methods carry the position as a string.
  /// </summary>
  void MoveDialogToPosition(string position);
}
