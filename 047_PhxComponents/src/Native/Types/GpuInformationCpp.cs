/*
 * Groups two bindable GPU memory records, one for local and one for non-local video memory, each
 * created with the object and never replaced.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
    public class GpuInformationCpp : BindingBase
    {
        public GpuMemoryInformationCpp LocalVideoMemoryInfo
        {
            get;
        } = new GpuMemoryInformationCpp();

        public GpuMemoryInformationCpp NonLocalVideoMemoryInfo
        {
            get;
        } = new GpuMemoryInformationCpp();
    }
}
