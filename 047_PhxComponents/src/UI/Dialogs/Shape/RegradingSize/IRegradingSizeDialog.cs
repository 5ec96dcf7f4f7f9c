/*
 * Regrading dialog contract for one shape size, given the shape collection view model and the size
 * view model to work on.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.Dialogs.Shape.RegradingSize;

[Guid("F86D0661-9B8E-4D9D-B507-9F93B1AA4BA8")]
public interface IRegradingSizeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IShapeCollectionViewModel shapeCollectionViewModel, IShapeSizeDataViewModel item);
}
