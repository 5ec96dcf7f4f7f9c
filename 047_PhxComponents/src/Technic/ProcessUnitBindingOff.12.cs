/*
 * Adds to the binding-off process unit a private enumeration of four machine type kinds plus an
 * unspecific value.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.State.NeedleActionId;
using static Phx.Components.Data.PatternData.State.SymbolId;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
    {
        /// <summary>
        /// Backed by a byte; zero is unspecific, so a field of this type left unassigned reads as
        /// unspecific.
        /// </summary>
        private enum McTypeKind : byte
        {
            unspecific = 0,
            mcType_a = 1,
            mcType_r = 2,
            mcType_s = 3,
            mcType_t = 4
        }
    }
}
