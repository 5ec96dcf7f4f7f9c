using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System.Xml.Linq;
using System;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingNdAreaDeleteRowsViewModel, as its callers use it.
/// </summary>
public interface IDrawingNdAreaDeleteRowsViewModel : IDrawingNdAreaBaseViewModel<IDrawing2DeleteRows>
{
}
