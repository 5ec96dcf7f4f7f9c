/*
 * Describes a window creator that takes all its data as one untyped object.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.UI.UserControls;

[Guid("63BE0C19-23A1-4DC7-9BF1-98C9FDB7A488")]
public interface IDisplayYarnFlow
{
    void CreateWindow (object data);
}
