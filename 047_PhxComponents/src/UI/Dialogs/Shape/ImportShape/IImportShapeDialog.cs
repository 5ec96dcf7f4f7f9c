using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.ImportShape;

/// <summary> Dialog for importing a shape from one project to another </summary>
[Guid("5F800C26-0208-4CFB-93C5-CBE57268845E")]
public interface IImportShapeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>Initializes the dialog</summary>
  /// <param name="targetShapeCollection">Target shape collection</param>
  /// <param name="sourceShapeCollection">Source shape collection</param>
  /// <param name="importToLineShape">False import to a shape structure. True import to a line shape.</param>
  void Init(IShapeCollection targetShapeCollection, IShapeCollection sourceShapeCollection, bool importToLineShape);
}
