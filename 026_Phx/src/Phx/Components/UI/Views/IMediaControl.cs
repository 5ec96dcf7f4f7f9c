/*
 * Declares a COM dual interface, identified by the Guid attribute, through which the runtime calls
 * a COM object's run, pause, stop, state and file-loading methods. Calls go through slots in
 * declaration order, so the order and signatures here, including BStr strings and Interface
 * objects, must match the COM definition.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// Interface for the "COM-Object" used to control media playback, key interface in this project
    /// </summary>
    [Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IMediaControl
    {
        void Run();

        void Pause();

        void Stop();

        void GetState([In] int msTimeout, out int pfs);

        void RenderFile([In, MarshalAs(UnmanagedType.BStr)] string strFilename);

        void AddSourceFilter([In, MarshalAs(UnmanagedType.BStr)] string strFilename, [MarshalAs(UnmanagedType.Interface)] out object ppUnk);

        [return: MarshalAs(UnmanagedType.Interface)]
        object FilterCollection();

        [return: MarshalAs(UnmanagedType.Interface)]
        object RegFilterCollection();

        void StopWhenReady();
    }
}
