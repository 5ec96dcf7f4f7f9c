using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI.Dialogs.Shape.CompoundFabricPieces;

/// <summary> An interface for the dialog to compound two fabric pieces </summary>
[Guid("C23A505E-EAB7-475A-86AA-6D8E8C77A4B5")]
public interface ICompoundFabricPiecesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary> Gets the left fabric piece. </summary>
  ITableItemFabricPieceViewModel LeftFabricPiece { get; }

  /// <summary> Gets the right fabric pices </summary>
  ITableItemFabricPieceViewModel RightFabricPiece { get; }

  /// <summary>
  /// Only the left piece is given up front; the right piece is chosen in the dialog and read back
  /// from RightFabricPiece.
  /// </summary>
  void Init(ITableItemFabricPieceViewModel leftInitialFabricPiece);
}
