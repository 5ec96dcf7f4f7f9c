/*
 * Byte-backed border kinds; Undefined is zero, so it is the default of an unset value.
 */
namespace Phx.Components.Business
{
    internal enum BorderType : byte { Undefined = 0, Left = 1, VNeckLeft = 2, VNeckRight = 3, Right = 4 }
}
