/*
 * Exposes a size of needles by rows: Create takes both dimensions, and two read-only properties
 * report them.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("8CFC730F-61FC-4B4D-B395-4976F3056702")]
    public interface IMergedOverlayNativeState
    {
        void Create(int nrOfNeedles, int nrOfRows);
        
        int NrOfNeedles  { get; }
        
        int NrOfRows  { get; }
    }
}
