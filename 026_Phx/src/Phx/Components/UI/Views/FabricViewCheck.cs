using Phx.Components.UI.Views;

using Phx.Components.UI;
using Phx.Components.Native;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// Is used to consolidate the checks of some FabricView requirements before showing it.
    /// </summary>
    public class FabricViewCheck : IFabricViewCheck
    {

        /// <summary>
        /// Does some FabricView requirements checks.
        /// </summary>
        /// <returns>True if all is ok, false otherwise.</returns>
        public bool Verify()
        {
            // Any DirectX version reported below 45056 fails the check and the preview is not
            // shown; only the numeric threshold is compared.
            if ((int)PhxDX11Device.GetDirectXVersion() < 45056)
                return false;

            return true;
        }
    }
}
