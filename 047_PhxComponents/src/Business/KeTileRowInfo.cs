/*
 * Holds a row's id together with its SymbolId; KeTileItem keeps a list of these.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    public class KeTileRowInfo
    {
        public uint RowId;
        public SymbolId SymbolId;
    }
}
