/*
 * Dialog contract for removing shape sizes, initialised with a read-only observable collection of
 * shape size view models.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.Dialogs.Shape.ShapeSizesRemove;

[Guid("9F76C723-75C4-4F1E-A501-77E918231D01")]
public interface IShapeSizesRemoveDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// Because the collection is read-only, the dialog cannot add or remove items through this
  /// reference.
  /// </summary>
  void Init(ReadOnlyObservableCollection<IShapeSizeDataViewModel> shapeSizeDataViewModels);
}
