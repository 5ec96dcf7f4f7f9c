/*
 * Carries a failed module's error kind, its module data and the spans it released.
 */
using Phx.Components.Technic;

namespace Phx.Components.Technic
{
    class ConnectionModuleError
    {
        internal ConnectionModuleErrorKind ErrorKind;
        internal ConnectionModuleData conMod;
        internal LinkedYarnSegmentSpan[] spans;
    }
}
