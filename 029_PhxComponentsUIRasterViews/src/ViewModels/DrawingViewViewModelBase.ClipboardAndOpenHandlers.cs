/*
 * Handles the drawing view's clipboard, hotkey and open-for-editing commands. Each command pairs a
 * CanExecute check with an Execute that forwards to other members of the view model. Copy and cut
 * depend on selection flags kept on the view model. Paste goes through a clipboard helper resolved
 * from the dependency injection factory on every call. The open commands read data at the
 * validated mouse position, in row and column index, to find a key for the matching editor. The
 * global drawing-attribute handlers refresh the drawing tool's view-dependent properties, and
 * DetachEvents unhooks them from GlobalStatus.DrawingAttributes.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.Ribbon.Controls;

using Microsoft.WindowsAPICodePack.Dialogs;

using Phx.Components;
using Phx.Components.Assertion;
using Phx.Components.Business;
using Phx.Components.Business.Helpers;
using Phx.Components.Business.Services.KnittingTechnic.ModulAufbauTableService;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Concrete;
using Phx.Components.Data.PatternData.Concrete.StateDataProcessing;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Media;
using Phx.Components.Data.PatternData.SerializableConverters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Integration;
using Phx.Components.Model;
using Phx.Components.Native.Presentation.Drawing;
using Phx.Components.NonDrawing.Factory;
using Phx.Components.Security;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Common.Behavior;
using Phx.Components.UI.Common.Extensions;
using Phx.Components.UI.Common.Helpers;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.CutPattern;
using Phx.Components.UI.Dialogs.DirectSewingSpecialDialogs.AutomaticSizeAdjustment.AutomaticSizeAdjustmentDialogs;
using Phx.Components.UI.Dialogs.KnitElement;
using Phx.Components.UI.Dialogs.Sleeves;
using Phx.Components.UI.RasterViews.Common.Commands;
using Phx.Components.UI.RasterViews.Common.Helpers.PickService;
using Phx.Components.UI.RasterViews.Common.Selection;
using Phx.Components.UI.RasterViews.Locators;
using Phx.Components.UI.RasterViews.Manager;
using Phx.Components.UI.RasterViews.Sector;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.UI.VmControls.RoundTrip.Resources.i18n;
using Phx.Components.Vision;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.KnittingTechnic;
using Phx.ExceptionLogging;
using Phx.ExceptionLogging.Extensions;
using Phx.Performance;
using Phx.Security;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
    {
        /// <summary>
        /// Replaces any previous NeedlePinReferenceMarkModel with a new pin classified as Reference
        /// at the given needle position and row/column id, highlighted from the start.
        /// </summary>
        private void CreateNeedlePinReferenceMarkModel(Point needlePositionIndex, Data.Position<uint> rowColumnId)
        {
            this.NeedlePinReferenceMarkModel = new NeedlePinReferenceMarkModel(needlePositionIndex, rowColumnId, PinModelBase.PinClassificationKind.Reference, "ReferenceMark", null)
            {
                IsHighlighted = true
            };
        }

        #region BasicSetup

        /// <summary>
        /// Unsubscribes both global drawing-attribute handlers so GlobalStatus stops calling into
        /// this view model through them; the refresh work in those handlers ends once this runs.
        /// </summary>
        private void DetachEvents()
        {
            GlobalStatus.DrawingAttributes.Changed -= this.OnGlobalStatusDrawingAttributesChanged;
            GlobalStatus.DrawingAttributes.RepetitionElementFactorChanged -= this.OnGlobalStatusDrawingAttributeRepetitionElementFactorChanged;
        }

        #endregion

        #region Command Handlers

        #region Command Copy

        /// <summary>
        /// Collects what the selection covers across the given rows and columns. The first
        /// tuple item is true if any cell carries the Selection flag. The third item lists rows whose
        /// every needle is selected, and the fourth flags columns that are selected in every row. Each
        /// row's selection buffer must hold at least columns.Count entries.
        /// </summary>
        private static (bool anythingLoadedSelection, bool stateDataAreSelections, IRowData[] completelySelectedRows, bool[] completelySelectedColumns) GetSelectionInfos(IReadOnlyList<IRowData> rows, IReadOnlyList<IColumnData> columns)
        {
            // ContainsKey is checked before the indexer so rows with no Selection entry are
            // skipped instead of throwing; one non-empty entry in any row is enough for true.
            bool stateDataAreSelections = rows.Any(d => d.ControlDataSelections.ContainsKey(SelectionKind.Selection) && d.ControlDataSelections[SelectionKind.Selection].Any());
            // A row counts here only if all of its needle selections include Selection. A row with
            // one unselected needle is left out.
            var anythingLoadedSelection = rows.Where(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.All(selection => (selection & SelectionKind.Selection) == SelectionKind.Selection)).ToArray();
            // Every column starts as complete, and any row that lacks Selection at that index clears
            // it. With zero rows all columns stay true.
            bool[] completelySelectedColumns = Enumerable.Repeat(true, columns.Count).ToArray();
            // Set by the first cell in any row whose flags include Selection, and it stays true
            // after that.
            bool anythingLoadedSelected = false;
            foreach (var d in rows)
            {
                // The row's needle selection data is cast to the buffer interface and its flags
                // are read as a raw array indexed by column, rather than through Occurrences as
                // above; the explicit cast throws if the object does not implement that interface.
                var selectionData = (IDangerousTryGetInternalNeedleDataBuffer<SelectionKind>)d.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                selectionData.TryGetInternalBuffer(out SelectionKind[] selections);
                for (int i = 0; i < columns.Count; i++)
                {
                    // Example with three columns: row A has [Sel, none, Sel] and row B has [Sel,
                    // Sel, none], so completelySelectedColumns ends as [true, false, false] and
                    // anythingLoadedSelected is true.
                    if ((selections[i] & SelectionKind.Selection) != SelectionKind.Selection)
                    {
                        completelySelectedColumns[i] = false;
                    }
                    else if ((selections[i] & SelectionKind.Selection) == SelectionKind.Selection)
                    {
                        anythingLoadedSelected = true;
                    }
                }
            }
            // The tuple is filled in declared order, so the loop flag is the first item and the
            // array of fully selected rows is the third.
            return (anythingLoadedSelected, stateDataAreSelections, anythingLoadedSelection, completelySelectedColumns);
        }

        /// <summary>
        /// Copy is enabled either when the state data holds a selection, or when the active drawing
        /// area shows this view's StateData and is not in Selection working mode. With no active
        /// area the null-conditional makes the second test false.
        /// </summary>
        private bool OnCopyCommandCanExecute(object parameter)
        {
            var drawingNdAreaViewModel = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel;

            if (this.IsAnythingSelectedInStateData)
            {
                return true;
            }
            else if (drawingNdAreaViewModel?.CurrentActiveStateData != null && drawingNdAreaViewModel.CurrentActiveStateData == this.StateData && drawingNdAreaViewModel.WorkingMode != Native.Drawing.WorkingModeKind.Selection)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// All copy work, including what is copied when nothing is selected, happens in
        /// CopySelectionToClipboard.
        /// </summary>
        private void OnCopyCommandExecute()
        {
            this.CopySelectionToClipboard();
        }
        #endregion

        #region Command CanCreateColorArrangementViaSelection

        /// <summary>
        /// CreateColorArrangementFromSelection reports success as true; only a false result shows
        /// the translated error box, whose button result is discarded.
        /// </summary>
        private void OnCreateCaFromSelectionExecute()
        {
            if (this.CreateColorArrangementFromSelection(true, true))
            {
                return;
            }

            _ = PhxMessageBox.Show(TranslationManager.Translation["SymbolView_MsgBox_CACreationFailed"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion

        #region Command - CanCreateKnittingElementViaSelection

        /// <summary>
        /// The default key is "Noname" followed by the module count plus one, so a collection of 4
        /// modules gives "Noname5". StateData.IsStateKw decides between the KW and fully fashioned
        /// builders, and the editor opens only when a module was created.
        /// </summary>
        private void OnCreateKnittingElementFromSelectionExecute()
        {
            var defaultKeyOfNewKnittingElement = "Noname";
            defaultKeyOfNewKnittingElement += (this.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.Count + 1).ToString();
            IModuleData newKnittingElement = null;
            if (this.StateData.IsStateKw)
            {
                newKnittingElement = this.CreateKwKnittingElementOfSelection(defaultKeyOfNewKnittingElement);
            }
            else
            {
                newKnittingElement = this.CreateFullyFashionKnittingElementOfSelection(defaultKeyOfNewKnittingElement);
            }

            if (newKnittingElement != null)
            {
                this.OpenKeEditor(newKnittingElement);
            }
        }

        #endregion

        #region Command CanCreateModuleArrangementViaSelection

        /// <summary>
        /// Same flow as the colour arrangement command: a true result ends quietly, a false one
        /// shows the translated error. The third argument is true here and false in the variant
        /// without colours below.
        /// </summary>
        private void OnCreateMaFromSelectionExecute()
        {
            if (this.CreateModuleArrangementFromSelection(true, true, true))
            {
                return;
            }

            _ = PhxMessageBox.Show(TranslationManager.Translation["SymbolView_MsgBox_KACreationFailed"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Differs from OnCreateMaFromSelectionExecute only in passing false as the third argument;
        /// it shows the same error text on failure.
        /// </summary>
        private void OnCreateMaWithoutColorsFromSelectionExecute()
        {
            if (this.CreateModuleArrangementFromSelection(true, true, false))
            {
                return;
            }

            _ = PhxMessageBox.Show(TranslationManager.Translation["SymbolView_MsgBox_KACreationFailed"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion

        #region Command CanCutSelection

        /// <summary>
        /// Cut's availability rests only on CanCutSelectionInStateData, unlike copy, which also
        /// checks the active drawing area.
        /// </summary>
        private bool OnCutCommandCanExecute(object parameter)
        {
            return this.CanCutSelectionInStateData;
        }

        private void OnCutCommandExecute()
        {
            this.CutSelectionToClipboard();
        }
        #endregion

        #region Command - Global Event Handlers

        /// <summary>
        /// A change in the repetition element factor refreshes only the drawing tool's
        /// view-dependent properties; the pick service and the tools controller are not involved.
        /// </summary>
        private void OnGlobalStatusDrawingAttributeRepetitionElementFactorChanged(object sender, EventArgs e)
        {
            this.UpdateViewDependentPropertiesOfDrawingTool();
        }

        /// <summary>
        /// The sender must be the drawing attribute dictionary, since the explicit cast throws
        /// otherwise. If the changed attribute kind no longer has a value there, the pick service's
        /// last picked info is reset before the tool properties are refreshed and the change is
        /// passed to the drawing tools controller.
        /// </summary>
        private void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
        {
            object value;
            if (!((IDrawingAttribute.IDictionaryDrawingAttributes)sender).TryGetValue(e.Argument, out value))
            {
                PickService.ResetLastPickedCdInfo();
            }

            this.UpdateViewDependentPropertiesOfDrawingTool();
            this.DrawingToolsControllerViewModel.OnGlobalStatusDrawingAttributes_HasChanged(sender, e);

            if (false /* e.Argument == DrawingAttributeKind.ToolCycleKind (other version) */ || false /* e.Argument == DrawingAttributeKind.ToolFsActivated (other version) */)
            {
                if (((IDrawingAttribute.IDictionaryDrawingAttributes)sender).TryGetValue(e.Argument, out value))
                {
                    this.DrawingToolInfoBoxHeader = this.Translation["Tables_Cycle_QuickHelp_Label"].ToString();
                    this.DrawingToolInfoBoxDescription = this.Translation["Tables_Cycle_QuickHelp_Tooltip"].ToString();
                }
                else
                {
                    this.DrawingToolInfoBoxHeader = string.Empty;
                    this.DrawingToolInfoBoxDescription = string.Empty;
                }
            }
        }

        #endregion

        #region Command - HotKey Handlers

        /// <summary>
        /// Only acts when the state data is selected. The insert dialog opens if any displayed
        /// cell, complete row, complete column, or row or column selection flag is set.
        /// </summary>
        private void OnHandleHotKey_Insert()
        {
            if (this.StateData.IsSelected)
            {
                // The raster image's filter supplies the displayed rows and columns; with no image
                // or no filter, all rows and columns of the state data are used.
                var (displayedRows, displayedCols) = this.RasterImage?.Filter?.GetFilteredRowsAndColumns() ?? (this.StateData.Rows.ToArray(), this.StateData.Columns.ToArray());
                var (anythingSelected, stateDataAreSelections, completelySelectedRows, completelySelectedColumns) = GetSelectionInfos(displayedRows, displayedCols);
                // With zero displayed rows every entry in completelySelectedColumns stays true, so
                // any displayed column is enough to open the dialog.
                if (anythingSelected || completelySelectedRows.Any() || completelySelectedColumns.Any(d => d == true) || displayedRows.Any(d => d.IsRowSelected) || displayedCols.Any(d => d.IsColumnSelected))
                {
                    this.ApplicationService.DialogContainerService.SelectionInsertDialogService.OpenDialog();
                }
            }
        }

        #endregion

        #region Command - OpenLocalColorArrangement

        /// <summary>
        /// Without a visual working state there is nothing to read. An empty key at the mouse
        /// position disables the command; otherwise the key is wrapped in a KeKey16 with default
        /// technology so CanOpenLocalModuleForEditing can decide.
        /// </summary>
        private bool OnOpenLocalColorArrangementCanExecute(object parameter)
        {
            if (this.VisualWorkingState == null)
            {
                return false;
            }

            var (keyFromNeedle, _, _, _, _) = GetColorArrangementNeedleDataAtPosition(this.VisualWorkingState, this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
            if (keyFromNeedle.Key == Data.KeKey16.Empty.Key)
            {
                return false;
            }

            return this.CanOpenLocalModuleForEditing(new Data.KeKey16(keyFromNeedle, default(KnittingTechnology), default));
        }

        /// <summary>
        /// Execute does not rely on the CanExecute result: it reads the needle data again at the
        /// validated mouse position and checks for an empty key itself.
        /// </summary>
        private void OnOpenLocalColorArrangementExecute()
        {
            var (key, mode, colaMirrorToRight, colaModuleKey, colaIndexInGraph) = GetColorArrangementNeedleDataAtPosition(this.VisualWorkingState, this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
            if (key.Key != Data.KeKey16.Empty.Key)
            {
                if (colaModuleKey != null)
                {
                    var state = StateData.StateKind;
                    if (false /* state == StateKind.Ds (other version) */ || false /* state == StateKind.Fs (other version) */ || false /* state == StateKind.Sk (other version) */)
                    {
                        var ca = this.PatternProjectData.ColorArrangementCollection.GetColorArrangement(key);
                        if (ca != null && mode != null)
                        {
                            var mir = mode.Value;
                            var searchRow = ca.StateData.Rows.FirstOrDefault(row => row.IsSearchRow());
                            if (searchRow != null && mir < ca.StateData.NrOfNeedles)
                            {
                                // colaModuleKey = searchRow.GetNeedleDataAt<Data.Key16>(NeedleDataKind.ColaModuleKey, mir, false); (other version: no colour arrangement module key data here)
                            }
                        }
                    }
                }

                // All five values read from the needle data are forwarded unchanged: key, mode,
                // mirror flag, module key and index in graph.
                this.OpenLocalColorArrangementForEditing(key, colaMirrorToRight, mode, colaModuleKey, colaIndexInGraph);
            }
        }
        #endregion

        #region Command - OpenLocalFormModule

        /// <summary>
        /// With no StateData the command is disabled; otherwise both a non-empty form key and
        /// CanOpenLocalModuleForEditing are required.
        /// </summary>
        private bool OnOpenLocalFormModuleCanExecute(object parameter)
        {
            if (StateData == null)
            {
                return false;
            }

            var (formKey, _, _, _, _) = this.GetFormDataAtPosition(this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
            return formKey.Key != Data.KeKey16.Empty.Key && this.CanOpenLocalModuleForEditing(formKey);
        }

        /// <summary>
        /// Rereads the form key at the mouse position and returns early on an empty key, so a stale
        /// CanExecute result cannot open an empty module.
        /// </summary>
        private void OnOpenLocalFormModuleExecute()
        {
            var (formKey, _, _, _, _) = this.GetFormDataAtPosition(this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
            if (formKey.Key == Data.KeKey16.Empty.Key)
            {
                return;
            }

            IModuleData module = null;
            // Compares the unflagged form key with each region host's module key, so flag bits on
            // the form key do not prevent a match; the first matching host wins.
            foreach (var moduleRegionHost in this.PatternProjectData.ModuleCollection.ModuleRegionHosts)
            {
                if (formKey.UnFlaggedKey.Key == moduleRegionHost.Module.Key.Key)
                {
                    module = moduleRegionHost.Module;
                    break;
                }
            }

            // Both tile indexes stay null unless they are calculated below, and a null index opens
            // the editor without a tile position.
            ushort? tileXIndex = null;
            ushort? tileYIndex = null;
            Data.KeKey16 formRotationAndMirroring = default;
            if (module != null
                && (false /* module.ModuleType == ModuleTypes.FormTable (other version) */
                    || false /* module.ModuleType == ModuleTypes.FormTableKA (other version) */
                    || false /* module.ModuleType == ModuleTypes.FormTableInvert (other version) */
                    || false /* module.ModuleType == ModuleTypes.FormTableInvertKA (other version) */
                    || false /* module.ModuleType == ModuleTypes.FormTableTileBased (other version) */))
            {
                var kaDetForm = DependencyInjectionFactory.GetInstance<IKADetermineFormModul>();
                var rowData = VisualWorkingState?.GetRowByIndex(this.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);
                // formRotationAndMirroring is passed out and filled by the call, but only the
                // tile indexes are forwarded to the editor.
                var calculatedRegionIndexPosition = kaDetForm.GetTilePositionOfFormModulAllRegionsBased(
                    this.VisualWorkingState,
                    rowData,
                    this.CurrentActionedMousePositionInStateRowColumIndex_Validated.X,
                    out formRotationAndMirroring);
                if (calculatedRegionIndexPosition.X >= 0)
                {
                    tileXIndex = (ushort)calculatedRegionIndexPosition.X;
                }

                if (calculatedRegionIndexPosition.Y >= 0)
                {
                    tileYIndex = (ushort)calculatedRegionIndexPosition.Y;
                }
            }

            // The arguments are passed with the Y tile index before the X tile index.
            this.OpenLocalModuleForEditing(formKey, tileYIndex, tileXIndex);
        }
        #endregion

        #region Command - OpenLocalModuleArrangement

        /// <summary>
        /// The row lookup, row bounds and needle bounds must all pass before the row's MA control
        /// data is read.
        /// </summary>
        private bool OnOpenLocalModuleArrangementCanExecute(object parameter)
        {
            if (StateData == null)
            {
                return false;
            }

            var yIndex = this.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y;
            var xIndex = this.CurrentActionedMousePositionInStateRowColumIndex_Validated.X;
            var row = StateData.GetRowByIndex(yIndex);
            if (row == null || yIndex < 0 || yIndex >= StateData.NrOfRows || xIndex < 0 || xIndex >= StateData.NrOfNeedles)
            {
                return false;
            }

            // The module arrangement key comes from the row's MA control data rather than from the
            // needle. A row without a key disables the command; otherwise the key is wrapped with
            // default technology for the editing check.
            var maDataAtPosition = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA);
            if (!maDataAtPosition.Key.HasValue)
            {
                return false;
            }

            return this.CanOpenLocalModuleForEditing(new Data.KeKey16(maDataAtPosition.Key.Value, default(KnittingTechnology), default));
        }

        /// <summary>
        /// Repeats the same bounds check as CanExecute against StateData, but the key, mode and
        /// graph index are then read from VisualWorkingState.
        /// </summary>
        private void OnOpenLocalModuleArrangementExecute()
        {
            var yIndex = this.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y;
            var xIndex = this.CurrentActionedMousePositionInStateRowColumIndex_Validated.X;
            var rowData = StateData.GetRowByIndex(yIndex);

            if (rowData == null || yIndex < 0 || yIndex >= StateData.NrOfRows || xIndex < 0 || xIndex >= StateData.NrOfNeedles)
            {
                return;
            }

            var (key, mode, indexInGraph) = GetModuleArrangementNeedleDataAtPosition(this.VisualWorkingState, this.CurrentActionedMousePositionInStateRowColumIndex_Validated);
            if (key.Key != Data.KeKey16.Empty.Key)
            {
                // Only a non-empty key opens the editor; an empty one ends the command silently.
                this.OpenLocalModuleArrangementForEditing(key, mode, indexInGraph);
            }
        }
        #endregion

        #region Command - Paste

        /// <summary>
        /// The paste helper is resolved on every query, so CanPaste reflects whatever the factory
        /// returns at that moment.
        /// </summary>
        private bool OnPasteCommandCanExecute(object parameter)
        {
            IClipboardPasteToGlobalStatus pasteHelper = DependencyInjectionFactory.GetInstance<IClipboardPasteToGlobalStatus>();
            return pasteHelper.CanPaste;
        }

        private void OnPasteCommandExecute()
        {
            // Resolves its own helper instance instead of reusing the one from CanExecute, and
            // lets it do all the paste work.
            IClipboardPasteToGlobalStatus pasteHelper = DependencyInjectionFactory.GetInstance<IClipboardPasteToGlobalStatus>();
            pasteHelper.Paste();
        }

        #endregion

        #endregion
    }
}
