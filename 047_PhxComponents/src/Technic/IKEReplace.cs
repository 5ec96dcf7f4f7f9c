using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Technic
{

    /// <summary>Module revision replacing interface.</summary>
    [Guid("F47F74B8-D04D-4F93-9C8C-EB858CA9B896")]
    public interface IKEReplace
    {
        ///<summary>
        /// Replaces the specified old module with a new module revision inside the given state data.
        /// While replacing the old module ID with the new module ID, the ID links to the linkedModuleCollection (if present in the patternProject) will be removed.
        /// You can specify a range (from/to row index) to limit the search reversal operation. Bare in mind that the provided index is based on raw state rows in design state.
        ///
        /// This means you will need to do row based calculations yourself to include the pattern project or pattern element editor related rows.
        /// Be aware that the pattern project editor adds rows at the start of a pattern project.These are the same rows as in the design window, but their visual row has negative values (start at -1, so you might need an offset of 1 in calculations between both).
        ///
        /// Furthermore you will need to add the pattern element editor or pattern project editor specific rows at the end of your calculated range.
        /// This is important since pattern project or pattern element editors actually work on the design state and incorporates and add's rows during editing. So you will need to append those rows at the end of the range to include the operation also on those modified rows!
        /// </summary>
        /// <param name="designState">The StateData to replace the module in. Must not be null.</param>
        /// <param name="oldKe">The KnittingTechnologyId of the old module.</param>
        /// <param name="newKe">The KnittingTechnologyId of the new module.</param>
        /// <param name="fromRowIndex">Stating row index.</param>
        /// <param name="toRowIndex">Ending row index.</param>
        List<IRowData> Replace([NotNull] IDesignStateData designState, [NotNull] IRegionizedModuleData oldKe, [NotNull] IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex, HashSet<Key16?> ignoreMAs = null);

        /// <summary>
        /// Replaces the specified old module with a new module revision inside the given state data.
        /// While replacing the old module ID with the new module ID, the ID links to the linkedModuleCollection (if present in the patternProject) will be removed.
        /// You can specify a range (from/to row index) to limit the search reversal operation. Bare in mind that the provided index is based on raw state rows in design state.
        ///
        /// This means you will need to do row based calculations yourself to include the pattern project or pattern element editor related rows.
        /// Be aware that the pattern project editor adds rows at the start of a pattern project.These are the same rows as in the design window, but their visual row has negative values (start at -1, so you might need an offset of 1 in calculations between both).
        ///
        /// Furthermore you will need to add the pattern element editor or pattern project editor specific rows at the end of your calculated range.
        /// This is important since pattern project or pattern element editors actually work on the design state and incorporates and add's rows during editing. So you will need to append those rows at the end of the range to include the operation also on those modified rows!
        /// </summary>
        /// <param name="peState">The PatternElementEditor to replace the module in. Must not be null.</param>
        /// <param name="oldKe">The KnittingTechnologyId of the old module.</param>
        /// <param name="newKe">The KnittingTechnologyId of the new module.</param>
        /// <param name="fromRowIndex">Stating row index.</param>
        /// <param name="toRowIndex">Ending row index.</param>
        List<IRowData> Replace([NotNull] IPatternElementStateData peState, [NotNull] IRegionizedModuleData oldKe, [NotNull] IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex, HashSet<Key16?> ignoreMAs = null);

        /// <summary>
        /// Concrete overload of module edits for the KA (Knit Arrangement) state.
        /// Replaces the specified old module with a new module revision inside the given state data.
        /// While replacing the old module ID with the new module ID, the ID links to the linkedModuleCollection (if present in the patternProject) will be removed.
        /// You can specify a range (from/to row index) to limit the search reversal operation. Bare in mind that the provided index is based on raw state rows in design state.
        ///
        /// This means you will need to do row based calculations yourself to include the pattern project or pattern element editor related rows.
        /// Be aware that the pattern project editor adds rows at the start of a pattern project.These are the same rows as in the design window, but their visual row has negative values (start at -1, so you might need an offset of 1 in calculations between both).
        ///
        /// Furthermore you will need to add the pattern element editor or pattern project editor specific rows at the end of your calculated range.
        /// This is important since pattern project or pattern element editors actually work on the design state and incorporates and add's rows during editing. So you will need to append those rows at the end of the range to include the operation also on those modified rows!
        /// </summary>
        /// <param name="kaState">The KA-editor (ModuleArrangementStateData) to replace the module in. Must not be null.</param>
        /// <param name="oldKe">The KnittingTechnologyId of the old module.</param>
        /// <param name="newKe">The KnittingTechnologyId of the new module.</param>
        /// <param name="fromRowIndex">Stating row index.</param>
        /// <param name="toRowIndex">Ending row index.</param>
        List<IRowData> Replace([NotNull] IModuleArrangementStateData kaState, [NotNull] IRegionizedModuleData oldKe, [NotNull] IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex);

        /// <summary>
        /// Replaces the specified old module with a new module revision inside the given state data.
        /// While replacing the old module ID with the new module ID, the ID links to the linkedModuleCollection (if present in the patternProject) will be removed.
        /// </summary>
        /// <param name="designState">The StateData to replace the module in. Must not be null.</param>
        /// <param name="oldKe">The KnittingTechnologyId of the old module.</param>
        /// <param name="newKe">The KnittingTechnologyId of the new module.</param>
        void ReplaceId([NotNull] IDesignStateData designState, [NotNull] IRegionizedModuleData oldKe, IRegionizedModuleData newKe);
    }
}
