/*
 * Declares a public class Real in the numbers namespace with no members.
 */
using System.Numerics;

namespace Phx.Infrastructure.Numbers
{
    public class Real
    {
    }
}
