/*
 * Fabric piece properties dialog contract, initialised with one fabric piece table item view
 * model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI.Dialogs.Shape.FabricPieceProperties;

[Guid("AC62898A-6C89-483D-9228-031FD058B04E")]
public interface IFabricPiecePropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// This is the same view model type the compound dialog returns for its two pieces.
  /// </summary>
  void Init(ITableItemFabricPieceViewModel fabricPieceViewModel);
}
