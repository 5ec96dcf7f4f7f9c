/*
 * Declares one parameterless Verify method that answers with a bool.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.UI.Views;

[Guid("933CF78E-D06A-4199-A593-92AC90C7AC44")]
public interface IFabricViewCheck
{
    bool Verify ();
}
