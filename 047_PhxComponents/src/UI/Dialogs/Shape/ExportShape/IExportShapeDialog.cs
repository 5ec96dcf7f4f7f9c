/*
 * Shape export dialog contract that receives the whole shape collection view model through Init.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.ExportShape;

[Guid("0FBBE42D-AD4F-4B95-AAC8-579214FCA0FA")]
public interface IExportShapeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// It takes the whole collection, not a single shape.
  /// </summary>
  void Init(IShapeCollectionViewModel shapeCollectionViewModel);
}
