/*
 * Empty abstract base type; only derived types such as CdInfoYcs can be created.
 */
namespace Phx.Components.Native
{
    public abstract class CdInfoBase
    {
        protected CdInfoBase()
        {
        }
    }
}
