/*
 * Dialog contract for adding one shape size, given the shape collection, a reference size and an
 * isInsertBefore flag.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSize;

[Guid("2F702B9D-1910-459C-B484-30875B7D8DF5")]
public interface INewShapeSizeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// The reference is a single size view model; the plural sizes dialog takes only the collection.
  /// </summary>
  void Init(IShapeCollectionViewModel shapeCollectionViewModel, IShapeSizeDataViewModel referenceShapeSize, bool isInsertBefore);
}
