/*
 * Declares CalculateYarnCarriers, which returns an untyped void pointer and so needs an unsafe
 * context to call.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    [Guid("0FDF72BA-2071-4CF7-8727-4B1AFC3DAAC8")]
    public interface IYarnCarrierVisualizer
    {
        unsafe void* CalculateYarnCarriers([NotNull] ITechnicStateData state);
    }
}
