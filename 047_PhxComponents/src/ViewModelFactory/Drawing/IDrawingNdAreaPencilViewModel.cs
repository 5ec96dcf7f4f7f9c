using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System.Xml.Linq;
using System;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingNdAreaPencilViewModel, as its callers use it.
/// </summary>
public interface IDrawingNdAreaPencilViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Pencil>
{
    int Thickness { get; set; }
}
