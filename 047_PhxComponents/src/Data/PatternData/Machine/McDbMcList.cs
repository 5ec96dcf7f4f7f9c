using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Phx.Framework;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// This class implements the list of all available Dalranix machines.
    /// </summary>
    public class McDbMcList : IMcList, IDataContract
    {
        // Members of IMcList

        public ReadOnlyCollection<IMcListItem> PossibleDalranixMachines { get; }

        /// <summary>
        /// Creates the machine list from the machine database.
        /// </summary>
        internal McDbMcList([NotNull]JsonMcDbReader jsonMcDb)
        {
            // Both switches are read once per list build, so toggling them later has no effect on
            // an existing list.
            bool featureNewMachines = Features.IsFeatureEnabled(FeatureKind.Max2Machines);
            bool featureDebugFunctions = Features.IsFeatureEnabled(FeatureKind.CanAdressAllOptions);
            if (!Directory.Exists(jsonMcDb.DbDirectory))
                throw new ArgumentException("Directory " + jsonMcDb.DbDirectory + " not found!");

            string fileName = Path.Combine(jsonMcDb.DbDirectory, "mc_list.mdat");

            if (!File.Exists(fileName))
                throw new ArgumentException("File " + fileName + " not found!");

            var mcs = new JsonDalranixMcList();
            var root = YElement.Load(fileName);
            var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
            mcs.Read(reader);
            root.Dispose();

            var list = new List<IMcListItem>();

            foreach (var jsonMc in mcs.McList)
            {
                // Machine ID 396 is always left out, regardless of the feature switches.
                if (jsonMc.DalranixMachineID == 396)
                    continue;
                // Supported machines are always shown. Unsupported ones are shown only when
                // CanAdressAllOptions is on.
                var enableAll = !jsonMc.NotSupported || jsonMc.NotSupported && featureDebugFunctions;

                // For DK number 689, Max2Machines alone decides. This overrides the NotSupported
                // rule above, in either direction.
                if (jsonMc.DKNo == 689) // ignore DK Variante, if feature context not explizit switched on.
                    enableAll = featureNewMachines;


                if (enableAll)
                {
                    McDbMcListItem mc = new McDbMcListItem()
                    {
                        DalranixMachineID = jsonMc.DalranixMachineID,
                        DkNo = jsonMc.DKNo,
                        TypeName = jsonMc.TypeName,
                        Annotation = jsonMc.Annotations,
                        CPU = jsonMc.CPU,
                        CPUVersion = jsonMc.CPUVersion,
                        SysCount = jsonMc.SysCount,
                        SysDistance = jsonMc.SysDistance,
                        NBWidth = jsonMc.NBWidth,
                        Tandem = jsonMc.Tandem,
                        SetupTyp1 = jsonMc.Setup1,
                        SetupTyp2 = jsonMc.Setup2,
                        ComponentType = jsonMc.ComponentType,
                        YcTrackCount = jsonMc.YcTrackCount,  
                    };

                    var ycs = new List<YcType>();

                    // This throws if the entry had no YcTypes array, because the list is then
                    // null. An empty array yields an empty collection.
                    foreach (var yc in jsonMc.SupportedYcTypes)
                        ycs.Add(McAttribUtil.GetYcTypeID(yc));

                    mc.SupportedYcTypes = new ReadOnlyCollection<YcType>(ycs);
                    list.Add(mc);
                }
            }
            PossibleDalranixMachines = new ReadOnlyCollection<IMcListItem>(list);
        }

        /// <summary>
        /// The list is read from the machine database, not from a pattern file: nothing is saved.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode) => null;

        /// <summary>
        /// The list is read from the machine database only, so a node is never loaded into it.
        /// </summary>
        public bool Load(YElement node) => false;
    }
}
