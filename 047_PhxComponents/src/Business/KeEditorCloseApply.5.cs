/*
 * Decides what happens to the edited copy of a pattern element or start module, held in the
 * project's edit-mode collections, when a knitting element editor closes or applies its edits.
 * Both methods climb the same ladder of checks: the stored item exists, the change is
 * comment-only, the item is used in the project, its ValidOfVersion, and for start modules also
 * changed needle action info. Each rung either acts at once, refuses, or shows a multiple choice
 * dialog, and the returned text is matched against the same translated button labels. Local
 * functions then save, throw or copy; true means the edit was handled, false that it was cancelled
 * or refused.
 */
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Translation;

namespace Phx.Components.Business;

internal partial class KeEditorCloseApply : IKeEditorCloseApply
{
    /// <summary>
    /// Returns true once the edited element pe has been saved, thrown or copied, and false when the
    /// user cancels, the stored element is missing or the change is refused. isDBItemUpdate skips
    /// every dialog: it saves where saving is allowed and returns false where it is not.
    /// EditAndContinue avoids the four-button dialogs and keeps the edit copy in edit mode after a
    /// save; any other mode is handled as closing.
    /// </summary>
    private bool ApplyPatternElement(IPatternElementData pe, bool isDBItemUpdate, ApplyMode workingMode)
    {
        IPatternProjectData patternProjectData = pe.PatternProject;
        // A save replaces the stored element that has the same key. Without one there is nothing
        // to apply to, so the method returns false before any dialog or change.
        IPatternElementData? originalPe = patternProjectData.PatternElementCollection.GetPatternElement(pe.Key);
        if (originalPe == null)
        {
            return false;
        }
        IPatternElementCollectionViewModel pecViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData).PatternElementCollectionViewModel;
        IPatternElementLocalViewModel patternElementDataViewModel = pecViewModel.Collection.FirstOrDefault(x => x.Key == pe.Key);

        // Usage decides how careful the method is: an unused element is saved after at most one
        // question, while a used one is first checked for version validity.
        bool isPatternElementUsed = patternProjectData.UsedInformation.IsPatternElementUsed(pe.Key);
        // The comparison is between the stored element and its edit-mode copy under the same key;
        // only its IsOnlyCommentChanged flag is read here.
        IStateCompareResult compareResult = patternProjectData.PatternElementCollectionInEditMode.CompareStateInEditMode(pe.Key);

        IPatternElementMetaData metaData = pe.MetaData;

        // A change that touches only the comment of a locally made element, neither firmware nor
        // from the database, is applied straight away, before usage or version are looked at.
        // Firmware or database elements with only a comment change still go through the checks
        // below.
        if (metaData != null
            && !metaData.IsFirmware
            && !metaData.IsFromDb
            && compareResult.IsOnlyCommentChanged)
        {
            ApplyChanges();
            return true;
        }

