#nullable enable
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Vision.Handling.Technic.ProcessUnits.ProcessUnitKnitInBeforeStartValues;
using static Phx.Components.Technic.ProcessUnitKnitInBeforeStart_CommonHelper;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Vision handling class. Please refer to <see cref="IProcessUnitKnitInBeforeStart"/>.
    /// </summary>
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
    }
}
