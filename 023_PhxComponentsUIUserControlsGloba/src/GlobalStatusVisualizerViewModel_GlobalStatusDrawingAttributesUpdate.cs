using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Vectors;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer;

public partial class GlobalStatusVisualizerViewModel
{
    /// <summary>
    /// Update the DrawingAttributeItem in DrawingAttributeItems for the specified DrawingAttributeKind according to the GlobalStatusDrawingAttributes
    /// </summary>
    private void UpdateDrawingAttributeItem(DrawingAttributeKind drawingKind)
    {
        // When the kind is not in the global status, drawing is null. Every branch must therefore
        // cope with a null drawing, and the type tests below simply fail for it.
        GlobalStatusDrawingAttributes.TryGetValue(drawingKind, out var drawing);
        var patternProjectDataViewModel = PatternProjectDataViewModel;
        // The item is fetched or created before the switch. Branches that return early still leave
        // an entry in the collection, with whatever header and details it already had.
        var item = GetDrawingAttributeItemWithCreationIfNotExists(drawingKind);

        switch (drawingKind)
        {
            case DrawingAttributeKind.None:
                item.ItemHeader = new IconResourceKeyAndTooltip { IconResourceKey = "DrawingSelection16_Yellow", ToolTip = Translation["SelectionRibbonGroup"].ToString() };
                // Selecting None keeps only the selection item. Every other kind's entry is
                // removed from the panel. The list is copied first because items are removed from
                // the same collection while it is being iterated.
                DrawingAttributeItems.Where(m => m.DrawingAttributeKind != drawingKind).ToList().ForEach(m => DrawingAttributeItems.Remove(m));

                break;

            case DrawingAttributeKind.CA:
                var caViewModel = new
                {
                    gsKey = Key16.Empty
                };

                if (drawing is IControlDataCA source)
                {
                    // A control-data CA may carry no key, so null is turned into the empty key and
                    // takes the icon branch below.
                    caViewModel = caViewModel with {gsKey = source.Key ?? Key16.Empty};
                }

                else if (drawing is IDrawingAttributeColorArrangeElement colorArrangeElement)
                {
                    caViewModel = caViewModel with {gsKey = colorArrangeElement.ColorArrangeElement.Key};
                }

                // Keys are compared through their Key member against the empty key. When neither
                // accepted source type is present, or the control data has no key, the generic CA
                // icon is shown instead of a lookup.
                if (caViewModel.gsKey.Key != Key16.Empty.Key)
                {
                    // The arrangement is looked up in the repository by key. If no element
                    // matches, both header and details become null.
                    var caViewModelItem = PatternProjectDataViewModel.RepositoryCollectionViewModel.Elements.OfType<IColorArrangementLocalViewModel>().FirstOrDefault(ct => ct.Key.Equals(caViewModel.gsKey));
                    item.ItemDetails = caViewModelItem?.DataColor.Brush;
                    item.ItemHeader = caViewModelItem;
                }
                else
                {
                    item.ItemHeader = new IconResourceKeyAndTooltip { IconResourceKey = "CaCdSubContextRowBar16_White", ToolTip = Translation["SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCA"].ToString() };
                }

                // This runs after the case-specific details are chosen. Every CA drawing, found or
                // not, passes through it without a table view model.
                SetItemDetailsDefaultHandler(drawing, item);
                break;

            case DrawingAttributeKind.CarriageDirection:
                var carriageDirectionppViewModel = patternProjectDataViewModel.ControlDataCarriageDirectionViewModel;
                item.ItemHeader = carriageDirectionppViewModel;

                if (drawing is IControlDataCarriageDirection ppModel)
                {
                    // The detail is a new item built from a writeable copy of the drawn control
                    // data, so the panel shows the drawn values. The same pattern repeats for the
                    // other control-data kinds below.
                    var itemViewModel = carriageDirectionppViewModel.CreateNewItem(ppModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, carriageDirectionppViewModel);
                break;

            case DrawingAttributeKind.CarriageSpeed:
                var carriageSpeedModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefCarriageSpeed
                };

                var carriageSpeedppViewModel = patternProjectDataViewModel.TableCarriageSpeedViewModel;
                item.ItemHeader = carriageSpeedppViewModel;
                
                // A single carriage-speed reference picks its row by key. A list of references
                // clears the details. Any other drawing leaves the details untouched.
                if (carriageSpeedModel.tableItemRefBase is not null)
                {
                    var tableItem = carriageSpeedppViewModel.Items.FirstOrDefault(m => m.Key.Equals(carriageSpeedModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }

                else if (drawing is IEnumerable<ITableItemRefBase>)
                {
                    item.ItemDetails = null;
                }
                SetItemDetailsDefaultHandler(drawing, item, carriageSpeedppViewModel);
                break;

            case DrawingAttributeKind.CollectionChamberMonitoring:
                var collectionChamberMonitoringViewModel = patternProjectDataViewModel.ControlDataCollectionChamberMonitoringViewModel;
                item.ItemHeader = collectionChamberMonitoringViewModel;

                if (drawing is IControlDataCollectionChamberMonitoring cccModel)
                {
                    var itemViewModel = collectionChamberMonitoringViewModel.CreateNewItem(cccModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }

                item.ItemHeader = patternProjectDataViewModel.ControlDataCollectionChamberMonitoringViewModel;
                SetItemDetailsDefaultHandler(drawing, item, collectionChamberMonitoringViewModel);
                break;

            case DrawingAttributeKind.Comb:
                var combViewModel = patternProjectDataViewModel.ControlDataCombViewModel;
                item.ItemHeader = combViewModel;

                if (drawing is IControlDataComb combModel)
                {
                    var itemViewModel = combViewModel.CreateNewItem(combModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, combViewModel);
                break;

            case DrawingAttributeKind.Cycle:
                var cycleppViewModel = patternProjectDataViewModel.TableCycleViewModel;
                item.ItemHeader = cycleppViewModel;

                // Only a list of table references changes the details here. A single reference or
                // other data keeps the previous details for the default handler.
                switch (drawing)
                {
                    case IEnumerable<ITableItemRefBase> itemRefBases:
                        var itemRefBaseList = itemRefBases.ToList();

                        // Several references at once have no single row to show, so the details
                        // are cleared.
                        if (itemRefBaseList.Count > 1)
                        {
                            item.ItemDetails = null;
                        }
                        else
                        {
                            // With one reference, its key selects the row. An unknown key gives
                            // null details.
                            var tableItem = cycleppViewModel.Items.FirstOrDefault(m => m.Key.Equals(itemRefBaseList.FirstOrDefault()?.Key));
                            item.ItemDetails = tableItem;
                        }
                        break;
                }

                SetItemDetailsDefaultHandler(drawing, item, cycleppViewModel);
                break;

            case DrawingAttributeKind.ColumnCycle:
                var columnCycleppViewModel = patternProjectDataViewModel.TableColumnCycleViewModel;
                item.ItemHeader = columnCycleppViewModel;

                switch (drawing)
                {
                    case IEnumerable<ITableItemRefBase> itemRefBases:
                        var itemRefBaseList = itemRefBases.ToList();

                        // This follows the same rule as Cycle: more than one reference clears the
                        // details, and a single reference picks its row by key.
                        if (itemRefBaseList.Count > 1)
                        {
                            item.ItemDetails = null;
                        }
                        else
                        {
                            var tableItem = columnCycleppViewModel.Items.FirstOrDefault(m => m.Key.Equals(itemRefBaseList.FirstOrDefault()?.Key));
                            item.ItemDetails = tableItem;
                        }
                        break;
                }

                SetItemDetailsDefaultHandler(drawing, item, columnCycleppViewModel);
                break;

            case DrawingAttributeKind.HoldDownFront:
                var holdDownFrontppViewModel = patternProjectDataViewModel.ControlDataHoldDownFrontViewModel;
                item.ItemHeader = holdDownFrontppViewModel;

                if (drawing is IControlDataHoldDownFront holdDownFrontModel)
                {
                    var itemViewModel = holdDownFrontppViewModel.CreateNewItem(holdDownFrontModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, holdDownFrontppViewModel);
                break;

            case DrawingAttributeKind.HoldDownRear:
                var holdDownRearppViewModel = patternProjectDataViewModel.ControlDataHoldDownRearViewModel;
                item.ItemHeader = holdDownRearppViewModel;

                if (drawing is IControlDataHoldDownRear holdDownRearModel)
                {
                    var itemViewModel = holdDownRearppViewModel.CreateNewItem(holdDownRearModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, holdDownRearppViewModel);
                break;

            case DrawingAttributeKind.IntarsiaBinding:
                var intarsiaBindingppViewModel = patternProjectDataViewModel.ControlDataIntarsiaBindingViewModel;
                item.ItemHeader = intarsiaBindingppViewModel;

                if (drawing is IControlDataIntarsiaBinding intarsiaBindingModel)
                {
                    var itemViewModel = intarsiaBindingppViewModel.CreateNewItem(intarsiaBindingModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, intarsiaBindingppViewModel);
                break;

            case DrawingAttributeKind.KnittingInRacking:
                var knittingInRackingppViewModel = patternProjectDataViewModel.ControlDataKnittingInRackingViewModel;
                item.ItemHeader = knittingInRackingppViewModel;

                if (drawing is IControlDataKnittingInRacking knittingInRackingModel)
                {
                    var itemViewModel = knittingInRackingppViewModel.CreateNewItem(knittingInRackingModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, knittingInRackingppViewModel);
                break;

            case DrawingAttributeKind.KnittingOut:
                var knittingOutppViewModel = patternProjectDataViewModel.ControlDataKnittingOutViewModel;
                item.ItemHeader = knittingOutppViewModel;

                if (drawing is IControlDataKnittingOut knittingOutModel)
                {
                    var itemViewModel = knittingOutppViewModel.CreateNewItem(knittingOutModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, knittingOutppViewModel);
                break;

            case DrawingAttributeKind.KnittingSystem:
                var knittingSystemppViewModel = patternProjectDataViewModel.ControlDataKnittingSystemViewModel;
                item.ItemHeader = knittingSystemppViewModel;

                if (drawing is IControlDataKnittingSystem knittingSystemModel)
                {
                    var itemViewModel = knittingSystemppViewModel.CreateNewItem(knittingSystemModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, knittingSystemppViewModel);
                break;

            case DrawingAttributeKind.KwLayer:
                var kwLayerppViewModel = patternProjectDataViewModel.ControlDataKwLayerViewModel;
                item.ItemHeader = kwLayerppViewModel;
                if (drawing is IControlDataKwLayer kwLayerModel)
                {
                    var itemViewModel = kwLayerppViewModel.CreateNewItem(kwLayerModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, kwLayerppViewModel);
                break;

            // Form scaling sets nothing, so the item keeps its earlier header and details.
            // other version: case DrawingAttributeKind.FormScaling: (no such kind here)
                // break;

            case DrawingAttributeKind.LockRearrangeRow:
                var lockRearrangeRowppViewModel = patternProjectDataViewModel.ControlDataLockRearrangeRowViewModel;
                item.ItemHeader = lockRearrangeRowppViewModel;

                if (drawing is IControlDataLockRearrangeRow lockRearrangeRowModel)
                {
                    var itemViewModel = lockRearrangeRowppViewModel.CreateNewItem(lockRearrangeRowModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                
                SetItemDetailsDefaultHandler(drawing, item, lockRearrangeRowppViewModel);
                break;

            case DrawingAttributeKind.MA:
                var maViewModel = new
                {
                    gsKey = Key16.Empty
                };

                if (drawing is IControlDataMa maSource)
                {
                    // Null keys from MA control data fall back to the empty key so they end in the
                    // icon branch.
                    maViewModel = maViewModel with {gsKey = maSource.Key ?? Key16.Empty};
                }
                else if (drawing is IDrawingAttributeModuleArrangementElement moduleArrangementElement)
                {
                    maViewModel = maViewModel with {gsKey = moduleArrangementElement.ModuleArrangeElement.Key};
                }

                // This is the same rule as CA: only a non-empty key triggers the repository
                // lookup. Otherwise the generic MA row-bar icon is shown.
                if (maViewModel.gsKey.Key != Key16.Empty.Key)
                {
                    // An unknown key leaves both the header and the details null.
                    var maViewModelItem = PatternProjectDataViewModel.RepositoryCollectionViewModel.Elements.OfType<IModuleArrangementLocalViewModel>().FirstOrDefault(m => m.Key.Equals(maViewModel.gsKey));
                    item.ItemDetails = maViewModelItem?.DataColor.Brush;
                    item.ItemHeader = maViewModelItem;
                }
                else
                {
                    item.ItemHeader = new IconResourceKeyAndTooltip { IconResourceKey = "KaCdSubContextRowBar16_White", ToolTip = Translation["SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipMA"].ToString() };
                }

                SetItemDetailsDefaultHandler(drawing, item);
                break;

            case DrawingAttributeKind.MachineSlow:
                var machineSlowppViewModel = patternProjectDataViewModel.ControlDataMachineSlowViewModel;
                item.ItemHeader = machineSlowppViewModel;

                if (drawing is IControlDataMachineSlow machineSlowModel)
                {
                    var itemViewModel = machineSlowppViewModel.CreateNewItem(machineSlowModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, machineSlowppViewModel);
                break;

            case DrawingAttributeKind.MachineStop:
                var machineStopppViewModel = patternProjectDataViewModel.ControlDataMachineStopViewModel;
                item.ItemHeader = machineStopppViewModel;

                if (drawing is IControlDataMachineStop machineStopModel)
                {
                    var itemViewModel = machineStopppViewModel.CreateNewItem(machineStopModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, machineStopppViewModel);
                break;

            // The master needle bed sets nothing here, and the item is left as it was.
            // other version: case DrawingAttributeKind.MasterNeedleBed: (no such kind here)
                // break;

            case DrawingAttributeKind.PresserFootE:
                var presserFootEppViewModel = patternProjectDataViewModel.ControlDataPresserFootEViewModel;
                item.ItemHeader = presserFootEppViewModel;

                if (drawing is IControlDataPresserFootE presserFootEModel)
                {
                    var itemViewModel = presserFootEppViewModel.CreateNewItem(presserFootEModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, presserFootEppViewModel);
                break;

            case DrawingAttributeKind.PresserFootW:
                var presserFootWppViewModel = patternProjectDataViewModel.ControlDataPresserFootWViewModel;
                item.ItemHeader = presserFootWppViewModel;

                if (drawing is IControlDataPresserFootW presserFootWModel)
                {
                    var itemViewModel = presserFootWppViewModel.CreateNewItem(presserFootWModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, presserFootWppViewModel);
                break;

            case DrawingAttributeKind.PresserFootS:
                var presserFootSppViewModel = patternProjectDataViewModel.ControlDataPresserFootSViewModel;
                item.ItemHeader = presserFootSppViewModel;

                if (drawing is IControlDataPresserFootS presserFootSModel)
                {
                    var itemViewModel = presserFootSppViewModel.CreateNewItem(presserFootSModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, presserFootSppViewModel);
                break;

            case DrawingAttributeKind.PresserFootCorrection:
                var presserFootCorrectionModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefPresserFootCorrection
                };

                var presserFootCorrectionppViewModel = patternProjectDataViewModel.TablePresserFootCorrectionViewModel;
                item.ItemHeader = presserFootCorrectionppViewModel;

                // This follows the pattern used for table attributes: a single reference selects
                // the row by key, and a list clears the details.
                if (presserFootCorrectionModel.tableItemRefBase is not null)
                {
                    var tableItem = presserFootCorrectionppViewModel.Items.FirstOrDefault(m => m.Key.Equals(presserFootCorrectionModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                else if (drawing is IEnumerable<ITableItemRefBase>)
                {
                    item.ItemDetails = null;
                }

                SetItemDetailsDefaultHandler(drawing, item, presserFootCorrectionppViewModel);
                break;

            case DrawingAttributeKind.RackingAdditionalFrontValue:
                var rackingAdditionalFrontValueppViewModel = patternProjectDataViewModel.ControlDataRackingAdditionalFrontValueViewModel;
                item.ItemHeader = rackingAdditionalFrontValueppViewModel;

                if (drawing is IControlDataRackingAdditionalFrontValue rackingAdditionalFrontValueModel)
                {
                    var itemViewModel = rackingAdditionalFrontValueppViewModel.CreateNewItem(rackingAdditionalFrontValueModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, rackingAdditionalFrontValueppViewModel);
                break;

            case DrawingAttributeKind.RackingAdditionalRearValue:
                var rackingAdditionalRearValueppViewModel = patternProjectDataViewModel.ControlDataRackingAdditionalRearValueViewModel;
                item.ItemHeader = rackingAdditionalRearValueppViewModel;

                if (drawing is IControlDataRackingAdditionalRearValue rackingAdditionalRearValueModel)
                {
                    var itemViewModel = rackingAdditionalRearValueppViewModel.CreateNewItem(rackingAdditionalRearValueModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, rackingAdditionalRearValueppViewModel);
                break;

            case DrawingAttributeKind.RackingCorrection:
                var rackingCorrectionModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefRackingCorrection
                };

                var rackingCorrectionppViewModel = patternProjectDataViewModel.TableRackingCorrectionViewModel;
                item.ItemHeader = rackingCorrectionppViewModel;

                // A single racking-correction reference picks its row, and a list of references
                // clears the details.
                if (rackingCorrectionModel.tableItemRefBase is not null)
                {
                    var tableItem = rackingCorrectionppViewModel.Items.FirstOrDefault(m => m.Key.Equals(rackingCorrectionModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                else if (drawing is IEnumerable<ITableItemRefBase>)
                {
                    item.ItemDetails = null;
                }
                SetItemDetailsDefaultHandler(drawing, item, rackingCorrectionppViewModel);
                break;

            case DrawingAttributeKind.RackingRearType:
                var rackingRearTypeppViewModel = patternProjectDataViewModel.ControlDataRackingRearTypeViewModel;
                item.ItemHeader = rackingRearTypeppViewModel;

                if (drawing is IControlDataRackingRearType rackingRearTypeModel)
                {
                    var itemViewModel = rackingRearTypeppViewModel.CreateNewItem(rackingRearTypeModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, rackingRearTypeppViewModel);
                break;

            case DrawingAttributeKind.RackingRearValue:
                var rackingRearValueppViewModel = patternProjectDataViewModel.ControlDataRackingRearValueViewModel;
                item.ItemHeader = rackingRearValueppViewModel;

                if (drawing is IControlDataRackingRearValue rackingRearValueModel)
                {
                    var itemViewModel = rackingRearValueppViewModel.CreateNewItem(rackingRearValueModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }

                // This test runs after the control-data detail, so an options object wins over it.
                // A delete check follows and wins over both.
                if (drawing is IDrawingAttributeCdOptions option)
                {
                    // Incrementing options replace the control-data detail with a direction
                    // marker. True shows "+1>" and any other value shows "<+1". Both use the same
                    // light-blue colour.
                    item.ItemDetails = option.ChangeValueByIncrementing is true
                        ? new IndicatorAndTooltip
                        {
                            IndicatorText = "+1>", 
                            IndicatorColor = Color.FromRgb(111, 211, 255), 
                            ToolTip = Translation["SymbolView_MenuItem_CdNextRightRackingValue"].ToString()
                        }
                        : new IndicatorAndTooltip
                        {
                            IndicatorText = "<+1", 
                            IndicatorColor = Color.FromRgb(111, 211, 255), 
                            ToolTip = Translation["SymbolView_MenuItem_CdNextLeftRackingValue"].ToString()
                        };
                }

                // A delete overrides both earlier details with the keep-last-racking-value icon.
                // It is the one path in this case that skips the default handler.
                if (drawing is IDrawingAttributeDelete)
                {
                    item.ItemDetails = new IndicatorAndTooltip
                    {
                        IndicatorResourceKey = "KeepLastRackingValueCd16",
                        IndicatorColor = Colors.WhiteSmoke,
                        ToolTip = rackingRearValueppViewModel?.DisplayName,
                    };
                }
                else
                {
                    SetItemDetailsDefaultHandler(drawing, item, rackingRearValueppViewModel);
                }
                break;

            // other version: case DrawingAttributeKind.Reclaiming16Start: (no such kind here)
                // var reclaiming16StartModel = new
                // {
                //     tableItemRefBase = drawing as ITableItemRefReclaiming
                // };

                // var reclaiming16StartppViewModel = patternProjectDataViewModel.TableReclaimingViewModel;
                // // The header is a raster icon rather than the table view model, because Start and
                // // StartMiss share the same reclaiming table and need different headers.
                // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.IconResourceKeyReclaiming16Start);

                // if (reclaiming16StartModel.tableItemRefBase is not null)
                // {
                //     var tableItem = reclaiming16StartppViewModel.Items.FirstOrDefault(m => m.Key.Equals(reclaiming16StartModel.tableItemRefBase.Key));
                //     item.ItemDetails = tableItem;
                // }
                // else if (drawing is IEnumerable<ITableItemRefBase>)
                // {
                //     item.ItemDetails = null;
                // }
                // SetItemDetailsDefaultHandler(drawing, item, reclaiming16StartppViewModel);
                // break;

            // other version: case DrawingAttributeKind.Reclaiming16StartMiss: (no such kind here)
                // var reclaiming16StartMissModel = new
                // {
                //     tableItemRefBase = drawing as ITableItemRefReclaiming
                // };

                // var reclaiming16StartMissppViewModel = patternProjectDataViewModel.TableReclaimingViewModel;
                // // StartMiss uses the same reclaiming table as Start. Only the header icon tells
                // // the two apart.
                // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.IconResourceKeyReclaiming16StartMiss);

                // if (reclaiming16StartMissModel.tableItemRefBase is not null)
                // {
                //     var tableItem = reclaiming16StartMissppViewModel.Items.FirstOrDefault(m => m.Key.Equals(reclaiming16StartMissModel.tableItemRefBase.Key));
                //     item.ItemDetails = tableItem;
                // }
                // else if (drawing is IEnumerable<ITableItemRefBase>)
                // {
                //     item.ItemDetails = null;
                // }
                // SetItemDetailsDefaultHandler(drawing, item, reclaiming16StartMissppViewModel);
                // break;

            // other version: case DrawingAttributeKind.RowExtendedCdOptions: (no such kind here)
                // // The row options are shown only when the design-row flag has a value. Otherwise
                // // the method returns and leaves the item unchanged.
                // if (drawing is not IDrawingAttributeCdOptions { RowDataAttributeIsDesignRow: not null } optionRe)
                // {
                //     return;
                // }

                // // The header here is a bare icon resource key string, not a view model or tooltip
                // // object.
                // item.ItemHeader = "PatternRowCdSubContextRowBar16";
                // // True marks a design row with the show-design-rows icon. False marks removal of
                // // the design-row flag with the technical-rows icon.
                // item.ItemDetails = optionRe.RowDataAttributeIsDesignRow.Value
                //     ? new IconResourceKeyAndTooltip
                //     {
                //         ToolTip = Translation["SymbolView_MenuItem_CdYcsRowNumberVisualSetAsDesignRow"].ToString(), 
                //         IconResourceKey = "ShowDesignRows16"
                //     }
                //     : new IconResourceKeyAndTooltip
                //     {
                //         ToolTip = Translation["SymbolView_MenuItem_CdYcsRowNumberVisualRemoveDesignRowFlag"].ToString(), 
                //         IconResourceKey = "ShowTechnicalRows16"
                //     };

                // break;

            case DrawingAttributeKind.SintralFunction:
                var rowSintralFunctionCallModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefRowSintralFunctionCall
                };

                var rowSintralFunctionCallppViewModel = patternProjectDataViewModel.TableRowSintralFunctionCallViewModel;
                item.ItemHeader = rowSintralFunctionCallppViewModel;

                // Only a single reference is handled here. A list of references leaves the
                // previous details in place.
                if (rowSintralFunctionCallModel.tableItemRefBase is not null)
                {
                    var tableItem = rowSintralFunctionCallppViewModel.Items.FirstOrDefault(m => m.Key.Equals(rowSintralFunctionCallModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                SetItemDetailsDefaultHandler(drawing, item, rowSintralFunctionCallppViewModel);
                break;

            case DrawingAttributeKind.SintralPrint:
                var sintralPrintModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefSintralPrint
                };

                var sintralPrintppViewModel = patternProjectDataViewModel.TableSintralPrintViewModel;
                item.ItemHeader = sintralPrintppViewModel;

                if (sintralPrintModel.tableItemRefBase is not null)
                {
                    var tableItem = sintralPrintppViewModel.Items.FirstOrDefault(m => m.Key.Equals(sintralPrintModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                else if (drawing is IEnumerable<ITableItemRefBase> itemRefBases)
                {
                    var firstEntry = itemRefBases.FirstOrDefault();
                    var tableItem = sintralPrintppViewModel.Items.FirstOrDefault(m => firstEntry != null && m.DataItem == firstEntry);
                    item.ItemDetails = tableItem;
                }

                SetItemDetailsDefaultHandler(drawing, item, sintralPrintppViewModel);
                break;

            // other version: case DrawingAttributeKind.StitchLengthStart: (no such kind here)
                // var stitchLengthStartModel = new
                // {
                //     tableItemRefBase = drawing as ITableItemRefStitchLength
                // };

                // var stitchLengthStartppViewModel = patternProjectDataViewModel.TableStitchLengthViewModel;
                // // Start and Stop share the stitch-length table. The raster header icon is what
                // // tells them apart.
                // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.IconResourceStitchLengthStart);


                // if (stitchLengthStartModel.tableItemRefBase is not null)
                // {
                //     var tableItem = stitchLengthStartppViewModel.Items.FirstOrDefault(m => m.Key.Equals(stitchLengthStartModel.tableItemRefBase.Key));
                //     item.ItemDetails = tableItem;
                // }
                // else if (drawing is IEnumerable<ITableItemRefBase>)
                // {
                //     item.ItemDetails = null;
                // }
                // SetItemDetailsDefaultHandler(drawing, item , stitchLengthStartppViewModel);
                // break;


            // other version: case DrawingAttributeKind.StitchLengthStop: (no such kind here)
                // var stitchLengthStopModel = new
                // {
                //     tableItemRefBase = drawing as ITableItemRefStitchLength
                // };

                // var stitchLengthStopppViewModel = patternProjectDataViewModel.TableStitchLengthViewModel;
                // // This reads the same table as StitchLengthStart. Only the header differs.
                // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.IconResourceStitchLengthStop);



                // if (stitchLengthStopModel.tableItemRefBase is not null)
                // {
                //     var tableItem = stitchLengthStopppViewModel.Items.FirstOrDefault(m => m.Key.Equals(stitchLengthStopModel.tableItemRefBase.Key));
                //     item.ItemDetails = tableItem;
                // }
                // else if (drawing is IEnumerable<ITableItemRefBase>)
                // {
                //     item.ItemDetails = null;
                // }

                // SetItemDetailsDefaultHandler(drawing, item, stitchLengthStopppViewModel);
                // break;


            // other version: case DrawingAttributeKind.StitchLength2Start: (no such kind here)
                // var stitchLength2StartModel = new
                // {
                //     tableItemRefBase = drawing as ITableItemRefStitchLengthSecond
                // };

                // var stitchLength2StartppViewModel = patternProjectDataViewModel.TableStitchLengthSecondViewModel;
                // // The second stitch-length table is shared by Start and Stop. The header icon
                // // separates the two kinds.
                // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.IconResourceStitchLength2Start);

                // if (stitchLength2StartModel.tableItemRefBase is not null)
                // {
                //     var tableItem = stitchLength2StartppViewModel.Items.FirstOrDefault(m => m.Key.Equals(stitchLength2StartModel.tableItemRefBase.Key));
                //     item.ItemDetails = tableItem;
                // }
                // else if (drawing is IEnumerable<ITableItemRefBase>)
                // {
                //     item.ItemDetails = null;
                // }
                // SetItemDetailsDefaultHandler(drawing, item, stitchLength2StartppViewModel);
                // break;


            // other version: case DrawingAttributeKind.StitchLength2Stop: (no such kind here)
                // var stitchLength2StopModel = new
                // {
                //     tableItemRefBase = drawing as ITableItemRefStitchLengthSecond
                // };

                // var stitchLength2StopppViewModel = patternProjectDataViewModel.TableStitchLengthSecondViewModel;
                // // This shares the second stitch-length table with StitchLength2Start.
                // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.IconResourceStitchLength2Stop);

                // if (stitchLength2StopModel.tableItemRefBase is not null)
                // {
                //     var tableItem = stitchLength2StopppViewModel.Items.FirstOrDefault(m => m.Key.Equals(stitchLength2StopModel.tableItemRefBase.Key));
                //     item.ItemDetails = tableItem;
                // }
                // else if (drawing is IEnumerable<ITableItemRefBase>)
                // {
                //     item.ItemDetails = null;
                // }

                // SetItemDetailsDefaultHandler(drawing, item, stitchLength2StopppViewModel);
                // break;


            case DrawingAttributeKind.Stroke:
                var strokeppViewModel = patternProjectDataViewModel.ControlDataStrokeViewModel;
                item.ItemHeader = strokeppViewModel;

                if (drawing is IControlDataStroke strokeModel)
                {
                    var itemViewModel = strokeppViewModel.CreateNewItem(strokeModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, strokeppViewModel);
                break;

            case DrawingAttributeKind.TakeDownAuxiliary:
                var takeDownAuxiliaryModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefTakeDownAuxiliary
                };

                var takeDownAuxiliaryppViewModel = patternProjectDataViewModel.TableTakeDownAuxiliaryViewModel;
                item.ItemHeader = takeDownAuxiliaryppViewModel;

                // A list of references is not handled here, so the details keep their previous
                // value in that case.
                if (takeDownAuxiliaryModel.tableItemRefBase is not null)
                {
                    var tableItem = takeDownAuxiliaryppViewModel.Items.FirstOrDefault(m => m.Key.Equals(takeDownAuxiliaryModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }

                SetItemDetailsDefaultHandler(drawing, item, takeDownAuxiliaryppViewModel);
                break;
            case DrawingAttributeKind.TakeDownFabricSensor:
                var takeDownFabricSensorppViewModel = patternProjectDataViewModel.ControlDataTakeDownFabricSensorViewModel;
                item.ItemHeader = takeDownFabricSensorppViewModel;

                if (drawing is IControlDataTakeDownFabricSensor takeDownFabricSensorModel)
                {
                    var itemViewModel = takeDownFabricSensorppViewModel.CreateNewItem(takeDownFabricSensorModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, takeDownFabricSensorppViewModel);
                break;

            case DrawingAttributeKind.TakeDownMain:
                var takeDownMainModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefTakeDownMain
                };

                var takeDownMainppViewModel = patternProjectDataViewModel.TableTakeDownMainViewModel;
                item.ItemHeader = takeDownMainppViewModel;

                // Case order matters. A single table reference is tried first, through the
                // null-excluding pattern with a when guard. Then a list clears the details. Only
                // then does control data use the additional view model.
                switch (drawing)
                {
                    case { } when takeDownMainModel.tableItemRefBase is not null:
                        {
                            var tableItem = takeDownMainppViewModel.Items.FirstOrDefault(m => m.Key.Equals(takeDownMainModel.tableItemRefBase.Key));
                            item.ItemDetails = tableItem;
                            break;
                        }

                    case IEnumerable<ITableItemRefBase>:
                        item.ItemDetails = null;
                        break;
                    default:
                        {
                            // Take-down control data is shown through the additional view model,
                            // while the header stays on the table view model.
                            if (drawing is IControlDataTakeDownMain { } controlDataTakeDownMain)
                            {
                                var itemViewModel = patternProjectDataViewModel.ControlDataTakeDownMainAdditionalViewModel.CreateNewItem(controlDataTakeDownMain.GetWriteable());
                                item.ItemDetails = itemViewModel;
                            }

                            break;
                        }
                }

                SetItemDetailsDefaultHandler(drawing, item, takeDownMainppViewModel);
                break;

            case DrawingAttributeKind.TakeDownMainOpen:
                var takeDownMainOpenppViewModel = patternProjectDataViewModel.ControlDataTakeDownMainOpenViewModel;
                item.ItemHeader = takeDownMainOpenppViewModel;

                if (drawing is IControlDataTakeDownMainOpen takeDownMainOpenModel)
                {
                    var itemViewModel = takeDownMainOpenppViewModel.CreateNewItem(takeDownMainOpenModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, takeDownMainOpenppViewModel);
                break;

            case DrawingAttributeKind.TransferCastingOffCombine:
                var transferCastingOffCombineppViewModel = patternProjectDataViewModel.ControlDataTransferCastingOffCombineViewModel;
                item.ItemHeader = transferCastingOffCombineppViewModel;

                if (drawing is IControlDataTransferCastingOffCombine transferCastingOffCombineModel)
                {
                    var itemViewModel = transferCastingOffCombineppViewModel.CreateNewItem(transferCastingOffCombineModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, transferCastingOffCombineppViewModel);
                break;

            case DrawingAttributeKind.TransferMultiSystem:
                var transferMultiSystemppViewModel = patternProjectDataViewModel.ControlDataTransferMultiSystemViewModel;
                item.ItemHeader = transferMultiSystemppViewModel;

                if (drawing is IControlDataTransferMultiSystem transferMultiSystemModel)
                {
                    var itemViewModel = transferMultiSystemppViewModel.CreateNewItem(transferMultiSystemModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, transferMultiSystemppViewModel);
                break;

            case DrawingAttributeKind.TransferSeparateKw:
                var transferSeparateKwppViewModel = patternProjectDataViewModel.ControlDataTransferSeparateKwViewModel;
                item.ItemHeader = transferSeparateKwppViewModel;

                if (drawing is IControlDataTransferSeparateKw transferSeparateKwModel)
                {
                    var itemViewModel = transferSeparateKwppViewModel.CreateNewItem(transferSeparateKwModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, transferSeparateKwppViewModel);
                break;

            case DrawingAttributeKind.CollectionClamp:
                var collectionClampppViewModel = patternProjectDataViewModel.ControlDataCollectionClampViewModel;
                item.ItemHeader = collectionClampppViewModel;

                if (drawing is IControlDataCollectionClamp collectionClamp)
                {
                    // Each clamp instruction becomes its own control-data item, so the panel lists
                    // them separately in Items rather than in ItemDetails.
                    var items = new List<IControlDataRepositoryItem<IControlDataBaseRw>>();

                    foreach (var i in collectionClamp.Items)
                    {
                        var data = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
                        // Each new item holds exactly one clamp entry, copied from the instruction
                        // and its row offset.
                        data.SetItems(new[] { new CollectionClampItem(i.Instruction, i.InstructionOffsetRows) });
                        items.Add(
                            collectionClampppViewModel.CreateNewItem(data)
                        );
                    }
                    
                    item.Items = items;
                }
                SetItemDetailsDefaultHandler(drawing, item, collectionClampppViewModel);
                break;

            case DrawingAttributeKind.TransferSurrounding:
                var transferSurroundingppViewModel = patternProjectDataViewModel.ControlDataTransferSurroundingViewModel;
                item.ItemHeader = transferSurroundingppViewModel;

                if (drawing is IControlDataTransferSurrounding transferSurroundingModel)
                {
                    var itemViewModel = transferSurroundingppViewModel.CreateNewItem(transferSurroundingModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }

                SetItemDetailsDefaultHandler(drawing, item, transferSurroundingppViewModel);
                break;

            case DrawingAttributeKind.Yci:
                var yciModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefYci
                };

                var yciViewModel = patternProjectDataViewModel.TableYciViewModel;
                item.ItemHeader = yciViewModel;

                if (yciModel.tableItemRefBase is not null)
                {
                    var tableItem = yciViewModel.Items.FirstOrDefault(m => m.Key.Equals(yciModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                else if (drawing is IEnumerable<ITableItemRefBase>)
                {
                    item.ItemDetails = null;
                }
                SetItemDetailsDefaultHandler(drawing, item, yciViewModel);
                break;

            case DrawingAttributeKind.Ycli:
                var ycliModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefYcli
                };

                var ycliViewModel = patternProjectDataViewModel.TableYcliViewModel;
                item.ItemHeader = ycliViewModel;

                if (ycliModel.tableItemRefBase is not null)
                {
                    var tableItem = ycliViewModel.Items.FirstOrDefault(m => m.Key.Equals(ycliModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                else if (drawing is IEnumerable<ITableItemRefBase>)
                {
                    item.ItemDetails = null;
                }

                SetItemDetailsDefaultHandler(drawing, item, ycliViewModel);
                break;

            case DrawingAttributeKind.Ydi:
                var ydiModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefYdi
                };

                var ydiViewModel = patternProjectDataViewModel.TableYdiViewModel;
                item.ItemHeader = ydiViewModel;

                // Only a single reference selects a row. A list leaves the previous details
                // unchanged.
                if (ydiModel.tableItemRefBase is not null)
                {
                    var tableItem = ydiViewModel.Items.FirstOrDefault(m => m.Key.Equals(ydiModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }

                SetItemDetailsDefaultHandler(drawing, item, ydiViewModel);
                break;

            case DrawingAttributeKind.Ypi:
                var ypiViewModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefYpi
                };

                var ypiTableViewModel = patternProjectDataViewModel.TableYpiViewModel;
                item.ItemHeader = ypiTableViewModel;

                // This uses the same order as TakeDownMain: a single reference, then a list, then
                // control data through the additional view model.
                switch (drawing)
                {
                    case { } when ypiViewModel.tableItemRefBase is not null:
                        {
                            var tableItem = ypiTableViewModel.Items.FirstOrDefault(m => m.Key.Equals(ypiViewModel.tableItemRefBase.Key));
                            item.ItemDetails = tableItem;
                            break;
                        }

                    case IEnumerable<ITableItemRefBase>:
                        item.ItemDetails = null;
                        break;
                    default:
                        {
                            if (drawing is IControlDataYpi { } controlDataYpi)
                            {
                                var itemViewModel2 = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewItem(controlDataYpi.GetWriteable());
                                item.ItemDetails = itemViewModel2;
                            }

                            break;
                        }
                }

                SetItemDetailsDefaultHandler(drawing, item, ypiTableViewModel);
                break;

            case DrawingAttributeKind.Color:
            // other version: case DrawingAttributeKind.NeedleBedColor: (no such kind here)
                var colorViewModel = new
                {
                    tableItem = drawing as ITableItemRefColor
                };

                // Anything other than a single colour reference returns early. The item stays in
                // the panel with its previous header and details.
                if (colorViewModel.tableItem == null) return;

                // The colour type of the key chooses the header icon, and the tooltip is the same
                // for every type.
                var colorType = colorViewModel.tableItem.Key.GetTableColorType();

                var tableIndicatorIconResource = new IconResourceKeyAndTooltip
                {
                    ToolTip = Translation["ShowTablePatternColorRibbonCommandTooltipHeader"].ToString()
                };
                switch (colorType)
                {
                    // An invalid colour type shows the yarn-colour icon, the same as yarn colours.
                    case TableColorTypes.YarnColor:
                    // other version: case TableColorTypes.Invalid: (no such kind here)
                        tableIndicatorIconResource.IconResourceKey = "YarnColors16_White";
                        break;
                    case TableColorTypes.YarnCarrierColor:
                        tableIndicatorIconResource.IconResourceKey = "YarnCarrierColorBase16_White";
                        break;
                    case TableColorTypes.MagazinColor:
                        tableIndicatorIconResource.IconResourceKey = "MagazineColorBase32_White";
                        break;
                    case TableColorTypes.PlatingYcColor:
                        tableIndicatorIconResource.IconResourceKey = "YarnCarrierPlating16_White";
                        break;
                    case TableColorTypes.TechnicColor:
                        tableIndicatorIconResource.IconResourceKey = "TechColorSeparateBase32_White";
                        break;
                    case TableColorTypes.PlatingColor:
                        tableIndicatorIconResource.IconResourceKey = "PlatingColorBase16_White";
                        break;
                    // Kek0000 and Kek0100 share the multi-system colour icon.
                    // other version: case TableColorTypes.Kek0000: (no such kind here)
                        // tableIndicatorIconResource.IconResourceKey = "MultiSystemColorBase16_White";
                        // break;
                    // other version: case TableColorTypes.Kek0100: (no such kind here)
                        // tableIndicatorIconResource.IconResourceKey = "MultiSystemColorBase16_White";
                        // break;
                    // These two branches assign ItemHeader directly, and the assignment below
                    // replaces it with the tooltip object, whose icon key is unset for these
                    // types.
                    // other version: case TableColorTypes.Kek0010: (no such kind here)
                        // item.ItemHeader = "YarnColors16_White";
                        // break;
                    // other version: case TableColorTypes.Kek1111: (no such kind here)
                        // item.ItemHeader = "Jacquard16_White";
                        // break;
                    case TableColorTypes.DefinitionColor:
                        tableIndicatorIconResource.IconResourceKey = "DefinitionColor16_White";
                        break;
                    case TableColorTypes.PlaceHolderColor:
                        tableIndicatorIconResource.IconResourceKey = "PlaceholderColor16_White";
                        break;
                }

                item.ItemHeader = tableIndicatorIconResource;

                // When no colour table view model exists, the header is set but the details keep
                // their previous value.
                if (PatternProjectDataViewModel.TableColorViewModel != null)
                {
                    var tableItem = PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(m => m.Key.Equals(colorViewModel.tableItem.Key));

                    if (tableItem != null)
                    {
                        // A yarn-colour row shows the empty-colour delete icon and returns at
                        // once, so the table row itself never becomes the detail.
                        if(tableItem.ColorType == TableColorTypes.YarnColor)
                        {
                            item.ItemDetails = new IconResourceKeyAndTooltip { IconResourceKey = "DeletePatternColor16", ToolTip = Translation["TableColor_EmptyColorText"].ToString() };
                            return;
                        }
                        item.ItemDetails = tableItem;
                    }
                }

                break;

            case DrawingAttributeKind.NeedleActions:
                if (drawing is IDrawingAttributeNeedleActions needleActions)
                {
                    // Without a needle-action view model, the header and details are left as they
                    // were, but the delete flag is still set below.
                    var viewModel = factory.GetNeedleActionViewModel();

                    if (viewModel != null)
                    {
                        item.ItemHeader = new IconResourceKeyAndTooltip
                        {
                            ToolTip = viewModel.DisplayName,
                            IconResourceKey = "NeedleActionStitch_White"
                        };

                        var tableItem = viewModel.Items.FirstOrDefault(m => m.NeedleActionIds.SymbolId.Equals(needleActions.NeedleActionIds.SymbolId));
                        item.ItemDetails = tableItem;
                    }

                    // A float on both front and rear is never flagged as a delete, whatever
                    // DoDelete holds.
                    if (needleActions.NeedleActionFront == NeedleActionId.Float && needleActions.NeedleActionRear == NeedleActionId.Float)
                    {
                        item.IsDelete = false;
                    }
                    else
                    {
                        item.IsDelete = needleActions.DoDelete;
                    }
                }

                else if (GlobalStatusDrawingAttributes.TryGetValue(DrawingAttributeKind.SystemModification, out var systemModificationNeedleData) && systemModificationNeedleData is IDrawingAttributeSystemModificationNeedleData { DoDelete: true })
                {
                    var viewModel = factory.GetNeedleActionViewModel();

                    if (viewModel != null)
                    {
                        item.ItemHeader = new IconResourceKeyAndTooltip
                        {
                            ToolTip = viewModel.DisplayName,
                            IconResourceKey = "NeedleActionStitch_White"
                        };
                        // The float/float pair is matched through its symbol id, the same key the
                        // branch above uses.
                        var tableItem = viewModel.Items.FirstOrDefault(m => m.NeedleActionIds.SymbolId.Equals(new NeedleActionIds(NeedleActionId.Float, NeedleActionId.Float).SymbolId));
                        item.ItemDetails = tableItem;
                        item.IsDelete = true;
                    }
                }

                break;

            case DrawingAttributeKind.SymbolId:
                // A symbol that is in the symbol view model list is shown as that list entry. Any
                // other symbol is drawn as a black brush from the knit vector cache.
                if (drawing is SymbolId symbolId)
                {
                    var inst = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>();
                    var viewModel = ViewModelFactory.ViewModel.Factory.GetSymbolViewModel();

                    var m = viewModel.Items.FirstOrDefault(itm => itm.Value == symbolId);
                    if (m != null)
                    {
                        var v = m;
                        item.ItemDetails = v;
                    }
                    else
                    {
                        // This is the fallback for symbols without a list entry, with the brush
                        // drawn in black.
                        item.ItemDetails = inst.GetSymbolBrush(symbolId, Colors.Black, cacheDefinition);
                    }

                    item.ItemHeader = viewModel;
                }

                break;

            case DrawingAttributeKind.NeedleRangeMarks:
                if (drawing is NeedleRangeMark needleRangeMark)
                {
                    var viewModel = ViewModelFactory.ViewModel.Factory.GetSymbolViewModel();

                    // The None mark gets an explanatory tooltip and a light-grey background so the
                    // empty mark is still visible.
                    var mark = viewModel.GetSymbol(needleRangeMark);
                    if (mark != null)
                    {
                        if (mark.NeedleRangeMark == NeedleRangeMark.None)
                        {
                            item.ItemDetails = new ItemBrushAndTooltip { Brush = mark.SymbolBrush, ToolTip = Translation["GlobalStatusVisualizer_Tooltip_EmptyNeedleRangeMark"].ToString(), BackgroundBrush = Brushes.LightGray };
                        }
                        else
                        {
                            item.ItemDetails = mark;
                        }
                    }
                    else
                    {
                        // A mark with no symbol entry is mapped to its symbol id and drawn as a
                        // black brush, like the SymbolId fallback.
                        var inst = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>();
                        var markSymbolId = viewModel.MapNeedleRangeMarkToSymbolId(needleRangeMark);
                        item.ItemDetails = inst.GetSymbolBrush(markSymbolId, Colors.Black, cacheDefinition);
                    }

                    item.ItemHeader = viewModel;
                }

                break;

            case DrawingAttributeKind.KnittingElement:
                if (drawing is IDrawingAttributeKnittingElement drawingAttributeKnittingElement)
                {
                    var localViewModel = drawingAttributeKnittingElement.ModuleRegionHost.Module;
                    // An attached local element is found by its regionized key, and any other
                    // element by its id. The casts assume the module implements both data
                    // interfaces.
                    var viewModel = ((IKnittingElementBaseData)localViewModel).IsLocalAndAttached ? PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeKeyOrId)((IRegionizedModuleData)localViewModel).Key) : PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeyOrId)((IKnittingElementBaseData)localViewModel).Id);

                    // Weave structure generators always use the id lookup, overriding the
                    // key-based result above.
                    if (false /* other version: ((IRegionizedModuleData)localViewModel).ModuleType == ModuleTypes.WeaveStructureGenerator (no such module type here) */)
                    {
                        //For WSGs get the corresponding local viewmodel which was not chosen from within the collection container
                        viewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeyOrId)((IKnittingElementBaseData)localViewModel).Id);
                    }
                    item.ItemHeader = viewModel;
                    item.ItemDetails = viewModel;
                }
                break;

            case DrawingAttributeKind.PatternElement:
                if (drawing is IDrawingAttributePatternElement drawingAttributePatternElement)
                {
                    var localViewModel = PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(m => m.PatternElementData.Equals(drawingAttributePatternElement.SourcePatternElementData));

                    // Elements not in the collection, such as pasted ones, get a default view
                    // model. It is named after the state it came from, or the generic paste-buffer
                    // text when the state kind is not listed.
                    if (localViewModel == null)
                    {
                        localViewModel = new DefaultPatternElementLocalViewModel();
                        var text = Translation["PasteBufferStartRibbonGroup"].ToString();
                        switch (drawingAttributePatternElement.SourcePatternElementData.MetaData.SourceStateKind)
                        {
                            case StateKind.Design:
                                text = Translation["Clipboard_PatternElement_Name_SourceDesignState"].ToString();
                                break;
                            case StateKind.Expanded:
                                text = Translation["Clipboard_PatternElement_Name_SourceExpandedState"].ToString();
                                break;
                            case StateKind.Technic:
                                text = Translation["Clipboard_PatternElement_Name_SourceTechnicState"].ToString();
                                break;
                            case StateKind.KnittingElement:
                                text = Translation["Clipboard_PatternElement_Name_SourceKnittingElementState"].ToString();
                                break;
                            case StateKind.PatternElement:
                                text = Translation["Clipboard_PatternElement_Name_SourcePatternElementState"].ToString();
                                break;
                        }

                        localViewModel.MetaDataViewModel.Name = text;
                    }

                    item.ItemHeader = localViewModel;
                    item.ItemDetails = localViewModel;
                }

                break;

            case DrawingAttributeKind.Jacquard:
                if (drawing is IDrawingAttributeJacquard drawingAttributeJacquard)
                {
                    // The jacquard attribute is read through the knitting-element interface to
                    // reach its module. The key-or-id rule is the same as for KnittingElement,
                    // without the weave structure generator override.
                    var localViewModel = ((IDrawingAttributeKnittingElement)drawingAttributeJacquard).ModuleRegionHost.Module;
                    var viewModel = ((IKnittingElementBaseData)localViewModel).IsLocalAndAttached ? PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeKeyOrId)((IRegionizedModuleData)localViewModel).Key) : PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeyOrId)((IKnittingElementBaseData)localViewModel).Id);

                    item.ItemHeader = viewModel;
                    item.ItemDetails = viewModel;
                }

                break;

            case DrawingAttributeKind.ShapeAttribute:
                // Form shape data is handled by its own update method. The item fetched above is
                // not touched here.
                UpdateFormDrawingAttributeItem(drawing);
                break;

            case DrawingAttributeKind.YcPreset:
                var ycPresetViewModel = PatternProjectDataViewModel.ControlDataYcPresetViewModel;
                item.ItemHeader = ycPresetViewModel;

                if (drawing is IControlDataYcPreset ycPresetModel)
                {
                    // The preset instruction is matched to an editable item through its indicator
                    // icon resource. If no icon matches, the details are null.
                    var result = GetIconResourceKeyOfYcPresetInstruction(ycPresetModel);
                    var tableItem = ycPresetViewModel.CreateNewEditableItems().FirstOrDefault(m => m.IndicatorIconResource.Equals(result));
                    item.ItemDetails = tableItem;
                }
                SetItemDetailsDefaultHandler(drawing, item, ycPresetViewModel);
                break;

            // other version: case DrawingAttributeKind.RowRangeMarkList: (no such kind here)
                // {
                //     if (drawing is List<ITableItemRefRowRangeMark> markList)
                //     {
                //         item.ItemHeader = new IconResourceKeyAndTooltip
                //         {
                //             ToolTip = Translation["SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipRowRangeMark"].ToString(),
                //             IconResourceKey = "RowRangeMark16_White"
                //         };

                //         // More than one mark clears the details, and exactly one shows its colour
                //         // and description. An empty list leaves the details as they were.
                //         switch (markList.Count)
                //         {
                //             case > 1:
                //                 item.ItemDetails = null;
                //                 break;
                //             case 1:
                //                 var firstMark = markList.FirstOrDefault();

                //                 // The list may hold a null entry, and in that case the details are
                //                 // not changed.
                //                 if (firstMark == null)
                //                 {
                //                     break;
                //                 }

                //                 item.ItemDetails = new ItemBrushAndTooltip
                //                 {
                //                     Brush = firstMark.ItemColor.Brush,
                //                     ToolTip = firstMark.Description ?? "",
                //                     BackgroundBrush = Brushes.Transparent
                //                 };
                //                 break;
                //         }
                //     }

                //     else if (drawing is ITableItemRefRowRangeMark rowRangeMark)
                //     {
                //         item.ItemHeader = new IconResourceKeyAndTooltip
                //         {
                //             ToolTip = Translation["SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipRowRangeMark"].ToString(),
                //             IconResourceKey = "RowRangeMark16_White"
                //         };
                //         item.ItemDetails = new ItemBrushAndTooltip
                //         {
                //             Brush = rowRangeMark.ItemColor.Brush,
                //             ToolTip = rowRangeMark.Description ?? "",
                //             BackgroundBrush = Brushes.Transparent
                //         };
                //     }
                // }

                // break;

            case DrawingAttributeKind.CheckAreaYcOffset:
                var checkAreaYcOffsetPpViewModel = PatternProjectDataViewModel.ControlDataCheckAreaYcOffsetViewModel;
                item.ItemHeader = checkAreaYcOffsetPpViewModel;

                // The first offset value's kind selects the first editable item whose values
                // contain that kind. If no item contains it, the details are left unchanged.
                if (drawing is IControlDataCheckAreaYcOffset checkAreaYcOffsetModel && checkAreaYcOffsetModel.Values != null)
                {
                    foreach (var checkAreaYcOffsetItem in checkAreaYcOffsetPpViewModel.CreateNewEditableItems())
                    {
                        var check = checkAreaYcOffsetModel.Values?.FirstOrDefault()
                            .CheckAreaYcOffsetKind;
                        
                        if (checkAreaYcOffsetItem.Values.Any(checkAreaYcOffsetDataViewModel => checkAreaYcOffsetDataViewModel.CheckAreaYcOffsetKind.Equals(check)))
                        {
                            item.ItemDetails = checkAreaYcOffsetItem;
                            break;
                        }
                    }
                }


                SetItemDetailsDefaultHandler(drawing, item, checkAreaYcOffsetPpViewModel);

                break;

            // The when guards mean that DeleteControlData is handled only for a delete or a
            // default drawing. Any other drawing matches no case and leaves the item unchanged.
            // other version: case DrawingAttributeKind.DeleteControlData when drawing is IDrawingAttributeDelete: (no such kind here)
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "DeleteColumnValues16", 
                //     ToolTip = Translation["MainWindow_ButtonTooltip_GlobalDeleteControlData"].ToString()
                // };
                // break;
                
            // other version: case DrawingAttributeKind.DeleteControlData when drawing is IDrawingAttributeDefault: (no such kind here)
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "CdDrawingAttributeDefaultsAll16",
                //     ToolTip = Translation["MainWindow_ButtonTooltip_GlobalDefaultControlData"].ToString()
                // };
                // break;
            // other version: case DrawingAttributeKind.DeleteNeedleData: (no such kind here)
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "DeleteNeedleData16",
                //     ToolTip = Translation["MainWindow_ButtonTooltip_GlobalDeleteNeedleData"].ToString()
                // };
                // break;

            case DrawingAttributeKind.GlobalDelete:
                item.ItemHeader = new IconResourceKeyAndTooltip
                {
                    IconResourceKey = "GlobalDelete16",
                    ToolTip = Translation["MainWindow_ButtonTooltip_GlobalDelete"].ToString()
                };
                // The global delete shows the same icon and tooltip as both header and detail.
                item.ItemDetails = item.ItemHeader;
                break;

            // other version: case DrawingAttributeKind.CAKeyEraser: (no such kind here)
                // // The finishing-layer eraser uses fixed untranslated tooltips.
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "TopLayer16_White", 
                //     ToolTip = "Finishing Layer"
                // };
                // item.ItemDetails = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "Eraser16_White", 
                //     ToolTip = "Erases Finishing Layer Data"
                // };
                // break;
            
            // other version: case DrawingAttributeKind.FormMakeTransparent: (no such kind here)
                // // Making the form transparent shares the finishing-layer header with the eraser
                // // and differs only in its detail icon.
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "TopLayer16_White", 
                //     ToolTip = "Finishing Layer"
                // };
                // item.ItemDetails = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "PendingFormTransparency16_White", 
                //     ToolTip = "Makes Shape Data transparent"
                // };
                // break;
            // other version: case DrawingAttributeKind.Jacquard4Digit: (no such kind here)
                // var jacquardViewModel = new
                // {
                //     tableItemRefJacquard = drawing as ITableItemRefJacquard
                // };

                // // A missing jacquard reference, or a key with no row in the jacquard table,
                // // returns early and leaves the item unchanged.
                // if (jacquardViewModel.tableItemRefJacquard is null)
                // {
                //     return;
                // }

                // var jacquardViewModel2 = PatternProjectDataViewModel.TableJacquardViewModel.Items.FirstOrDefault(m =>
                //     m.Key.Equals(jacquardViewModel.tableItemRefJacquard.Key)
                // );

                // if (jacquardViewModel2 is null)
                // {
                //     return;
                // }

                // // The header takes its icon and name from the row's parent view model, not from a
                // // fixed resource.
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = jacquardViewModel2.ParentViewModel.IconResource,
                //     ToolTip = jacquardViewModel2.ParentViewModel.DisplayName
                // };
                // item.ItemDetails = jacquardViewModel2;
                // break;
                
            case DrawingAttributeKind.SystemFunction:
                var systemFunctionViewModel = PatternProjectDataViewModel.ControlDataSystemFunctionViewModel;
                item.ItemHeader = systemFunctionViewModel;

                if (drawing is IControlDataSystemFunction systemFunction)
                {
                    var itemViewModel = systemFunctionViewModel.CreateNewItem(systemFunction.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, systemFunctionViewModel);
                break;

            case DrawingAttributeKind.LockBorderFixation:
                var lockBorderFixationViewModel = PatternProjectDataViewModel.ControlDataLockBorderFixationViewModel;
                item.ItemHeader = lockBorderFixationViewModel;

                if (drawing is IControlDataLockBorderFixation lockBorderFixation)
                {
                    var itemViewModel = lockBorderFixationViewModel.CreateNewItem(lockBorderFixation.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, lockBorderFixationViewModel);
                break;

            // other version: case DrawingAttributeKind.WarpRotationCheckArea: (no such kind here)
                // {
                //     // Anything other than a WarpRotationKind returns without changing the item.
                //     if (drawing is not WarpRotationKind warpRotationKind)
                //     {
                //         return;
                //     }

                //     // Only the five listed rotation kinds map to a symbol. Any other kind maps to
                //     // SymbolId.Invalid and then follows the brush fallback below.
                //     var warpSymbolId = warpRotationKind switch
                //     {
                //         WarpRotationKind.WarpDirectionIndicatorFrontRear90cw => SymbolId.WarpDirectionIndicator90cw,
                //         WarpRotationKind.WarpDirectionIndicatorFrontRa1090cw => SymbolId.WarpDirectionIndicatorFrontRa1090cw,
                //         WarpRotationKind.WarpDirectionIndicatorFrontRa2090cw => SymbolId.WarpDirectionIndicatorFrontRa2090cw,
                //         WarpRotationKind.WarpDirectionIndicatorFrontRa3090cw => SymbolId.WarpDirectionIndicatorFrontRa3090cw,
                //         WarpRotationKind.WarpDirectionIndicatorFrontRa3190cw => SymbolId.WarpDirectionIndicatorFrontRa3190cw,
                //         _ => SymbolId.Invalid,
                //     };
                //     var inst = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>();
                //     var viewModel = ViewModelFactory.ViewModel.Factory.GetSymbolViewModel();

                //     var m = viewModel.Items.FirstOrDefault(itm => itm.Value == warpSymbolId);
                //     if (m != null)
                //     {
                //         var v = m;
                //         item.ItemDetails = v;
                //     }
                //     else
                //     {
                //         item.ItemDetails = inst.GetSymbolBrush(warpSymbolId, Colors.Black, cacheDefinition);
                //     }

                //     item.ItemHeader = viewModel;
                // }
                // break;

            case DrawingAttributeKind.WarpCamElementFront:
                var warpCamElementFrontViewModel = PatternProjectDataViewModel.ControlDataWarpCamElementFrontViewModel;
                item.ItemHeader = warpCamElementFrontViewModel;

                if (drawing is IControlDataWarpCamElementFront warpCamElementFrontModel)
                {
                    var itemViewModel = warpCamElementFrontViewModel.CreateNewItem(warpCamElementFrontModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, warpCamElementFrontViewModel);
                break;

            case DrawingAttributeKind.WarpCamElementRear:
                var warpCamElementRearViewModel = PatternProjectDataViewModel.ControlDataWarpCamElementRearViewModel;
                item.ItemHeader = warpCamElementRearViewModel;

                if (drawing is IControlDataWarpCamElementRear warpCamElementRearModel)
                {
                    var itemViewModel = warpCamElementRearViewModel.CreateNewItem(warpCamElementRearModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, warpCamElementRearViewModel);
                break;

            case DrawingAttributeKind.SeparateKnitAndTransfer:
                var separateKnitAndTransferViewModel = PatternProjectDataViewModel.ControlDataSeparateKnitAndTransferViewModel;
                item.ItemHeader = separateKnitAndTransferViewModel;

                if (drawing is IControlDataSeparateKnitAndTransfer separateKnitAndTransfer)
                {
                    var itemViewModel = separateKnitAndTransferViewModel.CreateNewItem(separateKnitAndTransfer.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, separateKnitAndTransferViewModel);
                break;

            case DrawingAttributeKind.Fournisseur:
                var fournisseurModel = new
                {
                    tableItemRefBase = drawing as ITableItemRefFournisseurIndex
                };

                var fournisseurppViewModel = patternProjectDataViewModel.TableFournisseurIndexViewModel;
                item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.Fournisseur);

                // A single index reference shows its table row. Otherwise, Fournisseur control
                // data is shown through the additional view model.
                if (fournisseurModel.tableItemRefBase is not null)
                {
                    var tableItem = fournisseurppViewModel.Items.FirstOrDefault(m => m.Key.Equals(fournisseurModel.tableItemRefBase.Key));
                    item.ItemDetails = tableItem;
                }
                else if (drawing is IControlDataFournisseur fournisseurModelInstance)
                {
                    var itemViewModel = patternProjectDataViewModel.ControlDataFournisseurAdditionalViewModel.CreateNewItem(fournisseurModelInstance.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }

                SetItemDetailsDefaultHandler(drawing, item, fournisseurppViewModel);
                break;

            case DrawingAttributeKind.SystemModification:
                // System modification needle data goes to its own update method. A drawing of any
                // other type is passed as null.
                UpdateSystemModificationDrawingAttributeItem(drawing as IDrawingAttributeSystemModificationNeedleData);
                break;
            case DrawingAttributeKind.Ylc:
                var ylcppViewModel = patternProjectDataViewModel.ControlDataYlcViewModel;
                item.ItemHeader = ylcppViewModel;

                if (drawing is IControlDataYlc ylcModel)
                {
                    var itemViewModel = ylcppViewModel.CreateNewItem(ylcModel.GetWriteable());
                    item.ItemDetails = itemViewModel;
                }
                SetItemDetailsDefaultHandler(drawing, item, ylcppViewModel);
                break;

            case DrawingAttributeKind.InsideOutsideForm:
                // An inside-and-outside attribute is required, and anything else returns without
                // changes.
                if (drawing is not IDrawingAttributeInsideOutsideForm insideOutsideForm)
                {
                    return;
                }
                // Inside is applied first. When the attribute is also outside, the outside icons
                // below replace it. When it is neither inside nor outside, the method returns and
                // the item keeps its previous content.
                if (insideOutsideForm.IsInsideForm)
                {
                    item.ItemHeader = new IconResourceKeyAndTooltip { IconResourceKey = "ShowBigShapeSymbols16_White", ToolTip = Translation["ShapeAttributeSymbols_ToolWindowTitle"].ToString() };
                    item.ItemDetails = new IconResourceKeyAndTooltip { IconResourceKey = "InsideForm16", ToolTip = Translation["ShapeAttributeSymbolsControl_InsideFormTooltip"].ToString() };
                }

                if (!insideOutsideForm.IsOutsideForm)
                {
                    return;
                }
                item.ItemHeader = new IconResourceKeyAndTooltip { IconResourceKey = "ShowBigShapeSymbols16_White", ToolTip = Translation["ShapeAttributeSymbols_ToolWindowTitle"].ToString() };
                item.ItemDetails = new IconResourceKeyAndTooltip { IconResourceKey = "OutsideForm16", ToolTip = Translation["ShapeAttributeSymbolsControl_OutsideFormTooltip"].ToString() };
                break;

            case DrawingAttributeKind.FormBorderColor:
                {
                    var model = new
                    {
                        tableItemRefFormBorderColorInGlobalStatus = drawing as ITableItemRefFormBorderColor
                    };
                    
                    ITableFormBorderColorViewModel? formBorderColorViewModel = null;
                    
                    // Without a form border colour reference no table is resolved, so
                    // formBorderColorViewModel stays null and the item ends up incompatible with
                    // the view.
                    if (model.tableItemRefFormBorderColorInGlobalStatus != null)
                    {
                        switch (model.tableItemRefFormBorderColorInGlobalStatus.Table?.Presenter)
                        {
                            //reason for the local and state view model distinction:
                            //This is due to the fact that if the attribute is local to a form which is in the state the table should not point to the current design state selected in the view
                            //however it should point to state view model of the original form to avoid a context change.
                            //Otherwise the local form border color would become non-local when pasting the pattern

                            //So the cases are the following:
                            //-If the pattern looses local status with the currently selected view (local form is not in view)->switching back does not show local data->use local data
                            //-If the pattern looses local status with the currently selected view (local form is in view)->switching back shows local data->do not use local data and use current view model for potential write access
                            //-If the pattern is not local and form is local-> form is not in view->switching to view shows local data->use local data  
                            //-if the pattern is not local and the form is match with the current state then non-local attr.->use state data

                            //which means local data is only updated if it matches the current view
                            case IPatternElementData patternElementData:
                                // A stand-alone pattern element is looked up by id in the element
                                // collection. Other pattern elements go through the edit-mode
                                // lookup, so write access goes to the instance being edited.
                                if (patternElementData.IsStandAlone)
                                {
                                    //if the pattern is not local and the form is local-> form is not in view->switching to view shows local data->use local data 
                                    var localViewModel = patternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(x => x.Id == patternElementData.Id);

                                    if (localViewModel != null)
                                    {
                                        formBorderColorViewModel = localViewModel.TableFormBorderColorViewModel;
                                    }
                                }
                                else
                                {
                                    //Case 1/2: if the pattern looses local status with the currently selected view (local form is not in view)->switching back does not show local data->use local data
                                    //Case 3/4: if the pattern looses local status with the currently selected view (local form is in view)->switching back shows local data->do not use local data and use current view model for potential write access
                                    var localViewModel = patternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(patternElementData);

                                    if (localViewModel != null)
                                    {
                                        formBorderColorViewModel = localViewModel.TableFormBorderColorViewModel;
                                    }
                                }
                                break;
                            default:
                                //Case 5: if the pattern is not local and the form is match with the current state then non-local attr.->use state data
                                formBorderColorViewModel = patternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.TableFormBorderColorViewModel;
                                break;
                        }
                    }

                    // A delete shows the form-border-colour delete icon and sets IsDelete. If a
                    // table view model is found, the lookup below replaces ItemDetails with the
                    // table row, but IsDelete stays set.
                    if (drawing is IDrawingAttributeDelete)
                    {
                        item.ItemDetails = new IconResourceKeyAndTooltip()
                        {
                            IconResourceKey = "FormBorderColors16",
                            ToolTip = Translation["GlobalStatusVisualizer_DeleteFormBorderColor_Tooltip"].ToString()
                        };
                        item.IsDelete = true;
                    }
                    else
                    {
                        // A non-delete colour still shows as a delete when the attribute set holds
                        // a small form-data delete.
                        item.IsDelete = GlobalStatusDrawingAttributes.HasSmallFormDataDelete;
                    }
                    
                    // The header keeps its earlier value when no table view model could be
                    // resolved.
                    if (formBorderColorViewModel != null)
                    {
                        item.ItemHeader = formBorderColorViewModel;
                    }
                    
                    if (formBorderColorViewModel != null)
                    {
                        var tableItem = formBorderColorViewModel.Items.FirstOrDefault(m => m.Key.Equals(model.tableItemRefFormBorderColorInGlobalStatus.Key));
                        item.ItemDetails = tableItem;
                    }

                    //Make sure form needles are always the first thing set as they corrupt existing data otherwise in PresentationContainerViewCreationStage::PreDisplayStage
                    if (GlobalStatusDrawingAttributes.Keys.Contains(DrawingAttributeKind.ShapeAttribute) && GlobalStatusDrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out var formNeedlesObj))
                    {
                        if (formNeedlesObj is IDrawingAttributeFormNeedleData formNeedleData)
                        {
                            UpdateFormDrawingAttributeItem(formNeedleData);
                        }
                    }
                    
                    // The item starts as incompatible and is cleared only when the table's
                    // presenter belongs to the state shown now. If no view model was found it
                    // stays incompatible, which is why the null check below breaks instead of
                    // returning.
                    item.IsIncompatibleWithView = true;
                    
                    if (formBorderColorViewModel == null)
                    {
                        //break not return, because otherwise the incompatible setting of this model is overwritten by setting below
                        break;
                    }
                    // A pattern-element presenter fits the view when its state data id equals the
                    // current state's id. For example, a presenter with state id 7 fits only while
                    // the current state's id is 7.
                    var model2 = formBorderColorViewModel.DataTable?.Presenter as IPatternElementData;
                    if (model2 is { StateData.Id: var IncompatibleId } && IncompatibleId == StateDataBaseViewModel.State.Id)
                    {
                        item.IsIncompatibleWithView = false;
                    }
                    // A single-pattern presenter fits the view when its design state is the
                    // current state object itself, compared by equality rather than by id.
                    var model3 = formBorderColorViewModel.DataTable?.Presenter as ISinglePatternData;
                    if (model3 != null && model3.DesignState == StateDataBaseViewModel.State)
                    {
                        item.IsIncompatibleWithView = false;
                    }
                    break;
                }
            case DrawingAttributeKind.FormMark:
                {
                    var model = new
                    {
                        tableItemRefFormMarks = drawing as ITableItemRefFormMarks
                    };
                    
                    ITableFormMarksViewModel? formMarksViewModel = null;
                    
                    //reason for the local and state view model distinction:
                    //This is due to the fact that if the attribute is local to a form which is in the state the table should not point to the current design state selected in the view
                    //however it should point to state view model of the original form to avoid a context change.
                    //Otherwise the local form border color would become non-local when pasting the pattern
                    
                    //So the cases are the following:
                    //-If the pattern looses local status with the currently selected view (local form is not in view)->switching back does not show local data->use local data
                    //-If the pattern looses local status with the currently selected view (local form is in view)->switching back shows local data->do not use local data and use current view model for potential write access
                    //-If the pattern is not local and form is local-> form is not in view->switching to view shows local data->use local data  
                    //-if the pattern is not local and the form is match with the current state then non-local attr.->use state data

                    //which means local data is only updated if it matches the current view
                    if (model.tableItemRefFormMarks != null)
                    {
                        // Presenter resolution matches the form border colour case: stand-alone
                        // elements by id, other elements through edit mode, and anything else
                        // through the current single pattern.
                        switch (model.tableItemRefFormMarks.Table?.Presenter)
                        {
                            case IPatternElementData patternElementData:
                                //if the pattern is not local and the form is local-> form is not in view->switching to view shows local data->use local data 
                                if (patternElementData.IsStandAlone)
                                {
                                    var localViewModel = patternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(x => x.Id == patternElementData.Id);

                                    if (localViewModel != null)
                                    {
                                        formMarksViewModel = localViewModel.TableFormMarksViewModel;
                                    }   
                                }
                                else
                                {
                                    //Case 1/2: if the pattern looses local status with the currently selected view (local form is not in view)->switching back does not show local data->use local data
                                    //Case 3/4: if the pattern looses local status with the currently selected view (local form is in view)->switching back shows local data->do not use local data and use current view model for potential write access
                                    var localViewModel = patternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(patternElementData);

                                    if (localViewModel != null)
                                    {
                                        formMarksViewModel = localViewModel.TableFormMarksViewModel;
                                    }
                                }
                                break;
                            default:
                                //Case 5: if the pattern is not local and the form is match with the current state then non-local attr.->use state data
                                formMarksViewModel = patternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.TableFormMarksViewModel;
                                break;
                        }
                    }

                    // A delete sets the form-marks delete icon and IsDelete. The table lookup
                    // below can replace the details but leaves IsDelete set.
                    if (drawing is IDrawingAttributeDelete)
                    {
                        item.ItemDetails = new IconResourceKeyAndTooltip()
                        {
                            IconResourceKey = "ShapeMarkings16",
                            ToolTip = Translation["GlobalStatusVisualizer_DeleteFormMarks_Tooltip"].ToString()
                        };    
                        item.IsDelete = true;
                    }
                    else
                    {
                        // A non-delete form mark is still flagged as a delete while a small
                        // form-data delete is active in the attribute set.
                        item.IsDelete = GlobalStatusDrawingAttributes.HasSmallFormDataDelete;
                    }
                    
                    if (formMarksViewModel != null)
                    {
                        item.ItemHeader = formMarksViewModel;
                    }

                    // This rebuilds the same projection from the same drawing, so the reference
                    // tested below is the one cast above.
                    model = new
                    {
                        tableItemRefFormMarks = drawing as ITableItemRefFormMarks
                    };

                    if (model.tableItemRefFormMarks != null && formMarksViewModel != null)
                    {
                        var tableItem = formMarksViewModel.Items.FirstOrDefault(m => m.Key.Equals(model.tableItemRefFormMarks.Key));
                        item.ItemDetails = tableItem;
                    }
                    
                    //Make sure form needles are always the first thing set as they corrupt existing data otherwise in PresentationContainerViewCreationStage::PreDisplayStage
                    if (GlobalStatusDrawingAttributes.Keys.Contains(DrawingAttributeKind.ShapeAttribute) && GlobalStatusDrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out var formNeedlesObj))
                    {
                        if (formNeedlesObj is IDrawingAttributeFormNeedleData formNeedleData)
                        {
                            UpdateFormDrawingAttributeItem(formNeedleData);
                        }
                    }
                    
                    // This follows the same rule as the form border colour case: start as
                    // incompatible, then clear the flag only when the resolved table belongs to
                    // the current state.
                    item.IsIncompatibleWithView = true;
                    
                    if (formMarksViewModel == null)
                    {
                        //break not return, because otherwise the incompatible setting of this model is overwritten by setting below
                        break;
                    }
                    var model2 = formMarksViewModel.DataTable?.Presenter as IPatternElementData;
                    if (model2 is { StateData.Id: var IncompatibleId } && IncompatibleId == StateDataBaseViewModel.State.Id)
                    {
                        item.IsIncompatibleWithView = false;
                    }
                    var model3 = formMarksViewModel.DataTable?.Presenter as ISinglePatternData;
                    if (model3 != null && model3.DesignState == StateDataBaseViewModel.State)
                    {
                        item.IsIncompatibleWithView = false;
                    }
                    break;
                }
            // Yarn limitation detection sets nothing, and the item is left unchanged.
            // other version: case DrawingAttributeKind.YarnLimitationDetection: (no such kind here)
                // break;

            // other version: case DrawingAttributeKind.SintralTablesValueRibbonCommand: (no such kind here)
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "PrintTables16",
                //     ToolTip = Translation["GlobalStatusTable_ToolTip_TableValue"].ToString()
                // };

                // // These ribbon commands always show the invalid marker because table values cannot
                // // be drawn from here.
                // item.ItemDetails = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "KexInvalid16_Red",
                //     ToolTip = Translation["GlobalStatusTable_ToolTip_NotPossibleToDraw"].ToString()
                // };
                // break;
            
            // other version: case DrawingAttributeKind.SintralTablesCounterRibbonCommand: (no such kind here)
                // item.ItemHeader = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "RowNumberSubContextRowBar16",
                //     ToolTip = Translation["GlobalStatusTable_ToolTip_TableValue"].ToString()
                // };

                // // The counter command shows the same cannot-draw marker as the value command.
                // item.ItemDetails = new IconResourceKeyAndTooltip
                // {
                //     IconResourceKey = "KexInvalid16_Red",
                //     ToolTip = Translation["GlobalStatusTable_ToolTip_NotPossibleToDraw"].ToString()
                // };
                // break;

            case DrawingAttributeKind.NeedleBedDistance:
                var needleBedDistanceViewModel = patternProjectDataViewModel.TableNeedleBedDistanceViewModel;
                item.ItemHeader = needleBedDistanceViewModel;

                switch (drawing)
                {
                    // A single distance reference selects its row, and a list clears the details.
                    // Any other drawing keeps the previous details.
                    case ITableItemRefNeedleBedDistance tableItemRefBase:
                        {
                            var tableItem = needleBedDistanceViewModel.Items.FirstOrDefault(m => m.Key.Equals(tableItemRefBase.Key));
                            item.ItemDetails = tableItem;
                            break;
                        }

                    default:
                        {
                            if (drawing is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                            break;
                        }
                }

                SetItemDetailsDefaultHandler(drawing, item, needleBedDistanceViewModel);
                break;
        }
    }
}