        // Every branch inside this block returns, so an unused element never reaches the version
        // checks further down.
        if (isPatternElementUsed == false)
        {
            // A database update of an unused element is saved without asking, whatever its
            // version.
            if (isDBItemUpdate)
            {
                ApplyChanges();
                return true;
            }

            string answer;

            // In EditAndContinue a positive ValidOfVersion saves silently, while zero or a
            // negative value leads to a Save/Cancel question. For example, ValidOfVersion 3 saves
            // at once, but 0 or -1 asks first.
            if (workingMode == ApplyMode.EditAndContinue)
            {
                if (pe.MetaData.ValidOfVersion > 0)
                {
                    ApplyChanges();
                    return true;
                }

                IMultipleChoiceMessageDialog dlg = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

                // The translated query text is a format string that receives the element's name.
                string kekey = string.Format(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), pe.MetaData.Name);
                answer = dlg.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(), kekey, MessageBoxImage.Question,
                new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(), // 0
                Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });            // 1

                // A null or empty answer is handled like Cancel, so an answer that names no button
                // returns false and leaves the edit copy where it was.
                if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }
                else
                {
                    if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                    {
                        ApplyChanges();
                        return true;
                    }
                    else
                    {
                        // Text that matches neither label also returns false without any change.
                        return false;
                    }
                }
            }

            // Outside EditAndContinue an unused element gets the full choice of Save, Throw, Copy
            // or Cancel, with no version check at all.
            IMultipleChoiceMessageDialog dlg2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

            answer = dlg2.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString(), MessageBoxImage.Question,
                new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),   // 0
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),  // 1
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),   // 2
                Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });               // 3

            if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
            {
                return false;
            }
            else
            {
                // Save runs the same replace-and-leave-edit-mode step as every other save path.
                if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                {
                    ApplyChanges();
                    return true;
                }
                else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    // Throw leaves the stored element as it was and only drops the edited copy
                    // from edit mode.
                    ThrowChanges(); // other version: patternElementDataViewModel.Edit_Undo();
                    return true;
                }
                else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // The edited state becomes a new element and the stored one stays as it was.
                    // other version (a copy through that version's element API):
                    // IPatternProjectData destinationProject = patternProjectData;
                    // PatternElementData patternElement = new PatternElementData(destinationProject, transferOwner: null);
                    // patternElement.LoadFrom(originalPe);
                    // patternElement.MetaData.DbItemState = DbItemState.New;
                    // patternElement.MetaData.DesignProgrammer = string.Empty;
                    // patternElement.MetaData.Comment = string.Empty;
                    // patternElement.MetaData.DateOfDesign = destinationProject.ProjectSettings.DateTimeOfProject.ToString("u");
                    // patternElementDataViewModel.Edit_Undo();
                    // destinationProject.PatternElementCollection.SetOrAddPatternElement(patternElement, patternElement.MetaData.Key);
                    // IDataUnChangedEventArgs dataUnChangedEventArgs = new DataUnChangedEventArgs(destinationProject.Key, patternElement.PEKeyListWithFlags.PatternElementKeys);
                    // destinationProject.NotifyDataUnChanged(dataUnChangedEventArgs);
                    CopyToNew();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        // Only a used element reaches this point. A negative ValidOfVersion means it may not
        // replace the stored element: a database update is refused, EditAndContinue only warns,
        // and closing offers Throw, Copy or Cancel but no Save.
        if (pe.MetaData.ValidOfVersion < 0)
        {
            if (isDBItemUpdate)
            {
                // The refusal returns false without touching the edit-mode collection, so the
                // edited copy stays where it was.
                return false;
            }

            if (workingMode == ApplyMode.EditAndContinue)
            {
                // The warning has only an OK button, and the method returns false whatever is
                // clicked; nothing is saved or removed.
                PhxMessageBox.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString(), Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            IMultipleChoiceMessageDialog dlg2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

            string answer = dlg2.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString(), MessageBoxImage.Question,
                new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),   // 0
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),    // 1
                Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });                // 2

            // Cancel and an empty answer both return false with no action taken.
            if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
            {
                return false;
            }

            if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
            {
                ThrowChanges(); // other version: patternElementDataViewModel.Edit_Undo();
                return true;
            }
            else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
            {
                // other version (a copy through that version's element API):
                // IPatternProjectData destinationProject = patternProjectData;
                // PatternElementData patternElement = new PatternElementData(destinationProject, transferOwner: null);
                // patternElement.LoadFrom(originalPe);
                // patternElement.MetaData.DbItemState = DbItemState.New;
                // patternElement.MetaData.DesignProgrammer = string.Empty;
                // patternElement.MetaData.Comment = string.Empty;
                // patternElement.MetaData.DateOfDesign = destinationProject.ProjectSettings.DateTimeOfProject.ToString("u");
                // patternElementDataViewModel.Edit_Undo();
                // destinationProject.PatternElementCollection.SetOrAddPatternElement(patternElement, patternElement.MetaData.Key);
                // IDataUnChangedEventArgs dataUnChangedEventArgs = new DataUnChangedEventArgs(destinationProject.Key, patternElement.PEKeyListWithFlags.PatternElementKeys);
                // destinationProject.NotifyDataUnChanged(dataUnChangedEventArgs);
                CopyToNew();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A used element with ValidOfVersion zero or above may replace the stored one. For
            // example, ValidOfVersion 0 in EditAndContinue is saved silently here for a used
            // element, while the same value on an unused element triggers the Save/Cancel question
            // above.
            if (isDBItemUpdate)
            {
                ApplyChanges();
                return true;
            }

            if (workingMode == ApplyMode.EditAndContinue)
            {
                ApplyChanges();
                return true;
            }

            IMultipleChoiceMessageDialog dlg2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

            // Closing a used, valid element offers Replace instead of Save; choosing it runs the
            // same save as the other paths.
            string answer = dlg2.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString(), MessageBoxImage.Question,
                new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),   // 0
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),    // 1
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),     // 2
                Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });                 // 3

            // Each of the four labels maps to one action. An empty answer, or text matching none
            // of them, returns false with nothing changed.
            if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
            {
                return false;
            }

            if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString())
            {
                ApplyChanges();
                return true;
            }
            else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
            {
                ThrowChanges(); // other version: patternElementDataViewModel.Edit_Undo();
                return true;
            }
            else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
            {
                // other version (a copy through that version's element API):
                // IPatternProjectData destinationProject = patternProjectData;
                // IPatternElementData? newPatternElement = PatternElementCollectionAddElementHelper.AddOrChangeKnittingElementCollection(destinationProject, false, originalPe);
                CopyToNew();
                return true;
            }
            else
            {
                return false;
            }
        }

        // Save, throw and copy of the edited element (declared in no file; written from their
        // calls). Save replaces the stored element and, unless editing goes on, leaves edit mode;
        // throw only leaves edit mode; copy leaves edit mode and adds the edited state as a new
        // element, as the pattern element view's copy does.
        void ApplyChanges()
        {
            // The stored element is replaced with pe first, while the edit copy is still in the
            // edit-mode collection; isDBItemUpdate is passed on unchanged.
            ReplacePatternElementInProject(pe, isDBItemUpdate);
            if (workingMode != ApplyMode.EditAndContinue)
            {
                // In EditAndContinue the copy stays, so a later call for the same key still has an
                // edit-mode copy to compare against the stored element.
                patternProjectData.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);
            }
        }

        // The stored element is not touched, so the project keeps the version it already had.
        void ThrowChanges() => patternProjectData.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);

        void CopyToNew()
        {
            // The edit copy is dropped first, so the stored element keeps its state and only the
            // clone carries the edits.
            patternProjectData.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);
            // The clone starts out with pe's key, and it is cleared to Key16.Empty so the copy
            // does not claim the stored element's key.
            IPatternElementData copy = pe.PhxClone();
            copy.Key = Key16.Empty;
            // A translated suffix marks the copy; for example, a name "Rib" becomes "Rib" followed
            // by that suffix.
            copy.MetaData.Name += Translation.TranslationManager.Translation["MainWindow_KeCopy"].ToString();
            copy.ChangeIdentity(true);
            // The localizer receives the copy together with the project's pattern element
            // collection. Its out result is discarded, so nothing here depends on what it reports.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(copy, patternProjectData.PatternElementCollection, out _);
        }
    }


    /// <summary>
    /// Works like ApplyPatternElement but for start modules. The host is looked up by the unflagged
    /// key, while usage and the view model use the full key. There is one extra step: a used module
    /// with changed needle action info may be blocked, depending on HasEmptyNeedlesChanged.
    /// </summary>
    private bool ApplyStartModule(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
    {
        IPatternProjectData patternProjectData = ke.PatternProject;
        IModuleRegionHost? originalHost = patternProjectData.ModuleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey);
        if (originalHost == null)
        {
            return false;
        }
        // The cast is unchecked: a module that is not an IStartModuleData throws
        // InvalidCastException here, after the host lookup has already succeeded.
        IStartModuleData? startKe = (IStartModuleData)ke;

        IModuleCollectionViewModel pecViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel;
        // FirstOrDefault gives null if no view model has this key.
        IModuleLocalViewModel knittingElementDataViewModel = pecViewModel.Collection.FirstOrDefault(x => x.Key == ke.Key);

        // Usage is checked with the full key, while the edit-mode comparison uses the unflagged
        // key, the same one the host was found by.
        bool isModuleUsed = patternProjectData.UsedInformation.IsModuleUsed(ke.Key);
        IModuleCompareResult moduleCompareResult = patternProjectData.ModuleCollectionInEditMode.CompareModuleInEditMode(ke.Key.UnFlaggedKey);

        IModuleMetaData metaData = ke.MetaData;

        // This is the same comment-only shortcut as for pattern elements, read from the
        // StateCompareResult inside the module comparison.
        if (metaData != null
            && !metaData.IsFirmware
            && !metaData.IsFromDb
            && moduleCompareResult.StateCompareResult.IsOnlyCommentChanged)
        {
            ApplyChanges();
            return true;
        }

        // An unused module is saved on a database update and otherwise handled by one dialog,
        // chosen by workingMode as for pattern elements.
        if (isModuleUsed == false)
        {
            if (isDBItemUpdate)
            {
                ApplyChanges();
                return true;
            }

            string answer;

            if (workingMode == ApplyMode.EditAndContinue)
            {
                // In EditAndContinue a positive ValidOfVersion saves silently; zero or a negative
                // value asks Save or Cancel, with the module's name in the text.
                if (ke.MetaData.ValidOfVersion > 0)
                {
                    ApplyChanges();
                    return true;
                }

                IMultipleChoiceMessageDialog dlg = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

                string kekey = string.Format(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ke.MetaData.Name);
                answer = dlg.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(), kekey, MessageBoxImage.Question,
                new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(), // 0
                Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });            // 1

                if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }
                else
                {
                    if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                    {
                        ApplyChanges();
                        return true;
                    }
                }
            }
            else
            {

                // Closing an unused module offers Save, Throw, Copy or Cancel without a version
                // check.
                IMultipleChoiceMessageDialog dlg2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

                answer = dlg2.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                    Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString(), MessageBoxImage.Question,
                    new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),   // 0
                    Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),  // 1
                    Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),   // 2
                    Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });               // 3

                if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }
                else
                {
                    if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
                    {
                        ApplyChanges();
                        return true;
                    }
                    else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                    {
                        ThrowChanges(); // other version: knittingElementDataViewModel.Edit_Undo();
                        return true;
                    }
                    else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                    {
                        // other version (a copy through that version's element API):
                        // IPatternProjectData destinationProject = patternProjectData;
                        // IStartModuleData? newKe = patternProjectData.ModuleCollection.AddNewStartModule();
                        // newKe.LoadFrom(originalHost.StartModule);
                        // newKe.MetaData.DbItemState = DbItemState.New;
                        // newKe.MetaData.DesignProgrammer = string.Empty;
                        // newKe.MetaData.Comment = string.Empty;
                        // newKe.MetaData.DateOfDesign = destinationProject.ProjectSettings.DateTimeOfProject.ToString("u");
                        // knittingElementDataViewModel.Edit_Undo();
                        // destinationProject.ModuleCollection.SetOrAddEditModule(newKe);
                        // IDataUnChangedEventArgs dataUnChangedEventArgs = new DataUnChangedEventArgs(destinationProject.Key, newKe.Key.ToUlongBox());
                        // destinationProject.NotifyDataUnChanged(dataUnChangedEventArgs);
                        CopyToNew();
                        return true;
                    }
                }
            }
        }

        // A negative ValidOfVersion blocks replacing: database updates are refused,
        // EditAndContinue only warns, and closing offers Throw, Copy or Cancel.
        if (ke.MetaData.ValidOfVersion < 0)
        {
            if (isDBItemUpdate)
            {
                return false;
            }

            if (workingMode == ApplyMode.EditAndContinue)
            {
                PhxMessageBox.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString(), Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            IMultipleChoiceMessageDialog dlg2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

            string answer = dlg2.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString(), MessageBoxImage.Question,
                new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),   // 0
                Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),    // 1
                Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });                // 2

            // Cancel and an empty answer return false without calling the close result handler.
            if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
            {
                return false;
            }
            else
            {
                if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                {
                    ThrowChanges(); // other version: knittingElementDataViewModel.Edit_Undo();
                    return true;
                }
                else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                {
                    // other version (a copy through that version's element API):
                    // IPatternProjectData destinationProject = patternProjectData;
                    // IStartModuleData? newKe = patternProjectData.ModuleCollection.AddNewStartModule();
                    // newKe.LoadFrom(originalHost.StartModule);
                    // newKe.MetaData.DbItemState = DbItemState.New;
                    // newKe.MetaData.DesignProgrammer = string.Empty;
                    // newKe.MetaData.Comment = string.Empty;
                    // newKe.MetaData.DateOfDesign = destinationProject.ProjectSettings.DateTimeOfProject.ToString("u");
                    // knittingElementDataViewModel.Edit_Undo();
                    // destinationProject.ModuleCollection.SetOrAddEditModule(newKe);
                    // IDataUnChangedEventArgs dataUnChangedEventArgs = new DataUnChangedEventArgs(destinationProject.Key, newKe.Key.ToUlongBox());
                    // destinationProject.NotifyDataUnChanged(dataUnChangedEventArgs);
                    CopyToNew();
                    return true;
                }
            }
        }

        // Needle action changes are checked after the version test, so a module that is both
        // invalid and has changed needle actions first gets the invalid-version dialog. When
        // HasEmptyNeedlesChanged returns false, the change does not block. For example, a used
        // module with ValidOfVersion 2 and changed needle actions but unchanged empty needles goes
        // on to the Replace dialog when closing.
        if (moduleCompareResult.StateCompareResult.IsAnyNeedleActionInfoChanged)
        {
            // When the empty needles changed too, a changed needle action is treated
            // as blocking, just like an invalid version. No replace is offered, and a database
            // update is refused.
            if (HasEmptyNeedlesChanged(originalHost, ke))
            {
                if (isDBItemUpdate)
                {
                    return false;
                }

                if (workingMode == ApplyMode.EditAndContinue)
                {
                    // A warning with OK only is shown, then the method returns false; no close
                    // result is passed to the handler.
                    PhxMessageBox.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternNaDontCareChangedOnClosing2"].ToString(), Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                IMultipleChoiceMessageDialog dlg2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

                // As with an invalid version, closing offers only Throw, Copy or Cancel, and
                // Replace is not among the labels.
                string answer = dlg2.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
                    Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternNaDontCareChangedOnClosingQuery"].ToString(), MessageBoxImage.Question,
                    new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),   // 0
                    Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),    // 1
                    Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });                // 2

                if (string.IsNullOrEmpty(answer) || answer == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
                {
                    return false;
                }
                else
                {
                    if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
                    {
                        ThrowChanges(); // other version: knittingElementDataViewModel.Edit_Undo();
                        return true;
                    }
                    else if (answer == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
                    {
                        // other version (a copy through that version's element API):
                        // IPatternProjectData destinationProject = patternProjectData;
                        // IModuleData? newKe = ViewModelKeCloneHelper.AddModuleFromOtherModule(originalHost, destinationProject);
                        CopyToNew();
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
            }
        }

        // From here on the module counts as replaceable: a database update and EditAndContinue
        // save without asking, and closing asks Replace, Throw, Copy or Cancel.
        if (isDBItemUpdate)
        {
            ApplyChanges();
            return true;
        }

        if (workingMode == ApplyMode.EditAndContinue)
        {
            ApplyChanges();
            return true;
        }

        IMultipleChoiceMessageDialog dlg3 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

        string answer2 = dlg3.Show(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString(),
            Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString(), MessageBoxImage.Question,
            new[] { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),   // 0
            Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),    // 1
            Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),     // 2
            Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() });                 // 3

        // This uses the same mapping as for pattern elements: Replace saves through the handler,
        // Throw and Copy pass their own close results, and anything else returns false.
        if (string.IsNullOrEmpty(answer2) || answer2 == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
        {
            return false;
        }

        if (answer2 == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString())
        {
            ApplyChanges();
            return true;
        }
        else if (answer2 == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
        {
            ThrowChanges(); // other version: knittingElementDataViewModel.Edit_Undo();
            return true;
        }
        else if (answer2 == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
        {
            // other version (a copy through that version's element API):
            // IPatternProjectData destinationProject = patternProjectData;
            // IModuleData? newKe2 = ViewModelKeCloneHelper.AddModuleFromOtherModule(originalHost, destinationProject);
            CopyToNew();
            return true;
        }
        else
        {
            return false;
        }

        // Save, throw and copy (declared in no file; written from their calls): the close dialog
        // results of OnHaveToCloseApplyDialogResult.
        void ApplyChanges() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.SaveChanges, isDBItemUpdate, workingMode);

        // Throw reaches the handler as CloseWindowResult.Cancel, the same value used for a
        // cancelled close window.
        void ThrowChanges() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Cancel, isDBItemUpdate, workingMode);

        // Each local function captures originalHost from the lookup at the start, so the handler
        // gets the same host the checks ran against, along with the unchanged isDBItemUpdate and
        // workingMode.
        void CopyToNew() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode);
    }

}
