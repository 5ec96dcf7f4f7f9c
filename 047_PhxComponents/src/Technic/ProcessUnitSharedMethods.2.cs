/*
 * Adds two private nested types to the partial class: a three-valued track kind, and a pair of
 * ushort values made of a key and a Y offset.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

public partial class ProcessUnitSharedMethods : IProcessUnitSharedMethods
{
    //##########################################################################

    #region Private types

    private enum TrackType
    {
        /// <summary>
        /// As the first member, unused has the value 0, so it is what an uninitialized TrackType
        /// field holds.
        /// </summary>
        unused,
        normal,
        intarsia,
    }

    private struct KeyKombi
    {
        public ushort keKey;       // ID: (ConnectionTableId)
        public ushort keOffsetY;
    }

    #endregion Private types
}
