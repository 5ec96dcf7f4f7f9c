using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingNdAreaInsertModuleInMaViewModel, as its callers use it.
/// </summary>
public interface IDrawingNdAreaInsertModuleInMaViewModel : IDrawingNdAreaBaseViewModel<IDrawing2InsertModuleInMa>
{
}
