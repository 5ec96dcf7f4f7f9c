/*
 * Binds the click-click drawing type to the shared base view model, adding no behaviour of its
 * own.
 */
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingCdAreaClickClickViewModel(IDrawing2CdAreaClickClick drawing) :
    DrawingCdAreaBaseViewModel<IDrawing2CdAreaClickClick>(drawing),
    IDrawingCdAreaClickClickViewModel;
