/*
 * Describes a window creator that takes two untyped objects, optimStateData and technicStateData,
 * which implementations must cast.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.UI.UserControls;

[Guid("6C9D1C22-0725-46EE-82F0-CF229F29D83F")]
public interface IDisplayStrokeStates
{
    void CreateWindow (object optimStateData, object technicStateData);
}
