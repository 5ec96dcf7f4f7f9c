/*
 * Print preview dialog contract for shapes, initialised with the shape collection view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.Print.Preview;

[Guid("DBDAC6EE-D803-4DB1-A739-C47D5AE8D758")]
public interface IPrintPreviewDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IShapeCollectionViewModel shapeCollectionViewModel);
}
