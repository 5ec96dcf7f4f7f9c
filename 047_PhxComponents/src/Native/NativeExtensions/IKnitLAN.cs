using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Transfers machine programs over the network.
    /// </summary>
    [Guid("7AB934D9-D350-4FB8-89DF-1B50BD42CC75")]
    // ReSharper disable once InconsistentNaming
    public interface IKnitLAN
    {
        /// <summary>
        /// Sends a machine program to the machine.
        /// </summary>
        /// <param name="ipAdress">The address of the machine.</param>
        /// <param name="knitId">The knit id.</param>
        /// <param name="pathZipFile">The path of the zip file.</param>
        bool SendMcProgramToMachine([NotNull] string ipAdress, int knitId, [NotNull] string pathZipFile);
    }
}
