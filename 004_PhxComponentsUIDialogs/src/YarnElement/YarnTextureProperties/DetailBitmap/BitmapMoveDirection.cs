/*
 * Names three axis options, XY, X and Y; XY is 0, so it is the default.
 */
namespace Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties.DetailBitmap;

public enum BitmapMoveDirection
{
    XY,
    X,
    Y
};
