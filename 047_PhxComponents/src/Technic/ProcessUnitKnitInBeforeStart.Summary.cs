#nullable enable
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Vision handling class. Please refer to <see cref="IProcessUnitKnitInBeforeStart"/>.
    /// </summary>
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
    }
}
