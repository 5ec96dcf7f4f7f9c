/*
 * Asks an Sns server for its devices with a wildcard filter and no parameters. The server counts
 * as available when that query returns at least one device.
 */
using System.Linq;
using System.Runtime.CompilerServices;

namespace Phx.Components.Business
{
    public class SnsAccess : ISnsAccess
    {
        public bool IsServerAvailable(string snsServerAdress)
        {
            return GetDevices(snsServerAdress).Length > 0;
        }

        public Sns.IDevice[] GetDevices(string snsServerAdress)
        {
            Sns.Access acc = new Sns.Access(snsServerAdress);
            Sns.Device[] devices = acc.GetDevices("*", (Sns.DeviceParameter[])null);
            // A null result becomes an empty array, so IsServerAvailable gets false instead of
            // failing.
            return (devices != null ? devices.Cast<Sns.IDevice>().ToArray<Sns.IDevice>() : new Sns.IDevice[] { });
        }
    }
}
