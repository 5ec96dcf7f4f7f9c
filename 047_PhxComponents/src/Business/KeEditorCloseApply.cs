/*
 * Resolves one edited color arrangement when its editor closes or applies, choosing to save,
 * discard or copy the edits. The choice depends on whether the arrangement is used, on its
 * ValidOfVersion, on the database-update flag and on the apply mode, and some cases ask the user
 * through a multiple-choice dialog. The local functions at the end act on both the stored
 * collection and the edit-mode collection, and they read the flag and mode captured from the
 * enclosing method. The method returns true when the edit was resolved, and false when it was
 * cancelled, refused or not found.
 */
using System.Collections.Generic;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using System.Linq;
using System.Windows;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Infrastructure;
using Phx.Translation;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business
{
    internal partial class KeEditorCloseApply : IKeEditorCloseApply
    {
        /// <summary>
        /// The return value tells the caller whether the arrangement's edit session was settled;
        /// false leaves the edit-mode entry in place in every path except where SaveChanged,
        /// ThrowChanged or CopyToNew ran.
        /// </summary>
        private bool ApplyColorArrangement(IColorArrangementData ca, bool isDBItemUpdate, ApplyMode workingMode)
        {
            IPatternProjectData patternProjectData = ca.PatternProject;
            // The key is looked up in the stored collection, not the edit-mode one, so a key that
            // exists only in the edit session yields null here.
            IColorArrangementData originalCa = patternProjectData.ColorArrangementCollection.GetColorArrangement(ca.Key);

            // if the ka was renamed, it will not be handled
            if (originalCa == null)
            {
                return false;
            }

            // The matching element view model is only passed on to CopyToNew; FirstOrDefault gives
            // null when no element has this key, which the nullable parameter accepts.
            var caColl = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData).ColorArrangementCollectionViewModel;
            var colorArrangeElementDataViewModel = caColl.Collection.FirstOrDefault(element => element.Key == ca.Key);
            var isColorArangementUsed = patternProjectData.UsedInformation.IsColorArrangementUsed(ca.Key);

            // Compares the edit-mode state of this key with the stored one; only
            // IsOnlyCommentChanged is read below.
            var result = patternProjectData.ColorArrangementCollectionInEditMode.CompareStateInEditMode(ca.Key);
            var caMetaData = ca.MetaData;

            // An arrangement that is neither firmware nor from the database, whose only change is
            // its comment, is saved without any prompt, whatever its usage, flag or mode.
            if (caMetaData != null && caMetaData.IsFirmware == false && caMetaData.IsFromDb == false && result.IsOnlyCommentChanged == true)
            {
                SaveChanged(ca, patternProjectData);
                return true;
            }

            // The branches below are keyed first on usage, then on the database-update flag, then
            // on the apply mode.
            if (!isColorArangementUsed)
            {
                // A database update of an unused arrangement saves silently.
                if (isDBItemUpdate)
                {
                    SaveChanged(ca, patternProjectData);
                    return true;
                }
                else if (workingMode == ApplyMode.EditAndContinue)
                {
                    // if an ka is valid in a defined edit session model, do not throw the ka
                    if (ca.MetaData.ValidOfVersion > 0)
                    {
                        SaveChanged(ca, patternProjectData);
                        return true;
                    }

                    // In this case, the KA became invalid, but it is ok. If we are in EditAndContinue mode, we can potentially save it as-is.
                    IMultipleChoiceMessageDialog dlg = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                    // The dialog returns the label text of the chosen button, so every comparison
                    // below is against the same translated strings.
                    var result1 = dlg.Show($"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]}", $"{string.Format(TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ca.MetaData.Name)}",
                        MessageBoxImage.Question, new List<string>(new[] { $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"]}", $"{TranslationManager.Translation["CancelDiaButtonIconName"]}" }));

                    // A null or empty result means the dialog was closed without a choice and is
                    // handled like Cancel.
                    if (string.IsNullOrEmpty(result1) || result1 == $"{TranslationManager.Translation["CancelDiaButtonIconName"]}")
                    {
                        return false;
                    }
                    else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"]}")
                    {
                        SaveChanged(ca, patternProjectData);
                        return true;
                    }
                    else
                    {
                        // Any label other than the two offered is treated as not handled.
                        return false;
                    }
                }
                else
                {
                    IMultipleChoiceMessageDialog dlg = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                    // Offers Save, Throw, Copy and Cancel for an unused arrangement when the apply
                    // mode is not EditAndContinue.
                    var result1 = dlg.Show($"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]}",
                        $"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"]}",
                        MessageBoxImage.Question,
                        new List<string>(new[]
                        {$"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"]}",
                        $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"]}",
                        $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"]}",
                        $"{TranslationManager.Translation["CancelDiaButtonIconName"]}"
                        }));

                    if (string.IsNullOrEmpty(result1) || result1 == $"{TranslationManager.Translation["CancelDiaButtonIconName"]}")
                    {
                        return false;
                    }
                    //keep as is (leave edit mode)
                    else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"]}")
                    {
                        SaveChanged(ca, patternProjectData);
                        return true;
                    }
                    //kee should be thrown (throw changes)
                    else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"]}")
                    {
                        ThrowChanged(ca, patternProjectData);
                        return true;
                    }
                    //copy to new ka
                    else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"]}")
                    {
                        CopyToNew(ca, patternProjectData, colorArrangeElementDataViewModel);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A used arrangement with a negative version is invalid and cannot be saved over
                // the stored one in any of the paths below.
                if (ca.MetaData.ValidOfVersion < 0)
                {
                    if (isDBItemUpdate)
                    {
                        // A database update of an invalid used arrangement is refused without
                        // touching either collection.
                        return false;
                    }
                    //main window closing or close button was pressed
                    else if (workingMode == ApplyMode.EditAndContinue)
                    {
                        // In EditAndContinue mode the user is only warned; returning false keeps
                        // the edit-mode entry so editing can go on.
                        PhxMessageBox.Show($"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"]}",
                            $"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]}",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    else
                    {
                        IMultipleChoiceMessageDialog dlg = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                        // Save is deliberately absent from the choices, so the invalid state can
                        // only be dropped or kept as a separate copy.
                        var result1 = dlg.Show($"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]}",
                            $"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"]}",
                            MessageBoxImage.Question,
                            new List<string>(new[]
                            {
                                $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"]}",
                                $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"]}",
                                $"{TranslationManager.Translation["CancelDiaButtonIconName"]}"
                            }));

                        if (string.IsNullOrEmpty(result1) || result1 == $"{TranslationManager.Translation["CancelDiaButtonIconName"]}")
                        {
                            return false;
                        }
                        else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"]}")
                        {
                            ThrowChanged(ca, patternProjectData);
                            return true;
                        }
                        else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"]}")
                        {
                            CopyToNew(ca, patternProjectData, colorArrangeElementDataViewModel);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {// valid knitting element but changes found
                    // A used arrangement with a version of zero or more reaches here and is saved
                    // silently for both a database update and EditAndContinue.
                    if (isDBItemUpdate)
                    {
                        SaveChanged(ca, patternProjectData);
                        return true;
                    }
                    //main window closing or close button pressed
                    else if (workingMode == ApplyMode.EditAndContinue)
                    {
                        SaveChanged(ca, patternProjectData);
                        return true;
                    }
                    else
                    {
                        IMultipleChoiceMessageDialog dlg = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                        // The Replace button maps to SaveChanged, which overwrites the stored
                        // arrangement that is in use.
                        var result1 = dlg.Show($"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"]}",
                            $"{TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"]}",
                            MessageBoxImage.Question,
                            new List<string>(new[]
                            {$"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"]}",
                            $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"]}",
                            $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"]}",
                            $"{TranslationManager.Translation["CancelDiaButtonIconName"]}"
                            }));

                        if (string.IsNullOrEmpty(result1) || result1 == $"{TranslationManager.Translation["CancelDiaButtonIconName"]}")
                        {
                            return false;
                        }
                        else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"]}")
                        {
                            SaveChanged(ca, patternProjectData);
                            return true;
                        }
                        else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"]}")
                        {
                            ThrowChanged(ca, patternProjectData);
                            return true;
                        }
                        else if (result1 == $"{TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"]}")
                        {
                            CopyToNew(ca, patternProjectData, colorArrangeElementDataViewModel);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            // Save, throw and copy of the edited arrangement (declared in no file; written from
            // their calls). Save replaces the stored arrangement and, unless editing goes on,
            // leaves edit mode; throw only leaves edit mode, so the stored arrangement stays as it
            // was; copy leaves edit mode and adds the edited state as a new arrangement.
            void SaveChanged(IColorArrangementData changedCa, IPatternProjectData project)
            {
                // Writes the edited arrangement into the project, passing on the database-update
                // flag captured from the enclosing method.
                ReplaceColorArrangementInProject(changedCa, isDBItemUpdate);
                // In EditAndContinue mode the edit-mode entry is kept so the editor can continue
                // on the same arrangement after saving.
                if (workingMode != ApplyMode.EditAndContinue)
                {
                    project.ColorArrangementCollectionInEditMode.RemoveColorArrangement(changedCa.Key);
                }
            }

            void ThrowChanged(IColorArrangementData changedCa, IPatternProjectData project)
            {
                // Dropping the edit-mode entry alone leaves the stored collection untouched.
                project.ColorArrangementCollectionInEditMode.RemoveColorArrangement(changedCa.Key);
            }

            void CopyToNew(IColorArrangementData changedCa, IPatternProjectData project, IColorArrangementLocalViewModel? viewModel)
            {
                // The edit-mode entry is removed first; changedCa itself still holds the edited
                // state, and that state is what gets cloned.
                project.ColorArrangementCollectionInEditMode.RemoveColorArrangement(changedCa.Key);
                IColorArrangementData copy = changedCa.PhxClone();
                // Clearing the key keeps the clone from sharing the original arrangement's key.
                copy.Key = Key16.Empty;
                // The translated copy suffix is appended to the existing name, so an arrangement
                // named "Base" becomes "Base" followed by that suffix.
                copy.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();
                copy.ChangeIdentity(true);
                // The localizer receives the copy together with the stored collection; its out
                // result is discarded, so nothing here checks whether localizing succeeded.
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeColorArrangement(copy, project.ColorArrangementCollection, out _);
            }
        }
    }
}
