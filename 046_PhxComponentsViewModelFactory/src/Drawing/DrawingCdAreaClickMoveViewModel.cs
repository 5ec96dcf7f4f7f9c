/*
 * Binds the click-move drawing type to the shared base view model, with nothing added.
 */
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingCdAreaClickMoveViewModel(IDrawing2CdAreaClickMove drawing) :
    DrawingCdAreaBaseViewModel<IDrawing2CdAreaClickMove>(drawing),
    IDrawingCdAreaClickMoveViewModel;
