namespace Phx.Components.Business
{
    using System;
    using System.Runtime.InteropServices;
    using JetBrains.Annotations;
    using Sns;

    /// <summary>
    /// Interface to query the sns server to get the current list of available machines.
    /// </summary>
    [Guid("D2BC15E2-B319-49D7-950E-1C64F4C410B8")]
    public interface ISnsAccess
    {
        /// <summary>
        /// Determines whether the sns server service is available or not.
        /// </summary>
        /// <param name="snsServerAdress">The sns server address.</param>
        bool IsServerAvailable(string snsServerAdress);

        /// <summary>
        /// Retrieves the list of available devices from the specified the sns server address.
        /// </summary>
        /// <param name="snsServerAdress">The sns server address.</param>
        [NotNull]
        IDevice[] GetDevices(string snsServerAdress);
    }
}
