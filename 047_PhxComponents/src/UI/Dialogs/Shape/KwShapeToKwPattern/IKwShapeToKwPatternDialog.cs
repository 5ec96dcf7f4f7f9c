/*
 * Dialog contract that takes a shape collection in Init and then exposes the chosen settings as
 * read-only members: comb and clamp data, machine data, selected sizes and single shapes, comb
 * usage, a size ordering flag, the project name, and the pattern width and height.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.KwShapeToKwPattern;

/// <summary> Interface for dialog with configuration options for knock up patterns </summary>
[Guid("628FD34B-A483-4BCC-AAFD-8324EACE73EC")]
public interface IKwShapeToKwPatternDialog : IDialogBase, ICleanup, IHotKeyClient
{
  ICombAndClampData CombAndClampData { get; }

  IMachineData MachineData { get; }

  IEnumerable<IShapeSizeData> SelectedShapeSizes { get; }

  IEnumerable<ITableItemRefFabricPiece> SelectedSingleShapes { get; }

  IShapeCollection ShapeData { get; }

  CombUsage CombUsage { get; }

  bool UseOrdersForSizes { get; }

  string ProjectName { get; }

  /// <summary>
  /// PatternWidth and PatternHeight set this contract apart from the shape-to-pattern contracts,
  /// which have UseGroupsForShapeKinds instead.
  /// </summary>
  int PatternWidth { get; }

  int PatternHeight { get; }

  /// <summary>
  /// The shape collection is the only input; every other member this interface declares is
  /// get-only.
  /// </summary>
  void Init(IShapeCollection shapeCollection);
}
