/*
 * Decides what happens to an edited module or module arrangement when its editor applies or
 * closes. Depending on the item's state, the code updates it at once, asks the user through a
 * multiple-choice dialog, or refuses. Both methods use the same decision tree, driven by four
 * things: whether only the comment changed on a non-firmware, non-database item; whether the
 * project uses the item; the sign of its ValidOfVersion; and the isDBItemUpdate flag and
 * ApplyMode. A module's actions go to OnHaveToCloseApplyDialogResult with a CloseWindowResult. An
 * arrangement's actions work directly on its project and edit-mode collections. True means an
 * action was carried out; false means the user cancelled or the apply was refused.
 */
using System.Linq;
using System.Windows;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Translation;

namespace Phx.Components.Business;

internal partial class KeEditorCloseApply : IKeEditorCloseApply
{
    /// <summary>
    /// Applies the edited module to the pattern project.
    /// </summary>
    /// <param name="ke">The ke.</param>
    /// <param name="isDBItemUpdate">if set to <c>true</c> [is database item update].</param>
    /// <param name="workingMode">The working mode.</param>
    private bool ApplyJacquardNetEndNetTransferModule(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
    {
        // The pattern project comes from the edited module itself, so every later lookup works on
        // the project that owns this module.
        var patternProjectData = ke.PatternProject;

        // The host is looked up by the unflagged key. The host is later passed to each of the
        // three actions, so without it no action can be carried out.
        var originalHost = patternProjectData.ModuleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey);

        // When the module has no region host in the project, nothing is applied and no dialog is
        // shown.
        if (originalHost == null)
        {
            return false;
        }

        // Gets the view model of the project and then the view model of its module collection.
        var patternProjectDataViewModel = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData);
        var moduleCollectionViewModel = patternProjectDataViewModel.ModuleCollectionViewModel;

        // Searches the module collection view model for an entry equal to the edited module;
        // FirstOrDefault gives null when none matches.
        var knittingElementDataViewModel = moduleCollectionViewModel.Collection.FirstOrDefault(x => x.Equals(ke));
        // The usage check takes the key as it is, while the host lookup and the edit-mode
        // comparison take the unflagged key.
        var isModuleUsed = patternProjectData.UsedInformation.IsModuleUsed(ke.Key);
        // Compares the module in edit mode with its stored state. The result tells whether only
        // the comment differs.
        var moduleCompareResult = patternProjectData.ModuleCollectionInEditMode.CompareModuleInEditMode(ke.Key.UnFlaggedKey);
        var meta = ke.MetaData;

        // A comment-only change is what allows the quick path below to skip every prompt.
        var isOnlyComment = moduleCompareResult.StateCompareResult.IsOnlyCommentChanged;

        // The property patterns also require meta to be non-null. So null metadata, firmware items
        // and database items never take this shortcut, even when only the comment changed.
        if ((meta is { IsFirmware: false }) && (meta is { IsFromDb: false }) && isOnlyComment)
        {
            // Comment-only edits of local items are applied at once, whatever the usage, version
            // or working mode.
            UpdateModule();
            return true;
        }

