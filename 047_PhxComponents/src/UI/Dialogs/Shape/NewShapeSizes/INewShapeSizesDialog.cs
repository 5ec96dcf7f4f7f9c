/*
 * Dialog contract for adding several shape sizes, initialised with the shape collection view model
 * only.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSizes;

[Guid("1EF5C886-5D7B-43EF-82B2-5DA8E8628A45")]
public interface INewShapeSizesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IShapeCollectionViewModel shapeCollectionViewModel);
}
