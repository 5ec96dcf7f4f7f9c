/*
 * Flags whose zero value is Undefined; InvalidTile is the only bit, value 1.
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    public enum KeTileKind
    {
        Undefined = 0,
        InvalidTile = 1
    }
}
