/*
 * Dialog contract that is initialised with a shape collection and then exposes the chosen creation
 * settings: comb and clamp data, machine data, selected sizes and single shapes, comb usage, two
 * grouping flags and the project name.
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

namespace Phx.Components.UI.Dialogs.Shape.ShapeToDesignPattern;

/// <summary> Dialog for creating a pattern from a shape </summary>
[Guid("6AE3D8AF-E586-4F2D-9F56-2CFD7851F746")]
public interface IShapeToDesignPatternDialog : IDialogBase, ICleanup, IHotKeyClient
{
  ICombAndClampData CombAndClampData { get; }

  IMachineData MachineData { get; }

  IEnumerable<IShapeSizeData> SelectedShapeSizes { get; }

  IEnumerable<ITableItemRefFabricPiece> SelectedSingleShapes { get; }

  IShapeCollection ShapeData { get; }

  CombUsage CombUsage { get; }

  bool UseOrdersForSizes { get; }

  /// <summary>
  /// This flag appears here and in the shape-to-pattern contract, but not in the Kw variant.
  /// </summary>
  bool UseGroupsForShapeKinds { get; }

  string ProjectName { get; }

  void Init(IShapeCollection shapeCollection);
}
