/*
 * Grading shape creation dialog contract: Init takes the shape data and a flag, and the dialog
 * exposes ShapeData and ProjectName.
 */
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.NewGradingShape;

[Guid("1210fd43-fb53-4ddb-bad7-1c9af27b2330")]
public interface INewGradingShapeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  IShapeCollection ShapeData { get; }

  string ProjectName { get; }

  void Init(IShapeCollection shapeData, bool useAsAdjustShapeType);
}
