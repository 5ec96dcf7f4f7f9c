using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Dialogs.Shape.GoreTemplatesSelection;

/// <summary> An interface for the gore template selection dialog </summary>
[Guid("0008EBD4-2976-4CD2-B059-D887AB3F72D7")]
public interface IGoreTemplatesSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// The template chosen by the user; read it after the dialog closes.
  /// </summary>
  GoreTemplateItem SelectedItem { get; }

  /// <summary> Initializes the specified shape line item </summary>
  /// <param name="isGks"> if set to <see langword="true" />, if it is a GKS shape </param>
  /// <param name="singleShapeDataViewModel"> The single shape data view model </param>
  /// <param name="shapeLine"> The shape line view model </param>
  /// <param name="withNeck"> if set to <see langword="true" />, the shape has a neck </param>
  /// <param name="showAllTemplates"> Optional parameter. Show all or only Gks templates </param>
  void Init(bool isGks, ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeLineViewModel shapeLine, bool withNeck, bool showAllTemplates = false);
}
