/*
 * Turns the validation of one Jacquard table row into a translated status message. GetErrorState
 * checks the row's knitting element and its first colour sequence against the colour limits of the
 * first regionized module for the row's picture side. It returns one state, and a later failing
 * check overwrites an earlier one. GetErrorStateText first lets an optional working-area check
 * replace the passed state, then looks up the matching translation text.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard;

public static class TableItemRefJacquardExtension
{
    /// <summary>
    /// Returns an empty string for NoError and for any state with no arm in the switch. A
    /// translation text is returned only for the seven states listed below.
    /// </summary>
    public static string GetErrorStateText(this JacquardErrorState status, TranslationDictionary translationDictionary, ICreateDesignJacquard? createDesignJacquard)
    {
        // Read status from CreateDesignJacquard and transfer into JacquardErrorState
        if (createDesignJacquard is not null)
        {
            // A working-area state other than NoError replaces the passed status; a NoError result keeps the
            // caller's status.
            JacquardErrorState checkWorkingAreaState = createDesignJacquard.CheckWorkingArea();
            if (checkWorkingAreaState != JacquardErrorState.NoError)
            {
                status = checkWorkingAreaState;
            }
        }

        // State is correct
        if (status == JacquardErrorState.NoError)
        {
            return string.Empty;
        }

        return status switch
        {
            JacquardErrorState.NoKnittingElement => translationDictionary["JacquardDialog_ErrorStatus_NoKnittingElement"].ToString(),
            JacquardErrorState.MinimumColors => translationDictionary["JacquardDialog_ErrorStatus_MinimumColors"].ToString(),
            JacquardErrorState.MaximumColors => translationDictionary["JacquardDialog_ErrorStatus_MaximumColors"].ToString(),
            JacquardErrorState.AnyMultiSystemColor => translationDictionary["JacquardDialog_ErrorStatus_AnyMultiSystemColor"].ToString(),
            JacquardErrorState.NoWorkingArea => translationDictionary["JacquardDialog_StatusText_NoSelectedRange"].ToString(),
            JacquardErrorState.WorkingAreaInMultipleRegions => translationDictionary["JacquardDialog_StatusText_JacquardInMultipleRegionsNotPossible"].ToString(),
            JacquardErrorState.MainAndSubColors => translationDictionary["JacquardDialog_StatusText_MainAndSubColors"].ToString(),
            _ => string.Empty
        };
    }

    /// <summary>
    /// The checks run in a fixed order and each failure overwrites the status. So a multi-system
    /// colour wins over too few colours, which wins over a missing knitting element.
    /// </summary>
    public static JacquardErrorState GetErrorState(this ITableItemRefJacquard tableItemRefJacquard, IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        var jacquardKnittingElement = tableItemRefJacquard.JacquardKnittingElement.IsEmpty == false;
        var status = JacquardErrorState.NoError;

        if (jacquardKnittingElement == false)
        {
            status = JacquardErrorState.NoKnittingElement;
        }

        // The lookup also runs for an empty knitting element. The cast gives null when the item is
        // not an IModuleViewModelBase, and then no colour checks run.
        var vmModuleBase = patternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(tableItemRefJacquard.JacquardKnittingElement) as IModuleViewModelBase;
        // Only the first regionized module supplies the colour limits.
        var module = vmModuleBase?.RegionizedModuleViewModels.FirstOrDefault();

        // Without a resolved module no colour checks run, so an empty knitting element returns
        // NoKnittingElement and anything else returns NoError.
        if (module is not null)
        {
            var minColorCount = module.ModuleJacquardInfoViewModel.GetMinimalColorCountForPictureSide(tableItemRefJacquard.PictureSide);
            var maxColorCount = module.ModuleJacquardInfoViewModel.GetMaximumColorCountForPictureSide(tableItemRefJacquard.PictureSide);
            // Counts distinct main colour numbers, not items. For example, keys with main numbers
            // 1, 1 and 2 give a count of 2.
            var colorIndexCount = tableItemRefJacquard.ColorSequence1Items.GroupBy(itm => itm.ColorKey.GetColorKeyMainNumber()).Count();

            // For example, with a minimum of 2 and keys that all share main number 3, the count is
            // 1, so this is false and the status becomes MinimumColors.
            var minColorValid = minColorCount <= colorIndexCount;
            var maxColorValid = maxColorCount >= colorIndexCount;
            // A single multi-system colour key anywhere in the sequence is enough to set this.
            var misplacedMultiBandColors = tableItemRefJacquard.ColorSequence1Items.Any(itm => itm.ColorKey.GetTableColorType() == TableColorTypes.MultiSystemColor);

            if (minColorValid == false)
            {
                status = JacquardErrorState.MinimumColors;
            }

            if (maxColorValid == false && false /* other version: tableItemRefJacquard.ColorUsage == JacquardUseColors.None (no such colour usage here) */)
            {
                status = JacquardErrorState.MaximumColors;
            }

            if (misplacedMultiBandColors)
            {
                status = JacquardErrorState.AnyMultiSystemColor;
            }
        }
        return status;
    }
}
