using Phx.Components.Data.PatternData;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingNdAreaMoveShapeViewModel, as its callers use it.
/// </summary>
public interface IDrawingNdAreaMoveShapeViewModel : IDrawingNdAreaBaseViewModel<IDrawing2MoveShape>
{
}
