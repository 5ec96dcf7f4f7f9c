using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Framework;

namespace Phx.Components.Native
{
    public static class RasterImageControlDataKindHelper
    {
        /// <summary>
        /// Builds the ordered list of control-data columns the raster editor may show for the given
        /// state. It starts from every enum member marked as implemented, sorted by its Order
        /// attribute. Callers with the Expert right get that whole list unfiltered. For other
        /// callers, each StateKind below prunes the list. A StateKind with no case here also keeps
        /// the whole list. Each call returns a new array.
        /// </summary>
        public static RasterImageControlDataKind[] GetSupportedAndOrdered([NotNull] IStateDataBase stateData)
        {
            var supported = new List<(int, RasterImageControlDataKind)>();
            foreach (var value in Enum.GetValues(typeof(RasterImageControlDataKind)).Cast<RasterImageControlDataKind>())
            {
                // GetMember(value.ToString()) finds the enum field by name. If two members share
                // one underlying value, ToString yields only one name, so both values read that
                // member's attributes.
                var memberInfos = typeof(RasterImageControlDataKind).GetMember(value.ToString());
                // Every enum member must carry ImplementedAttribute. First() throws
                // InvalidOperationException for a member without it, so a new member added without
                // the attribute breaks every call.
                var implementedAttribute =
                    (ImplementedAttribute)memberInfos[0].GetCustomAttributes(typeof(ImplementedAttribute), false).First();
                if (implementedAttribute.IsImplemented)
                {
                    // OrderAttribute is read only for implemented members, so only those need it.
                    // A missing one throws in the same way.
                    var orderAttribute = (OrderAttribute)memberInfos[0].GetCustomAttributes(typeof(OrderAttribute), false).First();
                    supported.Add((orderAttribute.SortIndex, value));
                }
            }

            // OrderBy is a stable sort. Members with equal SortIndex keep the order Enum.GetValues
            // gives, which is ascending underlying value. Example: SortIndex 5 and 5 for values 3
            // and 1 yields value 1 first.
            var output = supported.OrderBy(_e1 => _e1.Item1).Select(_e2 => _e2.Item2).ToList();

            // The Expert right bypasses all state-based filtering below, so experts see every
            // implemented column.
            if (!AccessSecurity.IsRightGranted(SecurityRights.Expert))
            {
                switch (stateData.StateKind)
                {
                    // (other version: every section below names state kinds this version has not - knitting laboratory, cam works, space arrangement, visual check, arrangement, Jacquard MC ...; each state keeps the whole list)
                    // case StateKind.KnittingLaboratory:
                    // case StateKind.KnittingLaboratoryApproval:
                    //     // For KnittingLab projects this is a blacklist: the named kinds go, and
                    //     // everything else is checked against the machine.
                    //     if (stateData.PatternProject.ProjectKind == PatternProjectKind.KnittingLab)
                    //     {
                    //         // This cast throws InvalidCastException if state data for these state
                    //         // kinds does not implement ISinglePatternStateDataBase.
                    //         var data = (ISinglePatternStateDataBase)stateData;
                    //         // The loop walks a snapshot copy because Remove changes output.
                    //         // Enumerating output itself would throw on the first removal.
                    //         foreach (var value in
                    //             output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.JacquardNumber:
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                 case RasterImageControlDataKind.Ycs:
                    //                 case RasterImageControlDataKind.StrokeNumber:
                    //                 case RasterImageControlDataKind.SintralRowNo:
                    //                 case RasterImageControlDataKind.WarpCamElementFront:
                    //                 case RasterImageControlDataKind.WarpCamElementRear:
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     // List.Remove drops only the first match. The list holds
                    //                     // each kind once, since it is built from distinct enum
                    //                     // values.
                    //                     output.Remove(value);
                    //                     break;
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     break;
                    //                 // RowId is shown only with the Revision right, in every state
                    //                 // that filters it. It also skips the machine check here.
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     break;
                    //                 // RowNumberVisual always stays and is never checked against
                    //                 // the machine.
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     break;
                    //                 default:
                    //                     // If no machine data is found, the column is kept;
                    //                     // filtering by machine happens only when machine data
                    //                     // exists. The cast to ControlDataKind assumes both enums
                    //                     // share underlying values for these members.
                    //                     var machineData = data.FindMachineData();
                    //                     if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //
                    //                     break;
                    //             }
                    //         }
                    //     }
                    //     else if (stateData.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //     {
                    //         var data = (ISinglePatternStateDataBase)stateData;
                    //         foreach (var value in
                    //             output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.JacquardNumber:
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                 case RasterImageControlDataKind.Ycs:
                    //                 case RasterImageControlDataKind.StrokeNumber:
                    //                 case RasterImageControlDataKind.SintralRowNo:
                    //                 case RasterImageControlDataKind.LockBorderFixation:
                    //                 case RasterImageControlDataKind.WarpCamElementFront:
                    //                 case RasterImageControlDataKind.WarpCamElementRear:
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     output.Remove(value);
                    //                     break;
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     break;
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     break;
                    //                 // KwLayer is kept without any machine check for Kw lab
                    //                 // projects.
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                     break;
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     break;
                    //                 default:
                    //                     var machineData = data.FindMachineData();
                    //                     if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //
                    //                     break;
                    //             }
                    //         }
                    //     }
                    //     else // others
                    //     {
                    //         foreach (var value in
                    //             output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     break;
                    //
                    //                 case RasterImageControlDataKind.StitchLengthFront:
                    //                 case RasterImageControlDataKind.StitchLengthRear:
                    //                 case RasterImageControlDataKind.CA:
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     break;
                    //
                    //                 default:
                    //                     output.Remove(value);
                    //                     break;
                    //             }
                    //         }
                    //     }
                    //
                    //     break;
                    // case StateKind.CamWorks:
                    // case StateKind.MountingInstructions:
                    //     {
                    //         var data = (ISinglePatternStateDataBase)stateData;
                    //         foreach (var value in output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                     // The Kw columns need both the feature flag and a
                    //                     // KnittingLabKw project. Even then they must still pass
                    //                     // the machine check.
                    //                     if (!Features.IsFeatureEnabled(FeatureKind.KnittingLaboratoryJacquardKw) ||
                    //                         stateData.PatternProject.ProjectKind != PatternProjectKind.KnittingLabKw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //                 case RasterImageControlDataKind.LockBorderFixation:
                    //                     // LockBorderFixation is hidden for Kw lab projects; for
                    //                     // other projects it goes to the machine check.
                    //                     if (stateData.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     // RowId ends here whether or not it was removed, so it is
                    //                     // never checked against the machine.
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     continue;
                    //             }
                    //
                    //             // Reached by kinds the switch does not name and by Kw or
                    //             // LockBorderFixation columns that passed their checks. Unlike the
                    //             // lab states, no project-kind condition guards this machine check.
                    //             var machineData = data.FindMachineData();
                    //             if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //             {
                    //                 output.Remove(value);
                    //             }
                    //
                    //         }
                    //
                    //         break;
                    //     }
                    //
                    // // Same rules as CamWorks and MountingInstructions.
                    // case StateKind.KnittingLab:
                    //     {
                    //         var data = (ISinglePatternStateDataBase)stateData;
                    //         foreach (var value in output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                     output.Remove(value);
                    //                     continue;
                    //
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                     if (!Features.IsFeatureEnabled(FeatureKind.KnittingLaboratoryJacquardKw) ||
                    //                         stateData.PatternProject.ProjectKind != PatternProjectKind.KnittingLabKw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //
                    //                 case RasterImageControlDataKind.LockBorderFixation:
                    //                     if (stateData.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     continue;
                    //             }
                    //
                    //             var machineData = data.FindMachineData();
                    //             if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //             {
                    //                 output.Remove(value);
                    //             }
                    //
                    //         }
                    //
                    //         break;
                    //     }
                    //
                    // case StateKind.SpaceArrangement:
                    //     {
                    //         // The cast requires state data for this stage to implement
                    //         // IModuleStateData, and the module cast below requires
                    //         // IRegionizedModuleData.
                    //         var data = (IModuleStateData)stateData;
                    //         foreach (var value in output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 // Row range marks stay only for the listed module types and
                    //                 // for Structure modules of the Jacquard or Intarsia subtype.
                    //                 // Every branch ends with continue, so this column never
                    //                 // reaches the machine check.
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                     var module = (IRegionizedModuleData)data.Module;
                    //                     switch (module.ModuleType)
                    //                     {
                    //                         case ModuleTypes.JacquardElement:
                    //                         case ModuleTypes.Intarsia:
                    //                         case ModuleTypes.Links:
                    //                         case ModuleTypes.Tubular:
                    //                         case ModuleTypes.Plating:
                    //                             continue;
                    //                         case ModuleTypes.Structure:
                    //                             if (module.ModuleSubType == ModuleSubTypes.StructureJacquard ||
                    //                                 module.ModuleSubType == ModuleSubTypes.StructureIntarsia)
                    //                             {
                    //                                 continue;
                    //                             }
                    //                             output.Remove(value);
                    //                             continue;
                    //                         default:
                    //                             output.Remove(value);
                    //                             continue;
                    //                     }
                    //                 case RasterImageControlDataKind.JacquardNumber:
                    //                 case RasterImageControlDataKind.MA:
                    //                 case RasterImageControlDataKind.CA:
                    //                 case RasterImageControlDataKind.Ycs:
                    //                 case RasterImageControlDataKind.StrokeNumber:
                    //                 case RasterImageControlDataKind.SintralRowNo:
                    //                 case RasterImageControlDataKind.WarpCamElementFront:
                    //                 case RasterImageControlDataKind.WarpCamElementRear:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                     // Here the Kw gate uses the module's fabric type rather
                    //                     // than the project kind.
                    //                     if (!Features.IsFeatureEnabled(FeatureKind.KnittingLaboratoryJacquardKw) ||
                    //                         data.Module.MetaData.FabricType != FabricType.Kw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     continue;
                    //             }
                    //
                    //             // Machine availability filters columns only in KnittingLab and
                    //             // KnittingLabKw projects. Other project kinds keep the remaining
                    //             // columns as they are.
                    //             if (data.PatternProject.ProjectKind == PatternProjectKind.KnittingLab ||
                    //                 data.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //             {
                    //                 var machineData = data.FindMachineData();
                    //                 if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //                 {
                    //                     output.Remove(value);
                    //                 }
                    //             }
                    //         }
                    //
                    //         break;
                    //     }
                    //
                    // case StateKind.VisualCheck:
                    //     {
                    //         // The cast requires IColorArrangementStateData. The Kw gate and the
                    //         // warp check read from its ColorArrangement.
                    //         var data = (IColorArrangementStateData)stateData;
                    //         foreach (var value in output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.JacquardNumber:
                    //                 case RasterImageControlDataKind.MA:
                    //                 case RasterImageControlDataKind.CA:
                    //                 case RasterImageControlDataKind.Ycs:
                    //                 case RasterImageControlDataKind.StrokeNumber:
                    //                 case RasterImageControlDataKind.SintralRowNo:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                     if (!Features.IsFeatureEnabled(FeatureKind.KnittingLaboratoryJacquardKw) ||
                    //                         data.ColorArrangement.MetaData.FabricType != FabricType.Kw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //                 // Only TransferSeparateKw can survive here; KwLayer and the
                    //                 // sequence columns are always hidden in this state.
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     continue;
                    //                 case RasterImageControlDataKind.WarpCamElementFront:
                    //                 case RasterImageControlDataKind.WarpCamElementRear:
                    //                     // Warp cam columns depend on the colour arrangement
                    //                     // supporting warp, not on machine data, and they skip the
                    //                     // machine check.
                    //                     if (!data.ColorArrangement.IsWarpSupported)
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     continue;
                    //             }
                    //             if (data.PatternProject.ProjectKind == PatternProjectKind.KnittingLab ||
                    //                 data.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //             {
                    //                 var machineData = data.FindMachineData();
                    //                 if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //                 {
                    //                     output.Remove(value);
                    //                 }
                    //             }
                    //         }
                    //
                    //         break;
                    //     }
                    //
                    // case StateKind.Arrangement:
                    //     {
                    //         // The cast requires IModuleArrangementStateData. Warp columns are
                    //         // always hidden here, unlike in VisualCheck.
                    //         var data = (IModuleArrangementStateData)stateData;
                    //         foreach (var value in output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.JacquardNumber:
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                 case RasterImageControlDataKind.MA:
                    //                 case RasterImageControlDataKind.CA:
                    //                 case RasterImageControlDataKind.Ycs:
                    //                 case RasterImageControlDataKind.StrokeNumber:
                    //                 case RasterImageControlDataKind.SintralRowNo:
                    //                 case RasterImageControlDataKind.WarpCamElementFront:
                    //                 case RasterImageControlDataKind.WarpCamElementRear:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                     if (!Features.IsFeatureEnabled(FeatureKind.KnittingLaboratoryJacquardKw) ||
                    //                         data.ModuleArrangement.MetaData.FabricType != FabricType.Kw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //                     break;
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                     }
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     continue;
                    //             }
                    //
                    //             if (data.PatternProject.ProjectKind == PatternProjectKind.KnittingLab ||
                    //                 data.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //             {
                    //                 var machineData = data.FindMachineData();
                    //                 if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //                 {
                    //                     output.Remove(value);
                    //                 }
                    //             }
                    //         }
                    //
                    //         break;
                    //     }
                    //
                    // // Both early returns below give fixed arrays that skip the implemented filter,
                    // // the sort order and every other check.
                    // case StateKind.KnittingLabPatternElementApproval:
                    //     {
                    //         var data = (IPatternElementStateData)stateData;
                    //         // McJacquard elements take precedence over the mounting-instructions
                    //         // project kind.
                    //         if (data.PatternElement.IsMcJacquard)
                    //         {
                    //             return new[]
                    //             {
                    //                 RasterImageControlDataKind.RowNumber,
                    //                 RasterImageControlDataKind.JacquardNumber,
                    //             };
                    //         }
                    //
                    //         if (stateData.PatternProject.ProjectKind == PatternProjectKind.KnittingLabMountingInstructions)
                    //         {
                    //             return new[]
                    //             {
                    //                 RasterImageControlDataKind.RowNumber,
                    //                 RasterImageControlDataKind.StitchLengthFront,
                    //                 RasterImageControlDataKind.StitchLengthRear,
                    //                 RasterImageControlDataKind.CA,
                    //             };
                    //         }
                    //
                    //         foreach (var value in
                    //             output.ToList())
                    //         {
                    //             switch (value)
                    //             {
                    //                 case RasterImageControlDataKind.TransferSeparateKw:
                    //                 case RasterImageControlDataKind.KwLayer:
                    //                     if (!Features.IsFeatureEnabled(FeatureKind.KnittingLaboratoryJacquardKw) ||
                    //                         data.PatternElement.MetaData.FabricType != FabricType.Kw)
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //
                    //                     break;
                    //
                    //                 case RasterImageControlDataKind.KwNarrowingSequence:
                    //                 case RasterImageControlDataKind.KwStructureTransferSequence:
                    //                     output.Remove(value);
                    //                     continue;
                    //
                    //                 // Unlike other states, RowId with the Revision right falls
                    //                 // through to the machine check here.
                    //                 case RasterImageControlDataKind.RowId:
                    //                     if (!AccessSecurity.IsRightGranted(SecurityRights.Revision))
                    //                     {
                    //                         output.Remove(value);
                    //                         continue;
                    //                     }
                    //
                    //                     break;
                    //                 case RasterImageControlDataKind.JacquardNumber:
                    //                 case RasterImageControlDataKind.RowRangeMarks:
                    //                 case RasterImageControlDataKind.Ycs:
                    //                 case RasterImageControlDataKind.StrokeNumber:
                    //                 case RasterImageControlDataKind.SintralRowNo:
                    //                 case RasterImageControlDataKind.WarpCamElementFront:
                    //                 case RasterImageControlDataKind.WarpCamElementRear:
                    //                 // RowNumberVisual is hidden in this state, while RowNumber
                    //                 // always stays.
                    //                 case RasterImageControlDataKind.RowNumberVisual:
                    //                     output.Remove(value);
                    //                     continue;
                    //                 case RasterImageControlDataKind.RowNumber:
                    //                     continue;
                    //             }
                    //
                    //             if (data.PatternProject.ProjectKind == PatternProjectKind.KnittingLab ||
                    //                 data.PatternProject.ProjectKind == PatternProjectKind.KnittingLabKw)
                    //             {
                    //                 var machineData = data.FindMachineData();
                    //                 if (machineData != null && !machineData.IsControlDataAvailable((ControlDataKind)value))
                    //                 {
                    //                     output.Remove(value);
                    //                 }
                    //             }
                    //         }
                    //
                    //         break;
                    //     }
                    //
                    // case StateKind.JacquardMc:
                    // case StateKind.JacquardPatternApproval:
                    //     // Non-expert users get an empty array for these states, not null.
                    //     output.Clear();
                    //     break;
                }
            }

            return output.ToArray();
        }
    }
}
