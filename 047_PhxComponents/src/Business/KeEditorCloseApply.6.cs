/*
 * Decides how an item edited in its own editor goes back into its pattern project when the editor
 * is closed or applied. Each public Apply overload first gives the item to a checker and runs
 * Check(true), then hands off to a routine for that kind of item. For technic modules, that
 * routine weighs five things: comment-only edits, whether the project uses the module, its
 * ValidOfVersion, the DB-update flag and the working mode. It may then ask the user to save,
 * replace, discard, copy or cancel, and each chosen outcome goes through
 * OnHaveToCloseApplyDialogResult with the module's original region host. The two static Replace
 * helpers clone the project's current entry, change the edited item's identity unless it is a DB
 * update, and swap the edited item into the project collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Technic;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Translation;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.Business;

internal partial class KeEditorCloseApply : IKeEditorCloseApply
{
    /// <summary>
    /// Walks a decision tree whose first split is whether the project uses the module. It returns
    /// true once an outcome (save, discard or copy) has been passed on through one of the local
    /// functions below. It returns false when there is no host, when the user cancels, or when a
    /// used module with a negative ValidOfVersion cannot be applied without the user.
    /// </summary>
    private bool ApplyTechnicModule(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
    {
        var patternProjectData = ke.PatternProject;
        // The host is looked up by the unflagged key, because the edited module's key may carry
        // flags. With no host there is nothing to write back to, so no dialog is shown and false
        // is returned.
        var originalHost = patternProjectData.ModuleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey);
        if (originalHost == null)
        {
            return false;
        }

        var moduleCollectionViewModel =  Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel;
        var knittingElementDataViewModel = moduleCollectionViewModel.Collection.FirstOrDefault(_ => _.Key == ke.Key) /* other version: _.IdentityViewModel.IdentityData == ke */;
        var usedKe = patternProjectData.UsedInformation.IsModuleUsed(ke.Key);
        // Compares the edit copy with the project's module under the same unflagged key; only its
        // comment-only flag is read here.
        var compareResult = patternProjectData.ModuleCollectionInEditMode.CompareModuleInEditMode(ke.Key.UnFlaggedKey);
        // A local module (neither firmware nor from the DB) whose only change is its comment is
        // saved straight away. This happens before the used and validity checks, so no dialog
        // appears even for a used or invalid module.
        if(ke.MetaData is { IsFirmware: false, IsFromDb: false } && compareResult.StateCompareResult.IsOnlyCommentChanged)
        {
            ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
            return true;
        }

        // Unused module: replacing it affects nothing else in the project, so the offered choices
        // centre on Save.
        if (!usedKe)
        {
            // A DB item update of an unused module is saved without asking in either working mode.
            if (isDBItemUpdate)
            {
                ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
                return true;
            }

            // In EditAndContinue a positive ValidOfVersion saves silently. A ValidOfVersion of 0
            // or below falls through to a Save or Cancel query, which names the module.
            if (workingMode == ApplyMode.EditAndContinue)
            {
                //Module can not saved because of technic errors!
                if (ke.MetaData.ValidOfVersion > 0)
                {
                    ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
                    return true;
                }

                // The dialog returns the caption of the pressed button, so every branch below
                // matches against the same translated strings passed in here. A caption that
                // matches no branch ends in false.
                var selection = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>().Show(
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]
                        .ToString(),
                    string.Format(
                        TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"]
                            .ToString(),
                        ke.MetaData.Name),
                    MessageBoxImage.Question,
                    new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });

                // A null or empty result (no button chosen) is handled like Cancel, so nothing is
                // applied.
                if (string.IsNullOrEmpty(selection) || selection ==
                    TranslationManager.Translation["CancelDiaButtonIconName"]
                        .ToString())
                {
                    return false;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"]
                        .ToString())
                {
                    ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
                    return true;
                }

                return false;
            }
            else
            {
                //Piece must be saved because it is not used
                var selection = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>().Show(
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]
                        .ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"]
                        .ToString(),
                    MessageBoxImage.Question,
                    new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });

                // Unused module when closing: the choices are Save, Discard, Copy and Cancel, with
                // null or empty again counting as Cancel.
                if (string.IsNullOrEmpty(selection) ||
                    selection == TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                {
                    ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
                    return true;
                }

                // Discard drops the edit copy. The editor closes and the project keeps its previous
                // state.
                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    ThrowChanges();
                    return true;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // Copy is passed on as CloseWindowResult.Copy; what the copy becomes is
                    // decided by OnHaveToCloseApplyDialogResult.
                    CopyToNew(); // other version: knittingElementDataViewModel.GetProperty<IModuleData, IHasAddIn>().AddInMenu.Duplicate.Execute(null);
                    return true;
                }

                return false;
            }
        }
        else
        {
            // Used module with a negative ValidOfVersion: it may not replace the module the
            // project uses. A DB update gives up silently, EditAndContinue shows a warning and
            // returns false, and closing offers only Discard, Copy or Cancel.
            if (ke.MetaData.ValidOfVersion < 0)
            {
                if (isDBItemUpdate)
                {
                    return false;
                }

                if (workingMode == ApplyMode.EditAndContinue)
                {
                    PhxMessageBox.Show(TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"]
                            .ToString(),
                        TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]
                            .ToString(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }

                // No Save or Replace button is offered here, so an invalid used module can leave
                // the editor only by being discarded or copied.
                var selection = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>().Show(
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]
                        .ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"]
                        .ToString(),
                    MessageBoxImage.Question,
                    new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });

                if (string.IsNullOrEmpty(selection) ||
                    selection == TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    ThrowChanges();
                    return true;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    CopyToNew(); // other version: knittingElementDataViewModel.GetProperty<IModuleData, IHasAddIn>().AddInMenu.Duplicate.Execute(null);
                    return true;
                }

                return false;
            }

            //Modul muss gespeichert werden
            if (isDBItemUpdate)
            {
                // Used module with ValidOfVersion of 0 or more, under a DB item update: saved
                // without a dialog.
                ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
                return true;
            }

            // In EditAndContinue a valid used module is saved and true is returned without a
            // question, so the editor stays open on the applied state.
            if (workingMode == ApplyMode.EditAndContinue)
            {
                ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);

                if (false /* other version: ke.PatternProject.ProjectKind == PatternProjectKind.Firmware ||
                    ke.PatternProject.ProjectKind == PatternProjectKind.DevelopmentLibrary */)
                {
                    PhxMessageBox.Show(
                        TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicInvalidOnClosing"].ToString(),
                        TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                }

                return true;
            }
            else
            {
                // When closing a valid used module, the first choice is labelled Replace, not
                // Save, since the project already uses it. Replace still leads to
                // CloseWindowResult.SaveChanges.
                var selection = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>().Show(
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]
                        .ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"]
                        .ToString(),
                    MessageBoxImage.Question,
                    new[] { TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                    TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                    TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });

                if (string.IsNullOrEmpty(selection) ||
                    selection == TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString())
                {
                    ApplyChanges(); // other version: ke.PhxClone(knittingElementDataViewModel);
                    if (false /* other version: ke.PatternProject.ProjectKind == PatternProjectKind.Firmware ||
                        ke.PatternProject.ProjectKind == PatternProjectKind.DevelopmentLibrary */)
                    {
                        PhxMessageBox.Show(
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicInvalidOnClosing"].ToString(),
                            TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);

                    }

                    return true;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    ThrowChanges();
                    return true;
                }

                if (selection == TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    CopyToNew(); // other version: knittingElementDataViewModel.GetProperty<IModuleData, IHasAddIn>().AddInMenu.Duplicate.Execute(null);
                    return true;
                }

                return false;
            }
        }

        // Save, throw and copy (declared in no file here; that version saved through the view
        // model): the close dialog results of OnHaveToCloseApplyDialogResult.
        void ApplyChanges() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.SaveChanges, isDBItemUpdate, workingMode);

        // The three local functions capture originalHost, ke, isDBItemUpdate and workingMode, so
        // every branch passes the same context and only the CloseWindowResult differs.
        void ThrowChanges() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Cancel, isDBItemUpdate, workingMode);

        void CopyToNew() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode);
    }

    /// <inheritdoc />
    public bool Apply(
        IModuleData ke,
        bool isDBItemUpdate,
        ApplyMode workingMode = ApplyMode.CloseAndApply)
    {
        // The checker is given the module and run with Check(true) before the switch, so whichever
        // routine is chosen works on a module that has just been checked.
        var keEditorCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
        keEditorCheck.Module = ke;
        keEditorCheck.Check(true);

        // Dispatch by module type. TechnicModule and DesignTechnicModule share one routine, and
        // the six form module types share ApplyFormModule. Any type not listed returns false
        // without applying anything.
        switch (ke.ModuleType)
        {
            case ModuleTypes.DrawingModule:
                return ApplyDrawingModule(ke, isDBItemUpdate, workingMode);
            // other version: case ModuleTypes.JacquardNetEndNetTransfer:
            //     return ApplyJacquardNetEndNetTransferModule(ke, isDBItemUpdate, workingMode);
            case ModuleTypes.StartElement:
                return ApplyStartModule(ke, isDBItemUpdate, workingMode);
            case ModuleTypes.TechnicModule: // other version: ModuleTypes.Technic
            case ModuleTypes.DesignTechnicModule:
                return ApplyTechnicModule(ke, isDBItemUpdate, workingMode);
            // other version: WidthIncreaseSingle, WidthIncreaseStart, WidthIncreaseEnd,
            // WidthReductionSingle, WidthReductionStart, WidthReductionEnd (this version's form modules)
            case ModuleTypes.WideningFormModule:
            case ModuleTypes.MultiWideningFormModule:
            case ModuleTypes.NarrowingFormModule:
            case ModuleTypes.MultiNarrowingFormModule:
            case ModuleTypes.BindOffFormModule:
            case ModuleTypes.TechnicFormModule:
                return ApplyFormModule(ke, isDBItemUpdate, workingMode);
            case ModuleTypes.JacquardElement:
                return ApplyJacquardModule(ke, isDBItemUpdate, workingMode);
            default:
                return false;
        }
    }

    /// <inheritdoc />
    public bool Apply(
        IColorArrangementData ca,
        bool isDBItemUpdate,
        ApplyMode workingMode = ApplyMode.CloseAndApply)
    {
        // Same order as the module overload: give the item to its checker, run Check(true), then
        // apply. There is no type switch, since a color arrangement has a single apply routine.
        var colorArrangementChecker = DependencyInjectionFactory.GetInstance<ICACheck>();
        colorArrangementChecker.ColorArrangement = ca;
        colorArrangementChecker.Check(true);
        return ApplyColorArrangement(ca, isDBItemUpdate, workingMode);
    }

    /// <inheritdoc />
    public bool Apply(
        IModuleArrangementData ka,
        bool isDBItemUpdate,
        ApplyMode workingMode = ApplyMode.CloseAndApply)
    {
        // The module arrangement goes through its own checker first, then straight to
        // ApplyModuleArrangement with the same flag and mode.
        var moduleArrangementCheck = DependencyInjectionFactory.GetInstance<IMACheck>();
        moduleArrangementCheck.ModuleArrangement = ka;
        moduleArrangementCheck.Check(true);
        return ApplyModuleArrangement(ka, isDBItemUpdate, workingMode);
    }

    /// <inheritdoc />
    public bool Apply(
        IPatternElementData pe,
        bool isDBItemUpdate,
        ApplyMode workingMode = ApplyMode.CloseAndApply)
    {
        // The pattern element checker runs before ApplyPatternElement, which receives the caller's
        // arguments unchanged.
        var peCheck = DependencyInjectionFactory.GetInstance<IPECheck>();
        peCheck.PatternElement = pe;
        peCheck.Check(true);
        return ApplyPatternElement(pe, isDBItemUpdate, workingMode);
    }

    /// <summary>
    /// Puts an edited color arrangement in place of the project's entry with the same key. If the
    /// project has no entry for that key, or the entry's clone has no StateData, nothing is
    /// replaced.
    /// </summary>
    private static void ReplaceColorArrangementInProject(
        IColorArrangementData newCa,
        bool isDBItemUpdate)
    {
        var newProject = newCa.PatternProject;
        // The project's entry is cloned before the replacement below, so its metadata still
        // describes the arrangement being replaced.
        var newClone = newProject.ColorArrangementCollection.GetColorArrangement(newCa.Key)?.PhxClone();
        if (newClone?.StateData != null)
        {
            if (!isDBItemUpdate)
            {
                // The identity change depends on where the replaced entry came from, not on the
                // edited item. Firmware or DB entries lead to ChangeIdentity(true); local entries
                // lead to ChangeIdentityByLocalEdit. A DB item update keeps the identity
                // unchanged.
                if (newClone.MetaData.IsFirmware || newClone.MetaData.IsFromDb)
                {
                    newCa.ChangeIdentity(true);
                }
                else
                {
                    newCa.ChangeIdentityByLocalEdit();
                }
            }
            newProject.ColorArrangementCollection.ReplaceColorArrangement(newCa, isDBItemUpdate);
        }
    }
    
    /// <summary>
    /// Puts an edited knitting element in place of the project's module with the same unflagged
    /// key. When the project uses that module, it also hands the pre-replacement state to the
    /// helper, along with the set of module arrangement keys given as ignoreMAs (null by default).
    /// </summary>
    private static void ReplaceKnittingElementInProject(
        IModuleData newKe,
        bool isDBItemUpdate,
        HashSet<Key16?> ignoreMAs = null)
    {
        var newProject = newKe.PatternProject;
        // The clone is taken from the current host before ReplaceModule runs, so newClone and
        // newState keep the replaced module. With no host there is no clone, and the method
        // returns before changing anything.
        var newClone = newProject.ModuleCollection.GetModuleRegionHost(newKe.Key.UnFlaggedKey)?.Module.PhxClone();
        if (newClone == null)
            return;
        // A fresh region host is built around the clone, so the helper gets a host holding the old
        // module rather than the project's live host.
        var newHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
        newHost.Module = newClone;
        var newState = newClone.StateData;
        if (newState != null)
        {
            if (!isDBItemUpdate)
            {
                // Same identity rule as for color arrangements: firmware or DB origin gets a new
                // identity, local origin gets a local-edit identity, and DB updates keep theirs.
                if (newClone.MetaData.IsFirmware || newClone.MetaData.IsFromDb)
                {
                    newKe.ChangeIdentity(true);
                }
                else
                {
                    newKe.ChangeIdentityByLocalEdit();
                }
            }

            newProject.ModuleCollection.ReplaceModule(newKe, isDBItemUpdate);

            // An unused module needs no follow-up once it is replaced. Only a used one goes on to
            // the helper, which receives both the new module and the old state, host and clone.
            if (!newProject.UsedInformation.IsModuleUsed(newKe.Key.UnFlaggedKey))
            {
                return;
            }
            
            ReplaceKnittingElementInProjectHelper(
                newKe, newProject, newState, newHost, newClone, ignoreMAs);
        }
    }
}
