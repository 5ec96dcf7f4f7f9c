/*
 * Provides static helpers for drag-and-drop of pattern and knitting elements: a dialog for a
 * failed file load, a refresh of the knitting-element view after a drop, and a check run before a
 * module is added to a project. The methods share no state. Each reads its texts from
 * TranslationManager by key and shows its messages itself through PhxMessageBox, or through
 * EventAggregator, so callers only act on the returned flag or on nothing at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Translation;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using Phx;
using static Phx.Components.Data.PatternData.FileReport;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.ApplicationService
{
    public static class DragDropUtils
    {
        /// <summary>
        /// Shows the file load error message
        /// </summary>
        /// <param name="importName">File load name</param>
        /// <param name="errors">Error Items</param>
        /// <param name="showPatternElementMsg">If true uses the pattern element message otherwise the knitting elements error message</param>
        public static void ShowFileError(string importName, IEnumerable<ErrorItem> errors, bool showPatternElementMsg)
        {
            // The dialog title is the translated "Error" text. The body uses one of two templates,
            // chosen by showPatternElementMsg, with importName filled in as argument {0}.
            var errorMsg = TranslationManager.Translation["Error"].ToString();
            var textMsg = showPatternElementMsg ?
                          string.Format(TranslationManager.Translation["DragAndDrop_TaskDialog_TextPatternElementLoadError"].ToString(), importName) :
                          string.Format(TranslationManager.Translation["DragAndDrop_TaskDialog_TextKnittingElementLoadError"].ToString(), importName);

            // Only the first error of type OnlyForNewerRelease is used, and other errors in the
            // sequence do not change the text. The sequence is enumerated here, so a null errors
            // argument makes FirstOrDefault throw ArgumentNullException.
            var errorItem = errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);
            if (errorItem != null)
            {
                // The hint gets the error's Text as {0} and importName as {1}. It is put on its
                // own line above the load-error text, giving "hint, newline, load error".
                var hint = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), errorItem.Text, importName);
                textMsg = hint + Environment.NewLine + textMsg;
            }

            PhxMessageBox.Show(textMsg, errorMsg, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// Updates the global status after a drop operation on a knitting element
        /// </summary>
        /// <param name="moduleData">modulde data</param>
        public static void UpdateGlobalStatusAfterDrop(IModuleData moduleData)
        {
            // The global status is resolved from the container on every call rather than kept in a
            // field.
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            object drawingAttribute;
            // If no knitting-element drawing attribute is registered there is nothing to refresh,
            // so the method returns without any message.
            if (!globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out drawingAttribute))
            {
                return;
            }

            // An attribute of any other type also ends the method without an update.
            var moduleRegionHostAttribute = drawingAttribute as IDrawingAttribute.IDrawingAttributeKnittingElement;
            if (moduleRegionHostAttribute == null)
            {
                return;
            }

            // The host is refreshed only when it shows the module that received the drop; drops
            // onto other modules leave it untouched.
            if (moduleRegionHostAttribute.ModuleRegionHost.Module == moduleData)
            {
                moduleRegionHostAttribute.ModuleRegionHost.Update();
            }
        }

        /// <summary>
        /// Returns false when IsStartWithRowRangeMarks reports true. It also returns false, after
        /// an information box, when the project's module collection already holds a view model with
        /// the same Id. Otherwise it returns true, which means no conflict was found; the messages
        /// are shown here, so callers only need the result.
        /// </summary>
        public static bool CanLocalizeKnittingElement(ViewModelFactory.PatternProject.IPatternProjectDataViewModel PatternProjectDataViewModel, IModuleData moduleData)
        {
            if (IsStartWithRowRangeMarks(moduleData))
                return (false);
            if (false) // other version: PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.CollaborativeAuthoringStandalone && moduleData.ModuleType != ModuleTypes.FreeOrderDesign (no such project kind here)
            {
                var warningMessage = TranslationManager.Translation["VmControls_ImportFileMessageBox_CAStandalone_ImportNotPossible"].ToString();
                var titleMessage = TranslationManager.Translation["Warning"].ToString();
                PhxMessageBox.Show(warningMessage , titleMessage, button: System.Windows.MessageBoxButton.OK,
                    image: System.Windows.MessageBoxImage.Warning);
                return (false);
            }
            // The match is on Id only, so a module with the same content but a different Id
            // passes. The first view model found by Id supplies the name used in the message.
            var module = PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == moduleData.Id);

            if (module != null)
            {
                var warningMessage = String.Format(TranslationManager.Translation["VmControls_ImportFileMessageBox_ElementAlreadyExists"].ToString(), module.MetaDataViewModel.Name);
                var titelMessage = TranslationManager.Translation["Error"].ToString();
                PhxMessageBox.Show(warningMessage, titelMessage, button: System.Windows.MessageBoxButton.OK, image: System.Windows.MessageBoxImage.Information);
                return (false);
            }
            return (true);
        }


        /// <summary>
        /// Checks if the module data start with with marks
        /// </summary>
        /// <param name="moduleData">Module data to check</param>
        /// <returns>if true the module has with marks</returns>
        public static bool IsStartWithRowRangeMarks(IModuleData moduleData)
        {
            if (moduleData != null && false) // other version: moduleData.ModuleType == ModuleTypes.TableRowsRangeMark (no such module type here)
            {
                var rowsWithStartRange = (from a in moduleData.StateData.Rows where a.UsedControlData.Contains(Data.PatternData.State.ControlDataKind.RowRangeMarks) select a).ToArray();
                if (rowsWithStartRange.Length != 0)
                {
                    var tableRowsRangeMark = moduleData.TableRowRangeMark;
                    foreach (var data in rowsWithStartRange)
                    {
                        if (data.GetOrDefault<Data.PatternData.State.IControlDataRowRangeMarks>(Data.PatternData.State.ControlDataKind.RowRangeMarks).Keys.Any(a => tableRowsRangeMark[a].IsStartElementValue))
                        {
                            EventAggregator.Publish(
                                new MessageBoxMessage()
                                {
                                    Title = TranslationManager.Translation["Error"].ToString(),
                                    Text =
                                        string.Format(TranslationManager.Translation["MainWindow_MessageBox_TextKnittingElementHasRowRangeMarks"].ToString(), moduleData.MetaData.Name),
                                    Image = MessageBoxMessageImage.Error
                                }, false, "IsStartWithRowRangeMarks");
                            return (true);
                        }
                    }
                }
            }
            return (false);
        }
    }
}
