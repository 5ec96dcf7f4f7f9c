/*
 * Immutable CdInfoBase subtype that carries one integer index, fixed at construction.
 */
namespace Phx.Components.Native
{
    public sealed class CdInfoYcs : CdInfoBase
    {
        public CdInfoYcs(int controlDataYcIndex)
        {
            ControlDataYcIndex = controlDataYcIndex;
        }

        public int ControlDataYcIndex { get; }
    }
}
