/*
 * Holds one entry of the machine list as plain settable properties with no validation. McDbMcList
 * fills it from a parsed mc_list.mdat item, copying Setup1 and Setup2 into SetupTyp1 and SetupTyp2
 * and Annotations into Annotation. NBCount, NotSupported and PhxAvailable have no counterpart
 * here.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Framework;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// This class implements an item of the list of all available Dalranix machines.
    /// </summary>
    public class McDbMcListItem : IMcListItem
    {
        // Members of IMcListItem

        public int DalranixMachineID { get; set; }

        public int DkNo { get; set; }

        public string TypeName { get; set; }

        public string Annotation { get; set; }

        public string CPU { get; set; }

        public int CPUVersion { get; set; }

        public int ComponentType { get; set; }

        public int SysCount { get; set; }

        public double SysDistance { get; set; }

        public double NBWidth { get; set; }

        public bool Tandem { get; set; }

        public bool SetupTyp1 { get; set; }

        public bool SetupTyp2 { get; set; }

        public int YcTrackCount { get; set; }

        /// <summary>
        /// McDbMcList sets this to a read-only collection of YcType values, converted one by one
        /// from the item's YcTypes strings.
        /// </summary>
        public IReadOnlyCollection<YcType> SupportedYcTypes { get; set; }
    }
}
