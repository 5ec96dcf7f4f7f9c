using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// unsichere Methode; wird NUR in dringenden Fällen (Methoden sind als "Internal" markiert) eingesetzt, <br />
/// z.B. um Binärdaten schneller laden zu können
/// </summary>
public interface IDangerousTryGetInternalNeedleDataBuffer<T> where T : struct
{
    /// <summary>
    /// The array may be the live internal storage and not a copy, so a write to it can change the
    /// needle data directly.
    /// </summary>
    void TryGetInternalBuffer([Out] out T[] buffer);
}
