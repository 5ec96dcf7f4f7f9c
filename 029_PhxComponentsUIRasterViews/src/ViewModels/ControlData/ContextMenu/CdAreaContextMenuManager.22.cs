/*
 * Keeps the control-data context menu of a raster drawing view in step with the current data. That
 * data is a value stored in the global drawing attributes or, failing that, the control data of
 * the topmost state row under the mouse. The cached menu items for the requested kind are walked
 * once to copy values into them, such as the machine-stop time, a racking selection or the
 * presser-foot type and side. For the CA and MA kinds, the entries that name a color arrangement
 * or module arrangement are then relabeled, colored, given new commands, and shown or hidden.
 * Those commands capture keys and view models at refresh time and later call services resolved
 * through dependency injection.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    using Phx.Components.Business;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.State.ControlDataRw;
    using Phx.Components.Native;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.Dialogs.Common.AssignColorArrangements;
    using Phx.Components.UI.DialogWindowManager;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base.ContextMenuCaSpecific;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base.ContextMenuCdSpecific;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base.ContextMenuMaRelated;
    using Phx.Components.Utilities.DataBaseInformationService;
    using Phx.Components.ViewModelFactory.ControlData;
    using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
    using Phx.Extensions;
    using Phx.Translation;
    using System.Linq;
    using System.Windows;

    public partial class CdAreaContextMenuManager : Infrastructure.ICleanup
    {
        /// <summary>
        /// Refresh changes of drawing attributes to each other, so that it stays synchronized.
        /// </summary>
        private void RefreshMenuItemValues(ControlDataKind kind, int rowIndex)
        {
            // Set only on the fallback path below, when the row under the mouse holds the default
            // control data for this kind. Only the CheckAreaYcOffset case reads it later, where it
            // bypasses that case's value test.
            var forceUpdate = false;
            var drawingAtributes = GlobalStatus.DrawingAttributes;
            // The guard uses rowIndex only as a bounds check against the state data's row count.
            // With NrOfRows = 10, rowIndex 10 or -1 returns at once, and 0..9 continue. The row
            // actually read further down is the validated mouse-position row, not rowIndex. Both
            // early returns also skip the final region-node update.
            if (drawingAtributes == null || rowIndex < 0 || DrawingViewViewModelBase.StateData.NrOfRows <= rowIndex)
            {
                return;
            }

            // Holds the single control-data source the rest of the method reads. It comes either
            // from the global drawing attributes or from the row under the mouse, and the first
            // source takes precedence.
            IControlDataBase controlDataBaseOfGlobalStatusOrCurrentRowData = null;

            // The control-data kind is first mapped to its drawing-attribute kind. When no entry
            // exists, TryGetValue leaves value null, the type test below fails, and the row
            // fallback is used.
            drawingAtributes.TryGetValue(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind), out object value);

            // A stored drawing-attribute value wins over the row data, so menu items show what the
            // user has set as the current drawing attribute rather than what is already in the
            // pattern.
            if (value is IControlDataBase cdDataBaseObject)
            {
                controlDataBaseOfGlobalStatusOrCurrentRowData = cdDataBaseObject;
            }
            else
            {
                //Current position processing
                var rowData = StateDataBusinessHelper.GetRowByIndexOfTopmostState(DrawingViewViewModelBase, DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
                // The row is taken from the topmost state at the validated mouse row index.
                // GetOrDefault yields the kind's default control data when the row has none, so
                // later type tests still see an object of the kind's type.
                controlDataBaseOfGlobalStatusOrCurrentRowData = rowData.GetOrDefault(kind);
                // Marks that the value came from a default rather than from real data in the row,
                // which lets CheckAreaYcOffset overwrite items it would otherwise leave alone.
                forceUpdate = rowData.IsDefault(kind);
            }

            // The cache is keyed by RasterImageControlDataKind, so the ControlDataKind is
            // converted through its numeric value narrowed to a byte. A kind with no cached menu
            // items ends the method here, before any menu item or region node is touched.
            if (!this.controlDataKindContextMenuItemsCache.ContainsKey((RasterImageControlDataKind)(byte)kind))
            {
                return;
            }

            // OfType keeps only repository-backed items, so the racking and presser-foot items
            // matched below are reached only because they are also
            // ContextMenuRepositoryItemViewModel instances. Other items in the same cache entry
            // are handled by the second switch through their ContextMenuItemType.
            foreach (var item in this.controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind].OfType<ContextMenuRepositoryItemViewModel>())
            {
                switch (kind)
                {
                    // case ControlDataKind.TakeDownMainAdditional: (other version)
                        // if (item.Repository is IControlDataItemTakeDownMainAdditionalViewModel repositoryTdmainAdditional)
                        // {
                            // if (false /* repositoryTdmainAdditional.TakeDownMainInstruction == IControlDataEnums.TakeDownMain.SelectValue (other version) */)
                            // {
                                // if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataTakeDownMain data)
                                // {
                                    // if (data.Value.HasValue)
                                    // {
                                        // item.Value = data.Value;
                                    // }
                                // }
                            // }
                        // }

                        // break;

                    case ControlDataKind.TakeDownMainOpen:
                        // This is a direct cast, so every repository-backed item cached for this
                        // kind must carry a take-down-main-open repository, or an
                        // InvalidCastException ends the refresh.
                        var repositoryTdmainOpen = (IControlDataItemTakeDownMainOpenViewModel)item.Repository;
                        if (false /* repositoryTdmainOpen.TakeDownMainOpenInstruction == IControlDataEnums.TakeDownMainOpen.SelectValue (other version) */)
                        {
                            if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataTakeDownMainOpen data)
                            {
                                if (data.ClosingDelayTime.HasValue)
                                {
                                    item.Value = data.ClosingDelayTime;
                                }
                            }
                        }

                        break;
                    case ControlDataKind.Comb:
                        // Same rule as above: each repository-backed item cached for the comb kind
                        // must hold a comb repository, or the cast throws.
                        var repositoryComb = (IControlDataItemCombViewModel)item.Repository;
                        if (false /* repositoryComb.CombInstruction == CombInstruction.SelectTopPosition (other version) */)
                        {
                            if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataComb data)
                            {
                                if (data.TopPosition.HasValue)
                                {
                                    item.Value = data.TopPosition;
                                }
                            }
                        }

                        break;
                    case ControlDataKind.MachineStop:
                        // The item is changed only when the data is machine-stop data with a
                        // stored time. Otherwise the item keeps the value it already shows.
                        if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataMachineStop dataMachineStop2)
                        {
                            if (dataMachineStop2.McStopDeziSec.HasValue)
                            {
                                // The stored time is kept in tenths of a second and shown in
                                // seconds through a float division. For example, 25 becomes 2.5
                                // and 7 becomes 0.7.
                                item.Value = dataMachineStop2.McStopDeziSec is not null ? ((float?)dataMachineStop2.McStopDeziSec.Value) / 10 : null;
                            }
                        }

                        break;
                    // case ControlDataKind.Transfer: (other version)
                        // if (item.Repository is IControlDataItemTransferSurroundingViewModel repositoryTransferPart)
                        // {
                            // // The item is updated only when its instruction is set (non-zero) and
                            // // equals the instruction of the current data, or when forceUpdate is
                            // // true. With forceUpdate, every item with a set instruction receives
                            // // the data value.
                            // if (repositoryTransferPart.TransferSurroundingInstruction != 0 && (repositoryTransferPart.TransferSurroundingInstruction == ((IControlDataTransferSurrounding)controlDataBaseOfGlobalStatusOrCurrentRowData).TransferSurroundingInstruction || forceUpdate))
                            // {
                                // if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataTransferSurrounding data)
                                // {
                                    // if (data.Value.HasValue)
                                    // {
                                        // item.Value = data.Value;
                                    // }
                                // }
                            // }
                        // }

                        // break;
                    case ControlDataKind.TransferMultiSystem:
                        // If no TransferMultiSystem instruction is set or if it doesn't contain a multi selection, do nothing.
                        if (item.Repository is IControlDataItemTransferMultiSystemViewModel repositoryMultiGap &&
                            true /* repositoryMultiGap.TransferMultiSystemInstruction != IControlDataEnums.TransferMultiSystem.NotUsed (other version) */ &&
                            repositoryMultiGap.TransferMultiSystemInstruction == ((IControlDataTransferMultiSystem)controlDataBaseOfGlobalStatusOrCurrentRowData).TransferMultiSystemInstruction
                            && controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataTransferMultiSystem data1)
                        {
                            //Transfer number serials or from material to zigzag presser foot or set transfer left, based on value settings of state data item 1
                            //Numeric values
                            switch (data1.TransferMultiSystemInstruction)
                            {
                                // These four instructions copy only the distance, racking distance
                                // and direction. Instructions not listed here leave the repository
                                // untouched.
                                // case IControlDataEnums.TransferMultiSystem.TransferNumberSeries: (other version)
                                // case IControlDataEnums.TransferMultiSystem.TransferFromMaterialToZigZagPresserFoot: (other version)
                                // case IControlDataEnums.TransferMultiSystem.SetTransferLeft: (other version)
                                // case IControlDataEnums.TransferMultiSystem.TransferMaterialToFreeDefinedOrder: (other version)
                                    // repositoryMultiGap.MaxDistance = data1.MaxDistance;
                                    // repositoryMultiGap.DistanceFromRacking = data1.DistanceFromRacking;
                                    // repositoryMultiGap.TransferDirectionInstruction = data1.TransferDirectionInstruction;
                                    // break;

                                //Direct drive directions
                                // case IControlDataEnums.TransferMultiSystem.TransferDirectDrive: (other version)
                                    // repositoryMultiGap.MaxDistance = data1.MaxDistance;
                                    // repositoryMultiGap.DistanceFromRacking = data1.DistanceFromRacking;
                                    // repositoryMultiGap.TransferDirectionInstruction = data1.TransferDirectionInstruction;
                                    // repositoryMultiGap.FreeDefinedOrderValueLeft = data1.FreeDefinedOrderValueLeft;
                                    // repositoryMultiGap.FreeDefinedOrderValueRight = data1.FreeDefinedOrderValueRight;
                                    // break;
                            }
                        }

                        break;

                    /*
                     * racking rear
                     */
                    case ControlDataKind.RackingRearValue:
                        // Only values outside -6..6 are synced, that is 7 and above or -7 and
                        // below. For a value of 8, the selection moves to the racking item whose
                        // repository value is 8. A value of 3 leaves the current selection as it
                        // is.
                        if (item is ContextMenuRackingItemSelectionViewModel repositoryRacking &&
                            controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataRackingRearValue idataRacking &&
                            ((idataRacking.Value > (sbyte)6) || (idataRacking.Value < (sbyte)-6)))
                        {
                            // Each entry in RackingValues must carry a racking-rear repository, or
                            // the cast inside the lambda throws. The first entry with an equal
                            // value is taken, and when none matches the selection is left
                            // unchanged.
                            var tmp = repositoryRacking.RackingValues.FirstOrDefault(d => ((IControlDataItemRackingRearValueViewModel)d.Repository).Value == idataRacking.Value);
                            if (tmp != null)
                            {
                                repositoryRacking.SelectedRackingItem = tmp;
                            }
                        }

                        break;
                    /*
                     * racking front
                     */
                    case ControlDataKind.RackingAdditionalFrontValue:
                        // Same rule as the rear racking case: values from -6 to 6 leave the
                        // selection alone. The two pattern tests are written in the other order,
                        // which does not change the result because both must hold.
                        if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataRackingAdditionalFrontValue data2 &&
                            item is ContextMenuRackingItemSelectionViewModel repositoryRackingFront &&
                            (data2.Value > (sbyte)6 ||
                             data2.Value < (sbyte)-6))
                        {
                            // Finds the first front racking entry with the same signed value.
                            // Every entry's repository must be the front additional type for the
                            // cast to succeed.
                            var tmp = repositoryRackingFront.RackingValues.FirstOrDefault(d => ((IControlDataItemRackingAdditionalFrontValueViewModel)d.Repository).Value == data2.Value);
                            if (tmp != null)
                            {
                                repositoryRackingFront.SelectedRackingItem = tmp;
                            }
                        }

                        break;
                    /*
                     * racking rear
                     */
                    case ControlDataKind.RackingAdditionalRearValue:
                        // Mirror of the front case for the rear additional racking value, with the
                        // same -6..6 window left untouched.
                        if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataRackingAdditionalRearValue data3 &&
                            item is ContextMenuRackingItemSelectionViewModel repositoryRackingRear &&
                            (data3.Value > (sbyte)6 ||
                             data3.Value < (sbyte)-6))
                        {
                            // Picks the matching rear additional entry by value. If no entry
                            // matches, the previous selection stays.
                            var tmp = repositoryRackingRear.RackingValues.FirstOrDefault(d => ((IControlDataItemRackingAdditionalRearValueViewModel)d.Repository).Value == data3.Value);
                            if (tmp != null)
                            {
                                repositoryRackingRear.SelectedRackingItem = tmp;
                            }
                        }

                        break;
                    // case ControlDataKind.CollectionClampOffset: (other version)
                        // var repositoryCollectionClamp = (IControlDataItemCollectionClampViewModel)item.Repository;
                        // if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataCollectionClamp data4)
                        // {
                            // // Only the offset rows of the first clamp item are shown; any further
                            // // items are not read here.
                            // repositoryCollectionClamp.Value = data4.Items.FirstOrDefault()!.InstructionOffsetRows;
                        // }

                        // break;
                    // case ControlDataKind.YcOffset: (other version)

                        // var repositoryYcOffset = (IControlDataItemYcPresetViewModel)item.Repository;
                        // if (controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataYcPreset data5)
                        // {
                            // // Four clamp instructions carry a row offset, and they are checked
                            // // first. If the item has one of them, the open-offset and
                            // // border-position branches below are not reached even when they would
                            // // also match.
                            // if (false /* repositoryYcOffset.ClampInstruction == ClampInstruction.SelectOffsetAndClose (other version) */ ||
                                // false /* repositoryYcOffset.ClampInstruction == ClampInstruction.SelectOffsetAndCloseAndSetClosingDelay (other version) */
                                // || false /* repositoryYcOffset.ClampInstruction == ClampInstruction.SelectOffsetAndOpen (other version) */ ||
                                // false /* repositoryYcOffset.ClampInstruction == ClampInstruction.SelectOffsetAndOpenAndSetOpeningDelay (other version) */)
                            // {
                                // if (!data5.ClampOffsetRows.HasValue)
                                // {
                                    // // continue moves on to the next menu item, so an item whose
                                    // // data has no offset keeps its previous value.
                                    // continue;
                                // }

                                // item.Value = data5.ClampOffsetRows;
                            // }
                            // else if (false /* repositoryYcOffset.ClampOpenInstruction == ClampInstruction.SelectValue (other version) */ &&
                                     // repositoryYcOffset.ClampOpenInstruction == data5.ClampOpenInstruction)
                            // {
                                // if (!data5.ClampOpenOffsetRows.HasValue)
                                // {
                                    // continue;
                                // }

                                // item.Value = data5.ClampOpenOffsetRows;
                            // }
                            // else if (false /* repositoryYcOffset.YcBorderPos == IControlDataEnums.YCBorderPos.YcBorderPosOffset (other version) */ &&
                                     // repositoryYcOffset.YcBorderPos == data5.YcBorderPos &&
                                     // data5.YcBorderPosOffsetNeedle.HasValue)
                            // {
                                // if (!data5.YcBorderPosOffsetNeedle.HasValue)
                                // {
                                    // continue;
                                // }

                                // item.Value = data5.YcBorderPosOffsetNeedle;
                            // }
                        // }

                        // break;
                    case ControlDataKind.CheckAreaYcOffset:
                        // Both are direct casts, so the item's repository must be the check-area
                        // YC-offset type. A null data reference passes the cast and is caught by
                        // the null-conditional test below.
                        var repositoryCheckAreaYcOffset = (IControlDataItemCheckAreaYcOffsetViewModel)item.Repository;
                        var controlDataCheckAreaYcOffset = (IControlDataCheckAreaYcOffset)controlDataBaseOfGlobalStatusOrCurrentRowData!;

                        if ((repositoryCheckAreaYcOffset.Values.All(d => true /* d.CheckAreaYcOffsetKind != IControlDataEnums.CheckAreaYcOffsetKind.Value (other version) */)) || forceUpdate)
                        {
                            if (controlDataCheckAreaYcOffset?.Values != null && controlDataCheckAreaYcOffset.Values.Any())
                            {
                                // (other version: its value view models held a copy of the whole control data; here they hold a kind and an offset)
                                // repositoryCheckAreaYcOffset.Values.ForEach(d => d.CheckAreaYcOffsetData.DataCheckAreaYcOffset = controlDataCheckAreaYcOffset!.PhxClone());
                            }
                        }

                        break;
                    case ControlDataKind.PresserFootW:

                        // The item must be the W presser-foot menu item and the data W
                        // presser-foot data. Otherwise neither selection is touched.
                        if (item is ContextMenuPresserFootWItemViewModel repositoryPresserFootW && controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataPresserFootW data6)
                        {
                            // Walks all type entries instead of stopping at the first match, so if
                            // several entries share the data's type, the last one becomes
                            // selected. If none matches, the previous selection remains.
                            foreach (var presserFootTypeKindItemViewModel in repositoryPresserFootW.PresserFootTypeKindViewModelItemsWoFirstItem!)
                            {
                                if (presserFootTypeKindItemViewModel.Value == data6.PresserFootType)
                                {
                                    repositoryPresserFootW.SelectedPresserFootTypeKindItemViewModel = presserFootTypeKindItemViewModel;
                                }
                            }

                            // The system side is synced in the same way, on its own and after the
                            // type. A match on the type alone still updates the type selection
                            // even when no side entry matches.
                            foreach (var presserFootSystemSideItemViewModel in repositoryPresserFootW.PresserFootSystemSideKindViewModel!.Items)
                            {
                                if (presserFootSystemSideItemViewModel.Value == data6.SystemSide)
                                {
                                    repositoryPresserFootW.SelectedPresserFootSystemSideKindItemViewModel = presserFootSystemSideItemViewModel;
                                }
                            }
                        }

                        break;
                    case ControlDataKind.PresserFootE:

                        // Same handling as the W presser foot, applied to the E presser-foot menu
                        // item and data.
                        if (item is ContextMenuPresserFootEItemViewModel repositoryPresserFootE && controlDataBaseOfGlobalStatusOrCurrentRowData is IControlDataPresserFootE data7)
                        {
                            // For the E item the rule is again last match wins, with the selection
                            // kept when nothing matches.
                            foreach (var presserFootTypeKindItemViewModel in repositoryPresserFootE.PresserFootTypeKindViewModelItemsWoFirstItem!)
                            {
                                if (presserFootTypeKindItemViewModel.Value == data7.PresserFootType)
                                {
                                    repositoryPresserFootE.SelectedPresserFootTypeKindItemViewModel = presserFootTypeKindItemViewModel;
                                }
                            }

                            // Side selection for the E item follows its type selection, and the
                            // two are matched independently.
                            foreach (var presserFootSystemSideKindItemViewModel in repositoryPresserFootE.PresserFootSystemSideKindViewModel!.Items)
                            {
                                if (presserFootSystemSideKindItemViewModel.Value == data7.SystemSide)
                                {
                                    repositoryPresserFootE.SelectedPresserFootSystemSideKindItemViewModel = presserFootSystemSideKindItemViewModel;
                                }
                            }
                        }

                        break;

                    // case ControlDataKind.FournisseurAdditionalCAL: (other version)
                        // if (item is ContextMenuFournisseurAdditionalCALViewModel contextMenuFournisseurAdditionalCALViewModel)
                        // {
                            // // When no pattern collection is loaded, NotSet is passed so the items
                            // // still update without a feed wheel type.
                            // contextMenuFournisseurAdditionalCALViewModel.UpdateValues(DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() ?? Data.PatternData.Machine.FeedWheelType.NotSet);
                        // }

                        // break;
                }
            }

            // The second pass handles only the CA and MA kinds. It finds specific menu entries by
            // their ContextMenuItemType instead of by repository, and these entries are typed as
            // DrawingAttributeCdOptionsViewModel.
            switch (kind)
            {
                case ControlDataKind.CA:
                    // FirstOrDefault returns null when no entry of this type is cached, and the
                    // null check below then skips it. A found entry that is not a
                    // DrawingAttributeCdOptionsViewModel would make the cast throw.
                    var contextMenuDrawingAttributeCa = (DrawingAttributeCdOptionsViewModel)this.controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind].FirstOrDefault(d => d.ContextMenuItemType == ContextMenuItemType.SpecificCd)!;

                    if (contextMenuDrawingAttributeCa != null)
                    {
                        var drawingViewViewModel = this.DrawingViewViewModelBase;
                        // The CA blocks always read the row under the mouse, even when a global
                        // drawing-attribute value was used in the first loop. The open-in-editor
                        // entry therefore names the CA actually present in the pattern at that
                        // row.
                        var controlDataCA = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated).GetOrDefault(kind) as IControlDataCA;

                        if (controlDataCA != null)
                        {
                            // Without a key there is no color arrangement to open, so the entry is
                            // hidden. The same happens for a missing CA data object and for an
                            // unresolved local view model.
                            if (controlDataCA.Key != null)
                            {
                                var caKey = (Data.Key16)controlDataCA.Key;

                                // When no pattern project data is loaded, the null-conditional
                                // gives a null element, and the entry is shown only if a local
                                // view model is still found for it.
                                var colorArrangementKnittingElementData = this.DrawingViewViewModelBase.PatternProjectData?.ColorArrangementCollection.GetColorArrangement(caKey);

                                var colorArrangementLocalViewModel = this.DrawingViewViewModelBase.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementKnittingElementData);

                                if (colorArrangementLocalViewModel != null)
                                {
                                    // The label is built from the arrangement name, the translated
                                    // action text, four spaces and the hotkey text for opening the
                                    // symbol in the knitting drawing editor. The null-forgiving
                                    // operator requires that hotkey to be configured.
                                    contextMenuDrawingAttributeCa.DisplayText = $"{colorArrangementLocalViewModel.MetaDataViewModel.Name} - {TranslationManager.Translation["SymbolView_ContextMenuItem_NdOpenCaInKeEditor"]}    {HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenSymbolInKnittingDrawingEditor, typeof(IHotkeyConfigurationDrawingView))!.TranslatedText}";
                                    contextMenuDrawingAttributeCa.IndicatorColor = colorArrangementLocalViewModel.MetaDataViewModel.DataColor.Color;

                                    // The command captures the view model, the key and the element
                                    // data as they are now. Clicking it later acts on the CA found
                                    // during this refresh, even if the mouse has moved since.
                                    contextMenuDrawingAttributeCa.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                                    {
                                        IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

                                        // Any properties dialog open for this element is closed
                                        // before the editor view is opened for the same key.
                                        applicationService.DialogContainerService.ColorArrangementPropertiesDialogService.CloseDialog(colorArrangementKnittingElementData);

                                        applicationService.ColorArrangementService.OpenViewForColorArrangementElement(
                                            drawingViewViewModel.PatternProjectData,
                                            caKey);
                                    });

                                    // The entry becomes visible only after its text, color and
                                    // command have all been set, so it is never shown with stale
                                    // ones.
                                    contextMenuDrawingAttributeCa.IsVisible = true;
                                }
                                else
                                {
                                    contextMenuDrawingAttributeCa.IsVisible = false;
                                }
                            }
                            else
                            {
                                contextMenuDrawingAttributeCa.IsVisible = false;
                            }
                        }
                        else
                        {
                            contextMenuDrawingAttributeCa.IsVisible = false;
                        }
                    }

                    // This entry offers a refresh of the sub-colors for a CA used by one pattern
                    // only. It is looked up in the same cache entry by its own
                    // ContextMenuItemType.
                    var contextMenuDrawingAttributeCaUpdateTs = (DrawingAttributeCdOptionsViewModel)this.controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind].FirstOrDefault(d => d.ContextMenuItemType == ContextMenuItemType.UpdateSubColorsInCaForThisPattern)!;
                    if (contextMenuDrawingAttributeCaUpdateTs != null)
                    {
                        // It is hidden first, and only the full chain of checks below shows it
                        // again. Any failed check therefore leaves it hidden rather than showing
                        // values from an earlier refresh.
                        contextMenuDrawingAttributeCaUpdateTs.IsVisible = false;
                        var drawingViewViewModel = this.DrawingViewViewModelBase;

                        // Only a design view has the design state data that the refresh command
                        // writes to. In other view types the entry stays hidden.
                        if (drawingViewViewModel is DesignViewViewModel designViewViewModel)
                        {
                            var controlDataCA = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated).GetOrDefault(kind) as IControlDataCA;

                            if (controlDataCA != null)
                            {
                                if (controlDataCA.Key != null)
                                {
                                    Data.Key16 caKey = (Data.Key16)controlDataCA.Key;

                                    var currentPatternProject = this.DrawingViewViewModelBase.PatternProjectData;
                                    if (currentPatternProject != null)
                                    {
                                        var colorArrangementCollection = currentPatternProject.ColorArrangementCollection;
                                        var colorArrangementKnittingElementData = colorArrangementCollection.GetColorArrangement(caKey);

                                        var projectVm = this.DrawingViewViewModelBase.PatternProjectDataViewModel;
                                        var colorArrangementLocalViewModel = projectVm.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementKnittingElementData);

                                        if (colorArrangementLocalViewModel != null)
                                        {
                                            // The references that use this arrangement are
                                            // narrowed to single-pattern view models. Their count
                                            // decides which of the two update entries is offered.
                                            var singlePatternUsedInformation = projectVm.StatusViewModel.UsedInformationViewModel
                                                .GetUsedReferences(colorArrangementLocalViewModel)
                                                .OfType<ISinglePatternDataViewModel>().ToList();

                                            // Exactly one using pattern shows this entry, while
                                            // two or more show the replace-in-project entry
                                            // instead. For example, a CA used by one pattern gets
                                            // an update in place, and one used by three patterns
                                            // gets cloned.
                                            if (singlePatternUsedInformation != null && singlePatternUsedInformation.Count == 1)
                                            {
                                                contextMenuDrawingAttributeCaUpdateTs.DisplayText = $"{colorArrangementLocalViewModel.MetaDataViewModel.Name} - {TranslationManager.Translation["UpdateSubColorsInCaForThisPattern"]}";
                                                contextMenuDrawingAttributeCaUpdateTs.IndicatorColor = colorArrangementLocalViewModel.MetaDataViewModel.DataColor.Color;

                                                contextMenuDrawingAttributeCaUpdateTs.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                                                {
                                                    // The sub-color refresh on the design state data
                                                    // runs inside a transaction unit, so it is recorded
                                                    // under that transaction id.
                                                    using (var transactionUnit = new Data.TransactionUnit((Data.TransactionId)60037 /* Update SubColors in Color Arrangement Element */))
                                                    {
                                                        IUpdateColorArrangements colorArrangementBusiness = DependencyInjectionFactory.GetInstance<IUpdateColorArrangements>();

                                                        colorArrangementBusiness.RefreshCaSubColors(designViewViewModel.DesignStateData, colorArrangementKnittingElementData!);
                                                    }

                                                    // The editor view is opened only after the
                                                    // transaction unit has been disposed, that is, once
                                                    // the refresh has ended.
                                                    var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

                                                    applicationService.ColorArrangementService.OpenViewForColorArrangementElement(
                                                        currentPatternProject,
                                                        caKey);
                                                });

                                                contextMenuDrawingAttributeCaUpdateTs.IsVisible = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This entry handles a CA shared by several patterns. It clones the
                    // arrangement so that only this design is moved to a new copy with refreshed
                    // sub-colors.
                    var contextMenuDrawingAttributeCaReplaceInProject = (DrawingAttributeCdOptionsViewModel)this.controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind].FirstOrDefault(d => d.ContextMenuItemType == ContextMenuItemType.UpdateSubColorsInCaAndReplaceInProject)!;
                    if (contextMenuDrawingAttributeCaReplaceInProject != null)
                    {
                        // It starts hidden, just like the single-pattern entry, and is shown only
                        // when every check below passes.
                        contextMenuDrawingAttributeCaReplaceInProject.IsVisible = false;
                        var drawingViewViewModelReplaceCa = this.DrawingViewViewModelBase;

                        if (drawingViewViewModelReplaceCa is DesignViewViewModel designViewViewModelReplaceCa)
                        {
                            var controlDataCA = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated).GetOrDefault(kind) as IControlDataCA;

                            if (controlDataCA != null)
                            {
                                if (controlDataCA.Key != null)
                                {
                                    Data.Key16 caKey = (Data.Key16)controlDataCA.Key;

                                    var currentPatternProject = this.DrawingViewViewModelBase.PatternProjectData;
                                    if (currentPatternProject != null)
                                    {
                                        var colorArrangementCollection = currentPatternProject.ColorArrangementCollection;
                                        var colorArrangementKnittingElementData = colorArrangementCollection.GetColorArrangement(caKey);

                                        var projectVm = this.DrawingViewViewModelBase.PatternProjectDataViewModel;

                                        var colorArrangementLocalViewModel = projectVm.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementKnittingElementData);

                                        // The element data must be present as well as its view
                                        // model, because the command clones that data.
                                        if (colorArrangementKnittingElementData != null && colorArrangementLocalViewModel != null)
                                        {
                                            var singlePatternUsedInformation = projectVm.StatusViewModel.UsedInformationViewModel
                                                .GetUsedReferences(colorArrangementLocalViewModel)
                                                .OfType<ISinglePatternDataViewModel>().ToList();

                                            // Needs more than one using single pattern, which is
                                            // the opposite of the single-pattern entry's count of
                                            // exactly one. For any CA at most one of the two
                                            // entries is shown.
                                            if (singlePatternUsedInformation != null && singlePatternUsedInformation.Count > 1)
                                            {
                                                contextMenuDrawingAttributeCaReplaceInProject.DisplayText = $"{colorArrangementLocalViewModel.MetaDataViewModel.Name} - {TranslationManager.Translation["SymbolView_ContextMenu_UpdateSubColorsInCaAndReplaceInProject"]}";
                                                contextMenuDrawingAttributeCaReplaceInProject.IndicatorColor = colorArrangementLocalViewModel.MetaDataViewModel.DataColor.Color;

                                                contextMenuDrawingAttributeCaReplaceInProject.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                                                {
                                                    // The clone receives a new identity so that it can
                                                    // live beside the original in the collection instead
                                                    // of replacing it.
                                                    Data.PatternData.KnittingElements.IColorArrangementData caCloned = colorArrangementKnittingElementData.PhxClone();

                                                    caCloned.ChangeIdentity();

                                                    // The new name comes from
                                                    // DetermineNewColorArrangementName, based on the
                                                    // original name and an empty suffix. It is written
                                                    // to both the file path and the name.
                                                    caCloned.MetaData.FilePath = caCloned.MetaData.Name = DetermineNewColorArrangementName(projectVm, caCloned.MetaData.Name, "");

                                                    Data.PatternData.KnittingElements.IColorArrangementData? localizedCa;

                                                    using (var transactionUnit = new Data.TransactionUnit((Data.TransactionId)60038 /* Clone and Replace Color Arrangement Element in State Data */))
                                                    {
                                                        // The localizer takes the clone into the project's
                                                        // color arrangement collection and returns the
                                                        // resulting element through localizedCa. That
                                                        // element's key is what the rows are switched to.
                                                        DependencyInjectionFactory.GetInstance<Business.Localizing.ILocalizer>().LocalizeColorArrangement(caCloned, projectVm.ColorArrangementCollectionViewModel.ColorArrangementCollection, out localizedCa);

                                                        // Every row of the design state data is visited,
                                                        // inside the same transaction unit as the localizing
                                                        // and the sub-color refresh.
                                                        foreach (var row in designViewViewModelReplaceCa.DesignStateData.Rows)
                                                        {
                                                            var cd = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA);

                                                            if (localizedCa != null && cd?.Key != null)
                                                            {
                                                                // Rows are matched on the inner Key value of the CA
                                                                // key. Rows that reference any other arrangement, or
                                                                // that have no CA key, keep their data unchanged.
                                                                if (cd.Key!.Value.Key == caKey.Key)
                                                                {
                                                                    // The stored CA data is not changed in place. A
                                                                    // writeable copy gets the new key and is then set
                                                                    // back on the row for the CA kind.
                                                                    var setCa = cd.GetWriteable();

                                                                    setCa.SetKey(localizedCa.Key);
                                                                    row.Set(ControlDataKind.CA, setCa);
                                                                }
                                                            }
                                                        }

                                                        IUpdateColorArrangements colorArrangementBusiness = DependencyInjectionFactory.GetInstance<IUpdateColorArrangements>();

                                                        // The sub-colors are refreshed for the new localized
                                                        // arrangement, after all matching rows point to it.
                                                        colorArrangementBusiness.RefreshCaSubColors(designViewViewModelReplaceCa.DesignStateData, localizedCa);
                                                    }

                                                    // The editor is opened only when localizing produced
                                                    // an element, and it is opened on the new key rather
                                                    // than on the original one.
                                                    if (localizedCa != null)
                                                    {
                                                        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

                                                        applicationService.ColorArrangementService.OpenViewForColorArrangementElement(
                                                            currentPatternProject,
                                                            localizedCa.Key);
                                                    }
                                                });

                                                contextMenuDrawingAttributeCaReplaceInProject.IsVisible = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This entry opens the CA assignment dialog. It does not depend on the row
                    // under the mouse.
                    var drawingAttributeCaOptionsViewModelAssignCas = (DrawingAttributeCdOptionsViewModel)this.controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind].FirstOrDefault(d => d.ContextMenuItemType == ContextMenuItemType.ShowCaAssignmentDialog)!;
                    if (drawingAttributeCaOptionsViewModelAssignCas != null)
                    {
                        // It is hidden unless the view is a design view with pattern project data
                        // loaded.
                        drawingAttributeCaOptionsViewModelAssignCas.IsVisible = false;

                        if (this.DrawingViewViewModelBase is DesignViewViewModel && this.DrawingViewViewModelBase.PatternProjectData != null)
                        {
                            drawingAttributeCaOptionsViewModelAssignCas.DisplayText = $"{TranslationManager.Translation["RasterView_ContextMenu_ControlData_ShowCaAssignmentDialog_Label"]}";
                            // Unlike the other commands, this lambda reads
                            // DrawingViewViewModelBase through this when it runs, so it uses the
                            // project view model current at click time.
                            drawingAttributeCaOptionsViewModelAssignCas.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                            {
                                IAssignColorArrangementsDialog dialog = DependencyInjectionFactory.GetInstance<IAssignColorArrangementsDialog>();

                                // The order is required: the dialog is initialized with the
                                // project view model, shown modally over the main window, and
                                // cleaned up once DoModal returns.
                                dialog.Init(this.DrawingViewViewModelBase.PatternProjectDataViewModel);

                                ((BasicControls.Contracts.IDialogBase)dialog).DoModal(Application.Current.MainWindow, true);

                                ((Infrastructure.ICleanup)dialog).Cleanup();
                            });

                            drawingAttributeCaOptionsViewModelAssignCas.IsVisible = true;
                        }
                    }

                    break;
                case ControlDataKind.MA:
                    // The MA kind offers only the open-in-editor entry, built like the CA one but
                    // for module arrangements.
                    var contextMenuDrawingAttributeMa = (DrawingAttributeCdOptionsViewModel)this.controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind].FirstOrDefault(d => d.ContextMenuItemType == ContextMenuItemType.SpecificCd)!;
                    if (contextMenuDrawingAttributeMa != null)
                    {
                        // As for CA, the data comes from the topmost state row at the validated
                        // mouse position, not from the global drawing attributes.
                        var controlDataMa = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated).GetOrDefault(kind) as IControlDataMa;

                        if (controlDataMa != null)
                        {
                            // An MA control data without a key hides the entry, and so does a
                            // missing control data object.
                            if (controlDataMa.Key != null)
                            {
                                var maKey = (Data.Key16)controlDataMa.Key;

                                // The key is resolved through the loaded project's module
                                // arrangement collection, and the local view model is then looked
                                // up for that element.
                                var maData = this.DrawingViewViewModelBase.PatternProjectData.ModuleArrangementCollection.GetModuleArrangement(maKey);

                                var projectVm = this.DrawingViewViewModelBase.PatternProjectDataViewModel;

                                var maLocalViewModel = projectVm.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(maData);

                                if (maLocalViewModel != null)
                                {
                                    // The label uses the arrangement name, the translated action
                                    // text and the hotkey text. Unlike the CA label, there is no
                                    // dash between name and action.
                                    contextMenuDrawingAttributeMa.DisplayText = $"{maLocalViewModel.MetaDataViewModel.Name} {TranslationManager.Translation["SymbolView_ContextMenuItem_NdOpenMaInKeEditor"]}    {HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenSymbolInKnittingDrawingEditor, typeof(IHotkeyConfigurationDrawingView))!.TranslatedText}";
                                    contextMenuDrawingAttributeMa.IndicatorColor = maLocalViewModel.MetaDataViewModel.DataColor.Color;

                                    // The command captures the element data, the project view
                                    // model and the key. When clicked, it closes the element's
                                    // properties dialog and then opens the editor view for that
                                    // key.
                                    contextMenuDrawingAttributeMa.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                                    {
                                        IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

                                        applicationService.DialogContainerService.ModuleArrangementPropertiesDialogService.CloseDialog(maData);

                                        applicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(projectVm.PatternProjectData, maKey);
                                    });

                                    // The entry is shown only once a local view model was found,
                                    // and hidden in every other branch.
                                    contextMenuDrawingAttributeMa.IsVisible = true;
                                }
                                else
                                {
                                    contextMenuDrawingAttributeMa.IsVisible = false;
                                }
                            }
                            else
                            {
                                contextMenuDrawingAttributeMa.IsVisible = false;
                            }
                        }
                        else
                        {
                            contextMenuDrawingAttributeMa.IsVisible = false;
                        }
                    }

                    break;
            }

            // Runs after both passes for any kind that had cached menu items. The early returns
            // for a missing drawing-attribute set, an out-of-range row and an uncached kind all
            // skip it.
            this.UpdateRegionNodes(kind);
        }
    }
}
