/*
 * This enum is a separate type from the same-named one under YarnTextureProperties, so converting
 * between them needs a cast.
 */
namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties.DetailBitmap;

public enum BitmapMoveDirection
{
    XY,
    X,
    Y
};
