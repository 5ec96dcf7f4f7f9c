#nullable enable
using Phx.Attributes;
using Phx.Components.Algorithms;
using Phx.Components.Algorithms.Diagnostics;
using Phx.Components.Algorithms.ExtensionsCommon;
using Phx.Components.Business;
using Phx.Components.Context;
using Phx.Components.Data;
using Phx.Components.Data.Patterning;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Messaging.Napz;
using Phx.Components.Transport;
using Phx.Context.Models.References;
using Phx.Core;
using Phx.Technic.Common.Resources;
using Phx.Vision.Handling.Technic.ProcessUnits;
using Phx.Handling;
using Phx.Core.Grid.Critiquing;
using Phx.Ke.Runtime.Unit;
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
