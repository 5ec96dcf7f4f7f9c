using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Data;

/// <summary>
///     Provides a list of available jacquard knitting sequence definitions
/// </summary>
[Singleton]
[Guid("49B85D31-D723-4585-B513-22952CEC3E2D")]
public interface IJacquardSystemWorkflows
{
    /// <summary>
    ///     Liefert alle bekannten Jacquard-Sequenzen Flowcharts
    /// </summary>
    [NotNull]
    IJacquardSystemWorkflow[] AllWorkflows
    {
        // Marked NotNull, so "no workflows" is an empty array. GetWorkflow can return null for an
        // unknown id, and callers must check for that.
        get;
    }

    /// <summary>
    ///     Liefert das gewünschte Flowchart
    /// </summary>
    [CanBeNull]
    IJacquardSystemWorkflow GetWorkflow(ushort id);
}