        // First branch: no part of the project uses the module, so changing it in place affects
        // nothing else.
        if (isModuleUsed == false)
        {
            // An unused module is updated without a prompt during a database item update, before
            // the working mode is even looked at.
            if (isDBItemUpdate)
            {
                UpdateModule();
                return true;
            }

            // In EditAndContinue mode the outcome depends on ValidOfVersion. A value above zero
            // updates at once. A value of zero or below, for example 0, falls through to a
            // Save/Cancel question.
            if (workingMode == ApplyMode.EditAndContinue)
            {
                // Only a strictly positive value skips the question. A version of 0 is treated
                // like a negative one here.
                if (ke.MetaData.ValidOfVersion > 0)
                {
                    UpdateModule();
                    return true;
                }

                // The query text is formatted with the module's name. Only Save and Cancel are
                // offered, so throw and copy cannot be chosen while editing continues.
                string showResult =
                    DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                        .Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            string.Format(TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ke.MetaData.Name),
                            MessageBoxImage.Question,
                            [TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(), TranslationManager.Translation["CancelDiaButtonIconName"].ToString()]);

                // A null or empty answer counts as Cancel, just like the Cancel label itself. This
                // is checked before any other label is compared.
                if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                {
                    return false;
                }

                // Answers are matched by comparing with the same translated labels that were
                // passed to the dialog, so labels and comparisons must use the same translation
                // keys.
                if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                {
                    UpdateModule();
                    return true;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else
            {
                // When the module is unused and the editor is closing, the user may save, throw,
                // copy or cancel.
                string showResult =
                    DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                        .Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString(),
                            MessageBoxImage.Question,
                            [
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                TranslationManager.Translation["CancelDiaButtonIconName"].ToString()
                            ]);

                // As in the other prompts, an empty answer or the Cancel label returns false, and
                // the module is left as it is.
                if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                {
                    return false;
                }

                // Save updates the module under its original host.
                if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                {
                    UpdateModule();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    // Throw passes CloseWindowResult.Cancel to the close handler.
                    ThrowKe();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // Copy passes CloseWindowResult.Copy to the close handler.
                    CopyKe();
                    return true;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }
        else
        {
            // Second branch: the module is in use. Here only a negative ValidOfVersion blocks
            // saving. A version of 0 goes to the else branch below and can be updated.
            if (ke.MetaData.ValidOfVersion < 0)
            {
                // A used module with a negative version is never written during a database item
                // update. False is returned without a prompt.
                if (isDBItemUpdate)
                {
                    return false;
                }

                // In EditAndContinue mode the user only sees an OK warning, and the apply fails.
                // No throw or copy is offered.
                if (workingMode == ApplyMode.EditAndContinue)
                {
                    // PhxMessageBox takes its text before its caption, while the multiple-choice
                    // dialog takes its caption first.
                    PhxMessageBox.Show(
                      TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString(),
                      TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                      MessageBoxButton.OK,
                      MessageBoxImage.Exclamation);

                    return false;
                }
                else
                {
                    // On closing, Save is left out of the choices, so a used module with a
                    // negative version can only be thrown, copied or kept open by cancelling.
                    string showResult =
                        DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                            .Show(
                                TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                                TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString(),
                                MessageBoxImage.Question,
                                [
                  TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                  TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                  TranslationManager.Translation["CancelDiaButtonIconName"].ToString()
                                ]);

                    // Cancel and empty answers return false, so the editor's close is not
                    // confirmed.
                    if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                    {
                        return false;
                    }

                    if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                    {
                        // Throw goes to the close handler with CloseWindowResult.Cancel.
                        ThrowKe();
                        return true;
                    }
                    else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                    {
                        // Copy goes to the close handler with CloseWindowResult.Copy.
                        CopyKe();
                        return true;
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
            }
            else
            {
                // The module is used and its version is zero or above. A database item update
                // replaces it without asking.
                if (isDBItemUpdate)
                {
                    UpdateModule();
                    return true;
                }

                // With editing going on, a used module with a version of zero or above is also
                // updated silently.
                if (workingMode == ApplyMode.EditAndContinue)
                {
                    UpdateModule();
                    return true;
                }

                // Only a close outside a database update reaches this prompt. Replace takes Save's
                // place, because the module is in use elsewhere.
                string showResult =
                    DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                        .Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString(),
                            MessageBoxImage.Question,
                            [
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
            TranslationManager.Translation["CancelDiaButtonIconName"].ToString()
                            ]);

                // An empty or Cancel answer keeps the module as it is and returns false.
                if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                {
                    return false;
                }

                // Replace calls the same update as Save does in the unused branch.
                if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString())
                {
                    UpdateModule();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    // Throw goes to the close handler with CloseWindowResult.Cancel.
                    ThrowKe();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // Copy goes to the close handler with CloseWindowResult.Copy.
                    CopyKe();
                    return true;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        // Save, throw and copy: that version wrote the module's metadata into its module
        // collection (SetModule, RegionHosts, RefreshFromPatternProjectData); here they are the close
        // dialog results of OnHaveToCloseApplyDialogResult.
        void UpdateModule() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.SaveChanges, isDBItemUpdate, workingMode);

        // All three helpers capture originalHost, ke, isDBItemUpdate and workingMode from the
        // enclosing method. They differ only in the CloseWindowResult they pass: SaveChanges,
        // Cancel or Copy.
        void ThrowKe() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Cancel, isDBItemUpdate, workingMode);

        // Copy shares host and flags with UpdateModule and ThrowKe; only the CloseWindowResult
        // differs.
        void CopyKe() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode);

        // other version:
        // // Writes the edited metadata back under the original region hosts, so the module stays
        // // placed where it was.
        // void UpdateModule()
        // {
        //     patternProjectData.ModuleCollection.SetModule(ke.MetaData, originalHost.RegionHosts);
        //     knittingElementDataViewModel?.RefreshFromPatternProjectData(true, default);
        // }
        // void ThrowKe()
        // {
        //     // Throw keeps the edited version apart as a clone under a new free name derived from
        //     // the old one, so the module already in use keeps its data.
        //     var newModule = (IModule)ke.MetaData.Clone();
        //     string oldName = newModule.Name;
        //     newModule.Name = patternProjectData.ModuleCollection.GetFreeKeyNameForDerivedName(oldName);
        //     // The new module is registered with no region hosts first. It is then placed at a
        //     // single node location found from the original hosts and its own ring setup.
        //     patternProjectData.ModuleCollection.SetModule(newModule, null);
        //     // Only the node location output is used; the other two outputs are discarded.
        //     patternProjectData.ModuleCollection.GetMinumumIntersectingRange(
        //       originalHost.RegionHosts,
        //       newModule.RingSetup,
        //       newModule.RingSetup,
        //       false,
        //       out Key16 nodeLocation,
        //       out _,
        //       out _);
        //     patternProjectData.ModuleCollection.SetModuleAtKey(newModule.Key, nodeLocation);
        //     knittingElementDataViewModel?.RefreshFromPatternProjectData(true, default);
        // }
        // void CopyKe()
        // {
        //     // Copy clones the metadata without renaming it and sets it under the original region
        //     // hosts. The name stays as it was, unlike in ThrowKe.
        //     var newModule = (IModule)ke.MetaData.Clone();
        //     patternProjectData.ModuleCollection.SetModule(newModule, originalHost.RegionHosts);
        //     knittingElementDataViewModel?.RefreshFromPatternProjectData(true, default);
        // }
    }

    /// <summary>
    /// Sets the module arrangement.
    /// </summary>
    /// <param name="ma">The ma.</param>
    /// <param name="isDBItemUpdate">if set to <c>true</c> [is database item update].</param>
    /// <param name="workingMode">The working mode.</param>
    private bool ApplyModuleArrangement(IModuleArrangementData ma, bool isDBItemUpdate, ApplyMode workingMode)
    {
        // As with modules, the owning project comes from the edited arrangement.
        var patternProjectData = ma.PatternProject;
        // The stored arrangement is looked up by the key as it is. Unlike the module path, no
        // unflagged key is used.
        var originalMa = patternProjectData.ModuleArrangementCollection.GetModuleArrangement(ma.Key);

        // If the project has no stored arrangement under this key, nothing is applied and no
        // dialog is shown.
        if (originalMa == null)
        {
            return false;
        }

        // Gets the project view model and then its module arrangement collection view model.
        var patternProjectDataViewModel = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData);
        var moduleArrangementCollectionViewModel = patternProjectDataViewModel.ModuleArrangementCollectionViewModel;

        // The view model entry is matched by key equality, not by Equals on the data object. It is
        // null when no entry matches.
        var moduleArrangeElementDataViewModel = moduleArrangementCollectionViewModel.Collection.FirstOrDefault(x => x.Key == ma.Key);
        // The usage check decides between the unused branch below and the used branch further
        // down.
        var isModuleArrangementUsed = patternProjectData.UsedInformation.IsModuleArrangementUsed(ma.Key);
        // The arrangement comparison returns a state result directly, so IsOnlyCommentChanged is
        // read from it without a StateCompareResult step.
        var moduleArrangeElementCompareResult = patternProjectData.ModuleArrangementCollectionInEditMode.CompareStateInEditMode(ma.Key);
        var metaData = ma.MetaData;
        var isOnlyComment = moduleArrangeElementCompareResult.IsOnlyCommentChanged;

        // The patterns also fail for null metadata, so only existing local, non-firmware
        // arrangements take this prompt-free path.
        if ((metaData is { IsFirmware: false }) && (metaData is { IsFromDb: false }) && isOnlyComment)
        {
            UpdateModuleArrange();
            return true;
        }

        // First branch: no part of the project uses the arrangement.
        if (isModuleArrangementUsed == false)
        {
            // During a database item update an unused arrangement is replaced at once.
            if (isDBItemUpdate)
            {
                UpdateModuleArrange();
                return true;
            }

            // In EditAndContinue mode a positive ValidOfVersion, for example 1, saves at once. A
            // value of 0 or below asks Save/Cancel.
            if (workingMode == ApplyMode.EditAndContinue)
            {
                if (ma.MetaData.ValidOfVersion > 0)
                {
                    UpdateModuleArrange();
                    return true;
                }

                // The query is formatted with the arrangement's name and reuses the module prompt
                // texts.
                string showResult =
                    DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                        .Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            string.Format(TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ma.MetaData.Name),
                            MessageBoxImage.Question,
                            [TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(), TranslationManager.Translation["CancelDiaButtonIconName"].ToString()]);

                // An empty or Cancel answer returns false, so the edit-mode state stays in place.
                if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                {
                    return false;
                }

                // Save replaces the stored arrangement. In EditAndContinue mode the edit-mode
                // entry is kept.
                if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                {
                    UpdateModuleArrange();
                    return true;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else
            {
                // When closing, an unused arrangement can be saved, thrown, copied or kept open by
                // cancelling.
                string showResult =
                    DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                        .Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString(),
                            MessageBoxImage.Question,
                            [
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                TranslationManager.Translation["CancelDiaButtonIconName"].ToString()
                            ]);

                // Cancel or an empty answer returns false before any other label is compared.
                if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                {
                    return false;
                }

                if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                {
                    // Save replaces the stored arrangement and, because the editor is closing,
                    // also removes the edit-mode entry.
                    UpdateModuleArrange();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    // Throw only drops the edit-mode state. The stored arrangement is left
                    // untouched.
                    ThrowMa();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // Copy drops the edit-mode state and adds the edited data under a new name.
                    CopyMa();
                    return true;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }
        else
        {
            // Second branch: the arrangement is in use. A negative ValidOfVersion blocks replacing
            // it.
            if (ma.MetaData.ValidOfVersion < 0)
            {
                // A database item update of a used arrangement with a negative version returns
                // false without a prompt.
                if (isDBItemUpdate)
                {
                    return false;
                }

                // While editing goes on, only an OK warning is shown, and the apply is refused.
                if (workingMode == ApplyMode.EditAndContinue)
                {
                    PhxMessageBox.Show(
                      TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString(),
                      TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                      MessageBoxButton.OK,
                      MessageBoxImage.Exclamation);

                    return false;
                }
                else
                {
                    // On closing, only Throw, Copy and Cancel are offered. Save is left out
                    // because the version is negative.
                    string showResult =
                        DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                            .Show(
                                TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                                TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString(),
                                MessageBoxImage.Question,
                                [
                  TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                  TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                  TranslationManager.Translation["CancelDiaButtonIconName"].ToString()
                                ]);

                    // Cancel or an empty answer leaves both collections unchanged.
                    if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                    {
                        return false;
                    }

                    if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                    {
                        // Throw discards the edit-mode state.
                        ThrowMa();
                        return true;
                    }
                    else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                    {
                        // Copy turns the edits into a new arrangement.
                        CopyMa();
                        return true;
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
            }
            else
            {
                // The arrangement is used and its version is zero or above. A database item update
                // replaces it silently.
                if (isDBItemUpdate)
                {
                    UpdateModuleArrange();
                    return true;
                }

                // With editing going on, the arrangement is replaced without a prompt and stays in
                // edit mode.
                if (workingMode == ApplyMode.EditAndContinue)
                {
                    UpdateModuleArrange();
                    return true;
                }

                // Closing a used, valid arrangement outside a database update asks Replace, Throw,
                // Copy or Cancel.
                string showResult =
                    DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>()
                        .Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString(),
                            MessageBoxImage.Question,
                            [
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
            TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
            TranslationManager.Translation["CancelDiaButtonIconName"].ToString()
                            ]);

                // Cancel or an empty answer returns false.
                if (string.IsNullOrEmpty(showResult) || (showResult == TranslationManager.Translation["CancelDiaButtonIconName"].ToString()))
                {
                    return false;
                }

                if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString())
                {
                    // Replace takes the same path as Save.
                    UpdateModuleArrange();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    // Throw drops the edit-mode entry only.
                    ThrowMa();
                    return true;
                }
                else if (showResult == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // Copy drops the edit-mode entry and stores a renamed clone.
                    CopyMa();
                    return true;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        // Save, throw and copy of the edited arrangement: that version wrote the metadata into
        // its collection (SetModuleArrangement, RefreshFromPatternProjectData). Save replaces the
        // stored arrangement and, unless editing goes on, leaves edit mode; throw only leaves edit
        // mode; copy leaves edit mode and adds the edited state as a new arrangement.
        void UpdateModuleArrange()
        {
            // isDBItemUpdate is passed on, so the replacement can tell a database item update from
            // an edit by the user.
            ReplaceModuleArrangementInProject(ma, isDBItemUpdate);
            // The entry is removed only after the replacement, so the data is written before its
            // edit-mode state goes away. In EditAndContinue mode the entry stays, so the editor
            // keeps working on it.
            if (workingMode != ApplyMode.EditAndContinue)
            {
                // Removing the entry by key ends edit mode for this arrangement.
                patternProjectData.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);
            }
        }

        // Throw never touches the stored arrangement. It only discards the pending edits.
        void ThrowMa() => patternProjectData.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);

        // The edit-mode entry is removed first. The clone is taken from ma, which still holds the
        // edited data, so the edits live on only in the copy.
        void CopyMa()
        {
            patternProjectData.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);
            // The copy is made before its key and name are changed, so ma keeps its own key and
            // name.
            IModuleArrangementData copy = ma.PhxClone();
            // The key is reset to Key16.Empty, so the copy does not carry the key of the stored
            // arrangement.
            copy.Key = Key16.Empty;
            // The translated copy suffix is appended to the existing name. For example, a name "A"
            // becomes "A" followed by that suffix.
            copy.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();
            // ChangeIdentity(true) is called after the key and name are set and before the copy
            // goes to the localizer.
            copy.ChangeIdentity(true);
            // The localizer gets the copy and the project's arrangement collection; its out result
            // is discarded.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeModuleArrangement(copy, patternProjectData.ModuleArrangementCollection, out _);
        }

        // other version:
        // void UpdateModuleArrange()
        // {
        //     patternProjectData.ModuleArrangementCollection.SetModuleArrangement(ma.MetaData);
        //     moduleArrangeElementDataViewModel?.RefreshFromPatternProjectData(true, default);
        // }
        // // Unlike ThrowKe, this does not rename the clone or place it anew; it sets the cloned
        // // metadata just as UpdateModuleArrange does.
        // void ThrowMa()
        // {
        //     var newModuleArrange = (IModuleArrangement)ma.MetaData.Clone();
        //     patternProjectData.ModuleArrangementCollection.SetModuleArrangement(newModuleArrange);
        //     moduleArrangeElementDataViewModel?.RefreshFromPatternProjectData(true, default);
        // }
        // void CopyMa()
        // {
        //     var newModuleArrange = (IModuleArrangement)ma.MetaData.Clone();
        //     // The modules are listed into a separate list first, because RemoveAllModule changes
        //     // the arrangement while it is being enumerated.
        //     foreach (string moduleName in newModuleArrange.AllModules.ToList())
        //     {
        //         // Module names that the project's module collection does not contain are removed
        //         // from the copy, so the stored arrangement refers only to modules the project has.
        //         if (!patternProjectData.ModuleCollection.Contains(moduleName))
        //         {
        //             newModuleArrange.RemoveAllModule(moduleName);
        //         }
        //     }
        //     patternProjectData.ModuleArrangementCollection.SetModuleArrangement(newModuleArrange);
        //     moduleArrangeElementDataViewModel?.RefreshFromPatternProjectData(true, default);
        // }
    }
}
