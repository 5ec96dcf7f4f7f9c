using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Dialogs.Shape.GoreKnittingOptions;

/// <summary> An interface for the GKS options dialog </summary>
[Guid("A58AD05B-3FA6-4E06-B205-48012A53DA19")]
public interface IGoreKnittingOptionsDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary> Initializes the specified shape line item </summary>
  /// <param name="isGks"> if set to <see langword="true" />, if it is a GKS shape </param>
  /// <param name="singleShapeDataViewModel"> The single shape data view model </param>
  /// <param name="shapeLine"> The shape line view model </param>
  void Init(bool isGks, ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeLineViewModel shapeLine);
}
