/*
 * Decides, when an edited module is closed or applied, whether its edits are saved back, thrown
 * out or copied, and hands that choice to OnHaveToCloseApplyDialogResult. It asks the user through
 * translated dialogs where the case needs it. ApplyFormModule and ApplyJacquardModule share one
 * decision tree. Each first finds the module's region host and takes a silent save when only the
 * comment of a non-firmware, non-database module changed. It then branches on whether the pattern
 * already uses the module, on ValidOfVersion, on isDBItemUpdate and on whether the mode is
 * EditAndContinue. The two methods differ only for a valid, already used module under
 * EditAndContinue: the form path saves at once, while the jacquard path first asks Replace or
 * Cancel.
 */
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Translation;
namespace Phx.Components.Business;

using System.Linq;
using Data.PatternData;
using ViewModelFactory.PatternProject.KnittingElementCollection;
using static ViewModelFactory.ViewModel;
using Phx.Components.Data.PatternData.KnittingElements;

internal partial class KeEditorCloseApply : IKeEditorCloseApply
{
    /// <summary>
    /// Returns true only after one of the three local functions has passed a close result on. Every
    /// other exit returns false without calling OnHaveToCloseApplyDialogResult, including a missing
    /// host, a disallowed case or a cancelled or empty dialog result.
    /// </summary>
    private bool ApplyFormModule(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
    {
        var patternProjectData = ke.PatternProject;

        // The host is found by the unflagged key, while the usage check and the view-model lookup
        // below use the full key. Without a host no dialog is shown and false is returned.
        var originalHost = patternProjectData.ModuleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey);
        if (originalHost is null) return false;

        var keCollectionVM = Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel;
        // Matches on the full Key, so the entry must carry the same flags as ke.Key;
        // FirstOrDefault yields null when no entry matches.
        var knittingElementDataViewModel = keCollectionVM.Collection.FirstOrDefault(d => d.Key == ke.Key);

        //determine variables
        var keHasBeenRegardedAsTechnicInThisPatternPreviously = patternProjectData.UsedInformation.IsModuleUsed(ke.Key);
        // Of this comparison, found by the unflagged key, only
        // StateCompareResult.IsOnlyCommentChanged is read, for the shortcut below.
        var compareResultC = patternProjectData.ModuleCollectionInEditMode.CompareModuleInEditMode(ke.Key.UnFlaggedKey);
        var metaDataC = ke.MetaData;

        // This shortcut saves a comment-only change of a module that is neither firmware nor from
        // the database, before usage, validity, isDBItemUpdate or the mode are looked at. The null
        // check on MetaData covers only this test; the branches below read ke.MetaData directly.
        if (metaDataC != null && !metaDataC.IsFirmware && !metaDataC.IsFromDb && compareResultC.StateCompareResult.IsOnlyCommentChanged)
        {
            SaveToOrigin();
            return true;
        }

        // For a module the pattern already uses, a negative ValidOfVersion counts as invalid and
        // any other value counts as valid. For example, ValidOfVersion 0 takes the valid path.
        if (keHasBeenRegardedAsTechnicInThisPatternPreviously)
        {
            // For an invalid module, a database item update ends silently with false. Every other
            // route out of this block offers no Save or Replace.
            if (ke.MetaData.ValidOfVersion < 0)
            {
                //is not valid
                if (isDBItemUpdate) return false;
                // Under EditAndContinue only a warning with an OK button appears, and nothing is
                // passed on.
                if (workingMode == ApplyMode.EditAndContinue)
                {
                    var cap = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString();
                    var title = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
                    PhxMessageBox.Show(cap, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return false;
                }

                // Outside EditAndContinue the invalid module can only be thrown out or copied;
                // Cancel returns false.
                var mm = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                var a = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
                var msg = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString();
                var im = System.Windows.MessageBoxImage.Question;
                // Show returns the label text of the pressed button. The choice is therefore found
                // by comparing against the same translated strings that built the button array.
                var r = mm.Show(a, msg, im, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
                // A null or empty result is handled like the Cancel label and returns false before
                // the switch. The default case catches any other unmatched text.
                if (r is null or "" || r == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

                switch (r)
                {
                    // Cases are tested in order, so if two labels translated to the same text the
                    // earlier case would win.
                    case { } when r == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString():
                        ThrowOutForm();
                        return true;
                    case { } when r == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString():
                        CreateCopyOfForm();
                        return true;
                    default:
                        return false;
                }
            }

            //is valid
            if (isDBItemUpdate)
            {
                // A valid, already used module in a database item update is saved without asking.
                SaveToOrigin();
                return true;
            }

            // For a form module, EditAndContinue saves at once. ApplyJacquardModule asks Replace
            // or Cancel at this point instead.
            if (workingMode == ApplyMode.EditAndContinue)
            {
                SaveToOrigin();
                return true;
            }

            // This dialog gives the full choice for a valid, used module: Replace leads to
            // SaveChanges, Throw to Cancel, Copy to Copy, and the Cancel button returns false.
            var mmm = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
            var aa = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
            var msgg = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString();
            var im2 = System.Windows.MessageBoxImage.Question;
            var r2 = mmm.Show(aa, msgg, im2, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
            if (r2 is null or "" || r2 == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

            switch (r2)
            {
                case { } when r2 == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString():
                    SaveToOrigin();
                    return true;
                case { } when r2 == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString():
                    ThrowOutForm();
                    return true;
                case { } when r2 == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString():
                    CreateCopyOfForm();
                    return true;
                default:
                    return false;
            }
        }

        //not technic yet in this pattern project?
        if (isDBItemUpdate)
        {
            // A module not yet used in this pattern is saved during a database item update
            // regardless of ValidOfVersion.
            SaveToOrigin();
            return true;
        }

        // For an unused module under EditAndContinue, only a positive ValidOfVersion saves without
        // a prompt; zero and negative values lead to the Save or Cancel query. For example,
        // ValidOfVersion 0 passes as valid in the used branch above but triggers this query here.
        if (workingMode == ApplyMode.EditAndContinue)
        {
            if (ke.MetaData.ValidOfVersion > 0)
            {
                SaveToOrigin();
                return true;
            }

            var mm = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
            var a = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
            // string.Format inserts ke.MetaData.Name into the translated query text as its first
            // argument.
            var msg = string.Format(TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ke.MetaData.Name);
            var im = System.Windows.MessageBoxImage.Question;
            var r = mm.Show(a, msg, im, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
                TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
            if (r is null or "" || r == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

            switch (r)
            {
                case { } when r == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString():
                    SaveToOrigin();
                    return true;
                default:
                    return false;
            }
        }

        // The remaining case is an unused module, no database update and a mode other than
        // EditAndContinue. ValidOfVersion is not checked here, and Save, Throw, Copy and Cancel
        // are all offered.
        var m = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
        var o = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
        var omsg = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString();
        var oim = System.Windows.MessageBoxImage.Question;
        var s = m.Show(o, omsg, oim, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
            TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
        // As in the other dialogs, an empty result, null or the Cancel label returns false before
        // any action is taken.
        if (s is null or "" || s == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

        switch (s)
        {
            case { } when s == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString():
                SaveToOrigin();
                return true;
            case { } when s == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString():
                ThrowOutForm();
                return true;
            case { } when s == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString():
                CreateCopyOfForm();
                return true;
            default:
                return false;
        }

        // Save, throw and copy (declared in no file; written from their calls): the close dialog
        // results of OnHaveToCloseApplyDialogResult.
        void SaveToOrigin() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.SaveChanges, isDBItemUpdate, workingMode);

        // Throw is reported as CloseWindowResult.Cancel. The dialogs' own Cancel button never
        // reaches this function; it only makes the method return false.
        void ThrowOutForm() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Cancel, isDBItemUpdate, workingMode);

        // All three local functions capture originalHost, ke, isDBItemUpdate and workingMode from
        // the enclosing method and differ only in the CloseWindowResult passed.
        void CreateCopyOfForm() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode);
    }

    /// <summary>
    /// Follows the same decision tree as ApplyFormModule, except for a valid, already used module
    /// under EditAndContinue, where the user must confirm Replace before the save.
    /// </summary>
    private bool ApplyJacquardModule(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
    {
        var patternProjectData = ke.PatternProject;

        // The host is looked up by the unflagged key; a missing host ends the method with false
        // before any dialog.
        var originalHost = patternProjectData.ModuleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey);
        if (originalHost is null) return false;

        var keCollectionVM = Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel;
        var knittingElementDataViewModel = keCollectionVM.Collection.FirstOrDefault(d => d.Key == ke.Key);

        //determine variables
        var keHasBeenRegardedAsTechnicInThisPatternPreviously = patternProjectData.UsedInformation.IsModuleUsed(ke.Key);
        // Only IsOnlyCommentChanged of this comparison feeds the shortcut below.
        var compareResultC = patternProjectData.ModuleCollectionInEditMode.CompareModuleInEditMode(ke.Key.UnFlaggedKey);
        var metaDataC = ke.MetaData;

        // A comment-only change of a module that is neither firmware nor from the database is
        // saved silently, ahead of every other check. The MetaData null check applies to this test
        // alone.
        if (metaDataC != null && !metaDataC.IsFirmware && !metaDataC.IsFromDb && compareResultC.StateCompareResult.IsOnlyCommentChanged)
        {
            SaveToOrigin();
            return true;
        }

        if (keHasBeenRegardedAsTechnicInThisPatternPreviously)
        {
            // A negative ValidOfVersion marks an already used module invalid, and zero or above
            // counts as valid.
            if (ke.MetaData.ValidOfVersion < 0)
            {
                //is not valid
                if (isDBItemUpdate) return false;
                // An invalid module under EditAndContinue only gets an OK warning and a false
                // result; a database item update has already returned false silently.
                if (workingMode == ApplyMode.EditAndContinue)
                {
                    var cap = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString();
                    var title = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
                    PhxMessageBox.Show(cap, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return false;
                }

                // Outside EditAndContinue the invalid module can be thrown out or copied, but not
                // saved.
                var mm = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                var a = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
                var msg = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString();
                var im = System.Windows.MessageBoxImage.Question;
                var r = mm.Show(a, msg, im, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
                // A null or empty result and the Cancel label both return false before the switch.
                if (r is null or "" || r == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

                switch (r)
                {
                    case { } when r == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString():
                        ThrowOutForm();
                        return true;
                    case { } when r == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString():
                        CreateCopyOfForm();
                        return true;
                    default:
                        return false;
                }
            }

            //is valid
            if (isDBItemUpdate)
            {
                // A valid, used module in a database item update is saved without a prompt.
                SaveToOrigin();
                return true;
            }

            if (workingMode == ApplyMode.EditAndContinue)
            {
                // Unlike the form path, this asks before saving under EditAndContinue. Only
                // Replace and Cancel are offered, so Throw and Copy are not available in this
                // mode.
                var dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                var caption = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
                var message = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString();
                var image = System.Windows.MessageBoxImage.Question;
                var result = dialog.Show(caption, message, image, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
                // Anything but the Replace label returns false, whether through this check or the
                // default case below.
                if (result is null or "" || result == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

                switch (result)
                {
                    case { } when result == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString():
                        SaveToOrigin();
                        return true;
                    default:
                        return false;
                }
            }

            // This dialog gives the full choice for a valid, used module outside EditAndContinue:
            // Replace saves, Throw discards, Copy copies, and Cancel returns false.
            var mmm = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
            var aa = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
            var msgg = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString();
            var im2 = System.Windows.MessageBoxImage.Question;
            var r2 = mmm.Show(aa, msgg, im2, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
            if (r2 is null or "" || r2 == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

            switch (r2)
            {
                case { } when r2 == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString():
                    SaveToOrigin();
                    return true;
                case { } when r2 == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString():
                    ThrowOutForm();
                    return true;
                case { } when r2 == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString():
                    CreateCopyOfForm();
                    return true;
                default:
                    return false;
            }
        }

        //not technic yet in this pattern project?
        if (isDBItemUpdate)
        {
            // An unused module in a database item update is saved whatever its ValidOfVersion.
            SaveToOrigin();
            return true;
        }

        if (workingMode == ApplyMode.EditAndContinue)
        {
            // Only a positive ValidOfVersion saves silently here, so a value of 0 leads to the
            // query below just as a negative one does.
            if (ke.MetaData.ValidOfVersion > 0)
            {
                SaveToOrigin();
                return true;
            }

            var mm = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
            var a = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
            // The module's name is formatted into the translated text as the first argument.
            var msg = string.Format(TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ke.MetaData.Name);
            var im = System.Windows.MessageBoxImage.Question;
            var r = mm.Show(a, msg, im, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
                TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
            if (r is null or "" || r == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

            switch (r)
            {
                case { } when r == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString():
                    SaveToOrigin();
                    return true;
                default:
                    return false;
            }
        }

        // This covers an unused module, no database update and a mode other than EditAndContinue;
        // validity is not consulted before the four-way choice.
        var m = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
        var o = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
        var omsg = TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString();
        var oim = System.Windows.MessageBoxImage.Question;
        var s = m.Show(o, omsg, oim, new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
            TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });
        // Cancel, null or an empty result ends with false, and nothing is passed on.
        if (s is null or "" || s == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()) return false;

        switch (s)
        {
            case { } when s == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString():
                SaveToOrigin();
                return true;
            case { } when s == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString():
                ThrowOutForm();
                return true;
            case { } when s == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString():
                CreateCopyOfForm();
                return true;
            default:
                return false;
        }

        // Save, throw and copy (declared in no file; written from their calls): the close dialog
        // results of OnHaveToCloseApplyDialogResult.
        void SaveToOrigin() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.SaveChanges, isDBItemUpdate, workingMode);

        // The Throw choice is passed on as CloseWindowResult.Cancel; the dialog's Cancel button
        // never reaches this function.
        void ThrowOutForm() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Cancel, isDBItemUpdate, workingMode);

        // The Copy choice is passed on as CloseWindowResult.Copy, with the same captured host,
        // module, isDBItemUpdate and workingMode as the other two functions.
        void CreateCopyOfForm() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode);
    }
}
