/*
 * Combinable layer and symbol display flags; None clears all of them.
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    internal enum DisplayOptions
    {
        None = 0,
        DesignLayer = 1,
        FormLayer = 2,
        FinishingLayer = 4,
        FormSymbols = 8
    }
}
