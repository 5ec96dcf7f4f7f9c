using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// The Guid pins the COM identity of the interface, so it must not change.
/// </summary>
[Guid("B634D572-B61F-4B21-A8F9-B531844E942D")]
public interface IModuleIdentify
{
    /// <summary>
    /// This is the state that is searched; set it before calling Identify.
    /// </summary>
    IStateDataBase State
    {
        get;
        set;
    }

    /// <summary>
    /// This tries to locate the module at the given needle and row and reports whether it
    /// succeeded.
    /// </summary>
    bool Identify(int needle, int row);

    /// <summary>
    /// This checks whether the module starts exactly at the given needle and row.
    /// </summary>
    bool IsAt(int needle, int row);

    /// <summary>
    /// Determines whether the current row is the first row of the module.
    /// </summary>
    /// <param name="row">The row.</param>
    /// <returns>
    ///   <c>true</c> if [is at] [the specified row]; otherwise, <c>false</c>.
    /// </returns>
    bool IsAt(int row);

    /// <summary>
    /// Determines whether the current row is before the specified module.
    /// </summary>
    /// <param name="row">The row.</param>
    /// <returns>
    ///   <c>true</c> if [is before] [the specified row]; otherwise, <c>false</c>.
    /// </returns>
    bool IsBefore(int row);

    /// <summary>
    /// Determines whether the current row is behind the specified module.
    /// </summary>
    /// <param name="row">The row.</param>
    /// <returns>
    ///   <c>true</c> if [is after] [the specified row]; otherwise, <c>false</c>.
    /// </returns>
    bool IsAfter(int row);

    /// <summary>
    /// Gets a value indicating whether this
    /// <see cref="ModuleIdentify"/> is
    /// complete.
    /// </summary>
    /// <value>
    /// <c>true</c> if complete; otherwise, <c>false</c>.
    /// </value>
    bool IsComplete
    {
        // Only when this is true do IsAt, IsBefore, IsAfter and ModuleArea hold meaningful
        // results.
        get;
    }

    /// <summary>
    /// This is the rectangle of needles and rows covered by the identified module.
    /// </summary>
    Int32Rect ModuleArea
    {
        get;
    }
}
