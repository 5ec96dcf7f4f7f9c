/*
 * Declares an internal, empty class implementing IObjectTransfer, with no members of its own.
 */
using Dalranix.Cps.System.Compression;

namespace Phx.Components.Business
{
    class ObjectTransfer : IObjectTransfer
    {
    }
}
