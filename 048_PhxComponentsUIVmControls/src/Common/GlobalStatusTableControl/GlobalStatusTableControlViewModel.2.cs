/*
 * Builds or refreshes one row of the global status drawing-attribute panel for a single drawing
 * attribute kind. UpdateDrawingAttributeItem reads the value stored for that kind in
 * GlobalStatus.TableDrawingAttributes and obtains the row with
 * GetDrawingAttributeItemWithCreationIfNotExists. A switch on the kind then fills the row's
 * ItemHeader and ItemDetails. The header is usually a repository or table view model taken from
 * PatternProjectDataViewModel, and otherwise an icon-and-tooltip object. The details are a table
 * row matched to the value, a new repository item built from the value's writable form, a brush,
 * an indicator or an icon. Most cases finish by passing the value, the row and their view model to
 * SetItemDetailsDefaultHandler, while the ShapeAttribute kind is handed to
 * UpdateFormDrawingAttributeItem.
 */
using System;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.Utilities.TableValueInstances;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Vectors;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.TableInstances;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Converters;
using Phx.Components.UI.BasicControls.RichTextFormatter;
using Phx.Components.Utilities;
using Phx.Components.UI.ResourceDictionaries.Keys;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter;
using Phx.Components.UI.VmControls.Common.Windows;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    public partial class GlobalStatusTableControlViewModel : BindingBase, ICleanup
    {
        #region Methods

        /// <summary>
        /// Refreshes the panel row for drawingKind from the value currently stored for it. The
        /// method only assigns, and never clears a row as a whole. When a case finds no matching
        /// value or lookup result, the row keeps whatever ItemHeader or ItemDetails it already
        /// held, unless that case or SetItemDetailsDefaultHandler writes them. The Color case is
        /// the one branch here that removes rows instead of filling this one.
        /// </summary>
        private void UpdateDrawingAttributeItem(DrawingAttributeKind drawingKind)
        {
            ((IDictionary<DrawingAttributeKind, object>)GlobalStatus.TableDrawingAttributes).TryGetValue(drawingKind, out var dataValue);
            // Read once into a local, and each case works from that reference. The cases
            // dereference it with the null-forgiving operator, so any kind that needs project data
            // assumes the property is set when the row is refreshed.
            var patternProjectDataViewModel = PatternProjectDataViewModel;
            // The row is fetched before the switch runs, so it is also obtained for kinds that
            // land in the default branch and return without touching it. Every case below writes
            // into this one object, apart from the Color case, which may remove rows, and
            // ShapeAttribute, which delegates elsewhere.
            var item = GetDrawingAttributeItemWithCreationIfNotExists(drawingKind);
            switch (drawingKind)
            {
                // Kinds without a case of their own leave the method at once. Placing the default
                // label first does not change matching in C#. It only receives values that no
                // other case lists, and the return has the same effect as a break because nothing
                // follows the switch.
                default:
                    return;
                // Choosing a selection attribute removes every other row. The selection row is
                // then the only entry in the panel.
                // other version: case DrawingAttributeKind.Selection: (no such kind here)
                    // item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.DrawingFrame2_16, ToolTip = Translation[StringKeys.SelectionRibbonGroup].ToString() };
                    // // ToList takes a snapshot before removing, because removing from
                    // // GlobalStatusDrawingAttributes while enumerating it directly would throw. The
                    // // lambda parameter named item hides the outer item only inside the lambda.
                    // GlobalStatusDrawingAttributes.Where(item => item.DrawingAttributeKind != drawingKind).ToList().ForEach(item => GlobalStatusDrawingAttributes.Remove(item));
                    // break;
                case DrawingAttributeKind.CA:
                    // CA uses a fixed icon resource and a translated tooltip as its header instead
                    // of a repository view model. The handler call below therefore receives null
                    // as its view model.
                    item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.CaCdSubContextRowBar16, ToolTip = Translation[StringKeys.SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCA].ToString() };
                    // Only CA control data is looked up. Any other value skips straight to the
                    // handler, and the details keep what the row held before.
                    if (dataValue is IControlDataCA controlDataCa)
                    {
                        // A control-data value with a null key is replaced by Key16.Empty. This
                        // lets the lookup read gsKey.Key without another null check.
                        var gsKey = controlDataCa.Key ?? Phx.Components.Data.Key16.Empty;
                        // Searches only the repository elements that are color-arrangement view
                        // models and compares each element's Key with the inner Key of the stored
                        // key using Equals. The first match wins. With no match, FirstOrDefault
                        // yields null.
                        var colorArrangeElement = patternProjectDataViewModel!.RepositoryCollectionViewModel.Elements.OfType<IColorArrangementLocalViewModel>().FirstOrDefault(a => a.Key.Equals(gsKey.Key));
                        // The details become the matched element's brush rather than a view model.
                        // Because of the null-conditional, a missing element sets the details to
                        // null instead of keeping the previous brush.
                        item.ItemDetails = colorArrangeElement?.DataColor.Brush;
                    }

                    // Runs whether or not the value was CA control data, so a missing or
                    // differently typed value still reaches the handler with the row as it stands.
                    SetItemDetailsDefaultHandler(dataValue, item, null);
                    break;
                case DrawingAttributeKind.CarriageDirection:
                    {
                        // Control-data kinds share one pattern, which starts here. The header is
                        // the kind's repository view model. When the stored value has the matching
                        // control-data interface, the details become a new repository item built
                        // from the value's writable form. Any other value leaves the details as
                        // they were before the handler call.
                        var carriageDirectionViewModel = patternProjectDataViewModel!.ControlDataCarriageDirectionViewModel;
                        item.ItemHeader = carriageDirectionViewModel;
                        if (dataValue is IControlDataCarriageDirection gsCarriageDirection)
                        {
                            // CreateNewItem is given the object returned by GetWriteable, not the
                            // read-only interface held in the global status. The repository item
                            // is built from that writable form.
                            var insertItem = carriageDirectionViewModel.CreateNewItem(gsCarriageDirection.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        // The repository view model used as header is also passed to the handler,
                        // so both work against the same view model instance read at the start of
                        // this case.
                        SetItemDetailsDefaultHandler(dataValue, item, carriageDirectionViewModel);
                        break;
                    }

                case DrawingAttributeKind.CarriageSpeed:
                    {
                        // Declared up front because the next condition assigns it inside the
                        // expression, and the lambda in the lookup later captures it.
                        ITableItemRefCarriageSpeed? tableItemRefBase;
                        var carriageSpeedViewModel = patternProjectDataViewModel!.TableCarriageSpeedViewModel;
                        item.ItemHeader = carriageSpeedViewModel;
                        // A single carriage speed reference is looked up in the table. The as-cast
                        // and the null test happen in one expression, so the variable holds the
                        // reference only when the test passes.
                        if ((tableItemRefBase = dataValue as ITableItemRefCarriageSpeed) != null)
                        {
                            // Picks the first table row whose DataItem equals the stored reference
                            // under ==. If no row matches, FirstOrDefault yields null and the
                            // details are cleared.
                            var gsTableItem = carriageSpeedViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            // A sequence of references means several table entries are present at
                            // once. No single row can represent them, so the details are cleared.
                            // Any other value type leaves the details untouched.
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        // Called after the details are decided, with the carriage speed table view
                        // model that also serves as the header.
                        SetItemDetailsDefaultHandler(dataValue, item, carriageSpeedViewModel);
                        break;
                    }

                case DrawingAttributeKind.CollectionChamberMonitoring:
                    {
                        // Collection chamber monitoring follows the control-data pattern. The
                        // value's writable form becomes a new repository item in the details.
                        var collectionChamberMonitoringViewModel = patternProjectDataViewModel!.ControlDataCollectionChamberMonitoringViewModel;
                        item.ItemHeader = collectionChamberMonitoringViewModel;
                        if (dataValue is IControlDataCollectionChamberMonitoring gsCollectionChamberMonitoring)
                        {
                            var insertItem = collectionChamberMonitoringViewModel.CreateNewItem(gsCollectionChamberMonitoring.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        item.ItemHeader = patternProjectDataViewModel.ControlDataCollectionChamberMonitoringViewModel;
                        // The handler receives the same repository view model whose property was
                        // read for the header.
                        SetItemDetailsDefaultHandler(dataValue, item, collectionChamberMonitoringViewModel);
                        break;
                    }

                case DrawingAttributeKind.Comb:
                    {
                        // Comb follows the control-data pattern: the comb repository view model is
                        // the header, and a matching value becomes a new item in the details.
                        var combViewModel = patternProjectDataViewModel!.ControlDataCombViewModel;
                        item.ItemHeader = combViewModel;
                        if (dataValue is IControlDataComb gsComb)
                        {
                            var insertItem = combViewModel.CreateNewItem(gsComb.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, combViewModel);
                        break;
                    }

                case DrawingAttributeKind.Cycle:
                    {
                        // Cycle uses the cycle table view model as header and searches that table
                        // for the details.
                        var cycleViewModel = patternProjectDataViewModel!.TableCycleViewModel;
                        item.ItemHeader = cycleViewModel;
                        // Only values that are sequences of table references are looked up. A
                        // value of any other type leaves the details unchanged, unlike the other
                        // table kinds, which match single references.
                        if (dataValue is IEnumerable<ITableItemRefBase> tableItemRefBases)
                        {
                            // Count() walks the whole sequence. With two or more references, for
                            // example three, the details are cleared, because no single cycle can
                            // be shown. With exactly one reference, the details show that
                            // reference's table row. With an empty sequence, the inner
                            // FirstOrDefault yields null, and the search looks for a row whose
                            // DataItem equals null.
                            if (tableItemRefBases.Count() > 1)
                            {
                                // show nothing, if there is more than one value
                                item.ItemDetails = null;
                            }
                            else
                            {
                                // The inner FirstOrDefault sits inside the lambda, so it is
                                // evaluated again for each table row tested. A sequence that
                                // produces different items on each enumeration would give an
                                // unpredictable result.
                                var gsTableItem = cycleViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBases.FirstOrDefault());
                                item.ItemDetails = gsTableItem;
                            }
                        }

                        // Reached for every cycle value, including a value that was not a sequence
                        // and left the details alone.
                        SetItemDetailsDefaultHandler(dataValue, item, cycleViewModel);
                        break;
                    }

                case DrawingAttributeKind.HoldDownFront:
                    {
                        // Hold-down front follows the control-data pattern with its own repository
                        // view model.
                        var holdDownFrontViewModel = patternProjectDataViewModel!.ControlDataHoldDownFrontViewModel;
                        item.ItemHeader = holdDownFrontViewModel;
                        if (dataValue is IControlDataHoldDownFront gsHoldDownFront)
                        {
                            var insertItem = holdDownFrontViewModel.CreateNewItem(gsHoldDownFront.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, holdDownFrontViewModel);
                        break;
                    }

                case DrawingAttributeKind.HoldDownRear:
                    {
                        // Hold-down rear mirrors the front case with the rear repository and the
                        // rear control-data interface.
                        var holdDownRearViewModel = patternProjectDataViewModel!.ControlDataHoldDownRearViewModel;
                        item.ItemHeader = holdDownRearViewModel;
                        if (dataValue is IControlDataHoldDownRear gsHoldDownRear)
                        {
                            var insertItem = holdDownRearViewModel.CreateNewItem(gsHoldDownRear.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, holdDownRearViewModel);
                        break;
                    }

                case DrawingAttributeKind.IntarsiaBinding:
                    {
                        // Intarsia binding follows the control-data pattern. The item is only
                        // created when the value is intarsia binding control data.
                        var intarsiaBindingViewModel = patternProjectDataViewModel!.ControlDataIntarsiaBindingViewModel;
                        item.ItemHeader = intarsiaBindingViewModel;
                        if (dataValue is IControlDataIntarsiaBinding gsIntarsiaBinding)
                        {
                            var insertItem = intarsiaBindingViewModel.CreateNewItem(gsIntarsiaBinding.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, intarsiaBindingViewModel);
                        break;
                    }

                case DrawingAttributeKind.KnittingInRacking:
                    {
                        // Knitting-in racking follows the control-data pattern with its own
                        // repository view model as header.
                        var knittingInRackingViewModel = patternProjectDataViewModel!.ControlDataKnittingInRackingViewModel;
                        item.ItemHeader = knittingInRackingViewModel;
                        if (dataValue is IControlDataKnittingInRacking gsKnittingInRacking)
                        {
                            var insertItem = knittingInRackingViewModel.CreateNewItem(gsKnittingInRacking.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, knittingInRackingViewModel);
                        break;
                    }

                case DrawingAttributeKind.KnittingOut:
                    {
                        // Knitting-out follows the control-data pattern with its own repository
                        // view model as header.
                        var knittingOutViewModel = patternProjectDataViewModel!.ControlDataKnittingOutViewModel;
                        item.ItemHeader = knittingOutViewModel;
                        if (dataValue is IControlDataKnittingOut gsKnittingOut)
                        {
                            var insertItem = knittingOutViewModel.CreateNewItem(gsKnittingOut.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, knittingOutViewModel);
                        break;
                    }

                case DrawingAttributeKind.KnittingSystem:
                    {
                        // Knitting system follows the control-data pattern. A non-matching value
                        // leaves the earlier details in place for the handler.
                        var knittingSystemViewModel = patternProjectDataViewModel!.ControlDataKnittingSystemViewModel;
                        item.ItemHeader = knittingSystemViewModel;
                        if (dataValue is IControlDataKnittingSystem gsKnittingSystem)
                        {
                            var insertItem = knittingSystemViewModel.CreateNewItem(gsKnittingSystem.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, knittingSystemViewModel);
                        break;
                    }

                case DrawingAttributeKind.KwLayer:
                    {
                        // KW layer follows the control-data pattern with its own repository view
                        // model.
                        var kwLayerViewModel = patternProjectDataViewModel!.ControlDataKwLayerViewModel;
                        item.ItemHeader = kwLayerViewModel;
                        if (dataValue is IControlDataKwLayer gsKwLayer)
                        {
                            var insertItem = kwLayerViewModel.CreateNewItem(gsKwLayer.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, kwLayerViewModel);
                        break;
                    }

                case DrawingAttributeKind.LockRearrangeRow:
                    {
                        // Lock rearrange row follows the control-data pattern with its own
                        // repository view model.
                        var lockRearrangeRowViewModel = patternProjectDataViewModel!.ControlDataLockRearrangeRowViewModel;
                        item.ItemHeader = lockRearrangeRowViewModel;
                        if (dataValue is IControlDataLockRearrangeRow gsLockRearrangeRow)
                        {
                            var insertItem = lockRearrangeRowViewModel.CreateNewItem(gsLockRearrangeRow.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, lockRearrangeRowViewModel);
                        break;
                    }

                case DrawingAttributeKind.MA:
                    // MA mirrors CA. It has a fixed header icon and translated tooltip, no
                    // repository view model as header, and null is passed to the handler.
                    item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.KaCdSubContextRowBar16, ToolTip = Translation[StringKeys.SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipMA].ToString() };
                    if (dataValue is IControlDataMa gsl)
                    {
                        // As in CA, a null key falls back to Key16.Empty so the inner key can be
                        // read for the comparison.
                        var gsKey = gsl.Key ?? Phx.Components.Data.Key16.Empty;
                        // Searches only the module-arrangement view models in the repository
                        // collection, matching on the inner Key with Equals. The first match wins.
                        var moduleArrangementLocalViewModel = patternProjectDataViewModel!.RepositoryCollectionViewModel.Elements.OfType<IModuleArrangementLocalViewModel>().FirstOrDefault(a => a.Key.Equals(gsKey.Key));
                        // The details are the matched module arrangement's brush, or null when no
                        // element matched.
                        item.ItemDetails = moduleArrangementLocalViewModel?.DataColor.Brush;
                    }

                    SetItemDetailsDefaultHandler(dataValue, item, null);
                    break;
                case DrawingAttributeKind.MachineSlow:
                    {
                        // Machine slow follows the control-data pattern with its own repository
                        // view model.
                        var machineSlowViewModel = patternProjectDataViewModel!.ControlDataMachineSlowViewModel;
                        item.ItemHeader = machineSlowViewModel;
                        if (dataValue is IControlDataMachineSlow gsMachineSlow)
                        {
                            var insertItem = machineSlowViewModel.CreateNewItem(gsMachineSlow.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, machineSlowViewModel);
                        break;
                    }

                case DrawingAttributeKind.MachineStop:
                    {
                        // Machine stop follows the control-data pattern with its own repository
                        // view model.
                        var machineStopViewModel = patternProjectDataViewModel!.ControlDataMachineStopViewModel;
                        item.ItemHeader = machineStopViewModel;
                        if (dataValue is IControlDataMachineStop gsMachineStop)
                        {
                            var insertItem = machineStopViewModel.CreateNewItem(gsMachineStop.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, machineStopViewModel);
                        break;
                    }

                case DrawingAttributeKind.PresserFootE:
                    {
                        // The three presser foot kinds, E, W and S, each use their own repository
                        // view model and control-data interface. Otherwise they share the
                        // control-data pattern.
                        var presserFootEViewModel = patternProjectDataViewModel!.ControlDataPresserFootEViewModel;
                        item.ItemHeader = presserFootEViewModel;
                        if (dataValue is IControlDataPresserFootE gsPresserFootE)
                        {
                            var insertItem = presserFootEViewModel.CreateNewItem(gsPresserFootE.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, presserFootEViewModel);
                        break;
                    }

                case DrawingAttributeKind.PresserFootW:
                    {
                        // Presser foot W uses its repository view model as header and builds the
                        // details item only for W control data.
                        var presserFootWViewModel = patternProjectDataViewModel!.ControlDataPresserFootWViewModel;
                        item.ItemHeader = presserFootWViewModel;
                        if (dataValue is IControlDataPresserFootW gsPresserFootW)
                        {
                            var insertItem = presserFootWViewModel.CreateNewItem(gsPresserFootW.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, presserFootWViewModel);
                        break;
                    }

                case DrawingAttributeKind.PresserFootS:
                    {
                        // Presser foot S uses its repository view model as header and builds the
                        // details item only for S control data.
                        var presserFootSViewModel = patternProjectDataViewModel!.ControlDataPresserFootSViewModel;
                        item.ItemHeader = presserFootSViewModel;
                        if (dataValue is IControlDataPresserFootS gsPresserFootS)
                        {
                            var insertItem = presserFootSViewModel.CreateNewItem(gsPresserFootS.GetWriteable());
                            item.ItemDetails = insertItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, presserFootSViewModel);
                        break;
                    }

                case DrawingAttributeKind.PresserFootCorrection:
                    {
                        // Presser foot correction is a table kind. A single reference selects its
                        // table row, and a sequence of references clears the details.
                        var presserFootCorrectionViewModel = patternProjectDataViewModel!.TablePresserFootCorrectionViewModel;
                        item.ItemHeader = presserFootCorrectionViewModel;
                        if (dataValue is ITableItemRefPresserFootCorrection tableItemRefBase)
                        {
                            // Matches by == on DataItem. No match gives null details.
                            var gsTableItem = presserFootCorrectionViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            // A multi-entry value clears the details. Any other type leaves them
                            // as they were.
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, presserFootCorrectionViewModel);
                        break;
                    }

                case DrawingAttributeKind.RackingAdditionalFrontValue:
                    {
                        // Racking additional front value follows the control-data pattern, using
                        // gcViewModel for both header and handler.
                        var gcViewModel = patternProjectDataViewModel!.ControlDataRackingAdditionalFrontValueViewModel;
                        item.ItemHeader = gcViewModel;
                        if (dataValue is IControlDataRackingAdditionalFrontValue gcInstance)
                        {
                            var gsItem = gcViewModel.CreateNewItem(gcInstance.GetWriteable());
                            item.ItemDetails = gsItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, gcViewModel);
                        break;
                    }

                case DrawingAttributeKind.RackingAdditionalRearValue:
                    {
                        // Racking additional rear value mirrors the front case with the rear
                        // repository and interface.
                        var gcViewModel = patternProjectDataViewModel!.ControlDataRackingAdditionalRearValueViewModel;
                        item.ItemHeader = gcViewModel;
                        if (dataValue is IControlDataRackingAdditionalRearValue gcInstance)
                        {
                            var gsItem = gcViewModel.CreateNewItem(gcInstance.GetWriteable());
                            item.ItemDetails = gsItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, gcViewModel);
                        break;
                    }

                case 
                    DrawingAttributeKind.RackingCorrection:
                    {
                        // Racking correction is a table kind: a single reference shows its row,
                        // and a sequence clears the details.
                        var gcViewModel = patternProjectDataViewModel!.TableRackingCorrectionViewModel;
                        item.ItemHeader = gcViewModel;
                        if (dataValue is ITableItemRefRackingCorrection tableItemRefBase)
                        {
                            // The first row whose DataItem equals the reference under == is shown,
                            // or null when none does.
                            var gsTableItem = gcViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, gcViewModel);
                        break;
                    }

                case DrawingAttributeKind.RackingRearType:
                    {
                        // Racking rear type follows the control-data pattern.
                        var gcViewModel = patternProjectDataViewModel!.ControlDataRackingRearTypeViewModel;
                        item.ItemHeader = gcViewModel;
                        if (dataValue is IControlDataRackingRearType gcInstance)
                        {
                            var gsItem = gcViewModel.CreateNewItem(gcInstance.GetWriteable());
                            item.ItemDetails = gsItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, gcViewModel);
                        break;
                    }

                case DrawingAttributeKind.RackingRearValue:
                    {
                        // Racking rear value starts like the other control-data kinds. Two further
                        // checks below can replace the details and skip the handler.
                        var gcViewModel = patternProjectDataViewModel!.ControlDataRackingRearValueViewModel;
                        item.ItemHeader = gcViewModel;
                        if (dataValue is IControlDataRackingRearValue gcInstance)
                        {
                            var gsItem = gcViewModel.CreateNewItem(gcInstance.GetWriteable());
                            item.ItemDetails = gsItem;
                        }

                        // A value that also implements IDrawingAttributeCdOptions replaces the
                        // details just set. The row then shows an increment-direction indicator
                        // instead of the repository item.
                        if (dataValue is IDrawingAttributeCdOptions optionsInstance)
                        {
                            GlobalStatusIndicatorAndTooltip cdValue;
                            // ChangeValueByIncrementing is a nullable flag. The property pattern
                            // binds it only when it has a value, so only true selects the "+1>"
                            // indicator. For example, null or false both give "<+1" with the
                            // left-racking tooltip.
                            if (optionsInstance.ChangeValueByIncrementing is { } toggle && toggle)
                            {
                                // Both indicators use the same colour. They differ only in their
                                // text and in the translated tooltip.
                                cdValue = new GlobalStatusIndicatorAndTooltip { IndicatorText = "+1>", ToolTip = Translation[StringKeys.SymbolView_MenuItem_CdNextRightRackingValue].ToString(), IndicatorColor = Color.FromRgb(111, 211, 255) };
                            }
                            else
                            {
                                cdValue = new GlobalStatusIndicatorAndTooltip { IndicatorText = "<+1", ToolTip = Translation[StringKeys.SymbolView_MenuItem_CdNextLeftRackingValue].ToString(), IndicatorColor = Color.FromRgb(111, 211, 255) };
                            }

                            item.ItemDetails = cdValue;
                        }

                        // Checked last, so a delete value overrides any details set above. For a
                        // delete value the handler is skipped. Every other value, including one
                        // with options, reaches SetItemDetailsDefaultHandler.
                        if (dataValue is IDrawingAttributeDelete)
                        {
                            // The tooltip comes from the repository view model's display name. The
                            // null-conditional gives a null tooltip if that view model is null.
                            item.ItemDetails = new GlobalStatusIndicatorAndTooltip { IndicatorResourceKey = IconResourceKeys.KeepLastRackingValueCd16, IndicatorColor = Colors.WhiteSmoke, ToolTip = gcViewModel?.DisplayName };
                        }
                        else
                        {
                            SetItemDetailsDefaultHandler(dataValue, item, gcViewModel);
                        }

                        break;
                    }

                case DrawingAttributeKind.RowNumberVisual:
                    // Without options data the case leaves the row untouched. The header is not
                    // set either, unlike most cases.
                    if (dataValue is not IDrawingAttributeCdOptions drawingAttributeCdOptions)
                    {
                        break;
                    }

                    var value = drawingAttributeCdOptions.RowDataAttributeIsDesignRow;
                    // A null design-row flag also exits before the row is changed.
                    if (!value.HasValue)
                    {
                        break;
                    }

                    // The header here is a plain resource key string rather than an
                    // icon-and-tooltip object or a view model.
                    item.ItemHeader = "PatternRowCdSubContextRowBar16";
                    value = drawingAttributeCdOptions.RowDataAttributeIsDesignRow;
                    // True shows the design-rows icon with the set-as-design-row tooltip and
                    // leaves the switch. False continues to the technical-rows icon with the
                    // remove-design-row-flag tooltip.
                    if (value.Value)
                    {
                        item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip
                        {
                            ToolTip = Translation[StringKeys.SymbolView_MenuItem_CdYcsRowNumberVisualSetAsDesignRow].ToString(),
                            IconResourceKey = IconResourceKeys.ShowDesignRows16
                        };
                        break;
                    }

                    // Reached only when the flag has a value and it is false.
                    item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip
                    {
                        ToolTip = Translation[StringKeys.SymbolView_MenuItem_CdYcsRowNumberVisualRemoveDesignRowFlag].ToString(),
                        IconResourceKey = IconResourceKeys.ShowTechnicalRows16
                    };
                    break;

                case DrawingAttributeKind.SintralFunction:
                    {
                        // Sintral function is a table kind that matches only single references. A
                        // sequence leaves the details unchanged instead of clearing them.
                        var myViewModel = patternProjectDataViewModel!.TableRowSintralFunctionCallViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefRowSintralFunctionCall tableItemRefBase)
                        {
                            // Finds the row whose DataItem equals the reference under ==, or null
                            // when none matches.
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.SintralPrint:
                    {
                        // Sintral print is a table kind that, unlike most, shows a row even for a
                        // sequence of references.
                        var myViewModel = patternProjectDataViewModel!.TableSintralPrintViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefSintralPrint tableItemRefBase)
                        {
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            // For a sequence, the row of its first reference is shown instead of
                            // clearing the details. The firstEntry != null test stops an empty
                            // sequence from matching a row whose DataItem is null, so an empty
                            // sequence gives null details.
                            if (dataValue is IEnumerable<ITableItemRefBase> tableItemRefBases)
                            {
                                var firstEntry = tableItemRefBases.FirstOrDefault();
                                var gsTableItem = myViewModel.Items.FirstOrDefault(a => firstEntry != null && a.DataItem == firstEntry);
                                item.ItemDetails = gsTableItem;
                            }
                        }

                        // The sintral print table view model is passed to the handler whichever
                        // branch ran.
                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Stroke:
                    {
                        // Stroke follows the control-data pattern with its repository view model
                        // as header.
                        var myViewModel = patternProjectDataViewModel!.ControlDataStrokeViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataStroke gsStroke)
                        {
                            var instance = myViewModel.CreateNewItem(gsStroke.GetWriteable());
                            item.ItemDetails = instance;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TakeDownAuxiliary:
                    {
                        // Take-down auxiliary is a table kind that matches only single references.
                        // Other values, sequences included, leave the details as they were.
                        var myViewModel = patternProjectDataViewModel!.TableTakeDownAuxiliaryViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefTakeDownAuxiliary tableItemRefBase)
                        {
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TakeDownFabricSensor:
                    {
                        // Take-down fabric sensor follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataTakeDownFabricSensorViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataTakeDownFabricSensor gsTakeDownFabricSensor)
                        {
                            var instance = myViewModel.CreateNewItem(gsTakeDownFabricSensor.GetWriteable());
                            item.ItemDetails = instance;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TakeDownMain:
                    {
                        // The main take-down table view model is the header and is passed to the
                        // handler for all three value shapes below.
                        var myViewModel = patternProjectDataViewModel!.TableTakeDownMainViewModel;
                        item.ItemHeader = myViewModel;
                        // The order matters. A table reference is matched first, and then a
                        // sequence clears the details. Only a value that is neither is tested as
                        // control data and turned into an item of the additional take-down
                        // repository.
                        if (dataValue is ITableItemRefTakeDownMain tableItemRefBase)
                        {
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else if (dataValue is IEnumerable<ITableItemRefBase>)
                        {
                            item.ItemDetails = null;
                        }
                        else
                        {
                            if (dataValue is IControlDataTakeDownMain gsTakeDownMain)
                            {
                                // This reads the PatternProjectDataViewModel property directly
                                // rather than the local captured at the start of the method.
                                var additionalViewModel = PatternProjectDataViewModel!.ControlDataTakeDownMainAdditionalViewModel;
                                // The shared take-down writer is set to the opening instruction
                                // before the additional item is built from the current value.
                                // DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>().SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.Opening); (other version: TakeDownMain holds Index and W0 only)
                                // The details item comes from the additional take-down repository,
                                // not from the main take-down table used for the header.
                                var additionalItem = additionalViewModel.CreateNewItem(gsTakeDownMain.GetWriteable());
                                item.ItemDetails = additionalItem;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TakeDownMainOpen:
                    {
                        // Take-down main open follows the control-data pattern with its own
                        // repository view model.
                        var myViewModel = patternProjectDataViewModel!.ControlDataTakeDownMainOpenViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataTakeDownMainOpen gsInstance)
                        {
                            var newItem = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = newItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TransferCastingOffCombine:
                    {
                        // Transfer casting-off combine follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataTransferCastingOffCombineViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataTransferCastingOffCombine gsInstance)
                        {
                            var newItem = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = newItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TransferMultiSystem:
                    {
                        // Transfer multi-system follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataTransferMultiSystemViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataTransferMultiSystem gsInstance)
                        {
                            var newItem = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = newItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TransferSeparateKw:
                    {
                        // Transfer separate KW follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataTransferSeparateKwViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataTransferSeparateKw gsInstance)
                        {
                            var newItem = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = newItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.CollectionClamp:
                    {
                        // Collection clamp fills the row's Items list instead of ItemDetails, with
                        // one repository item for each clamp entry.
                        var myViewModel = patternProjectDataViewModel!.ControlDataCollectionClampViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataCollectionClamp gsInstance)
                        {
                            // Built fresh on each refresh and assigned as a whole below, so items
                            // from an earlier refresh are not carried over.
                            var listViewModelItems = new List<IControlDataRepositoryItem<IControlDataBaseRw>>();
                            // Each stored entry gets its own writer from the dependency-injection
                            // factory, holding only that entry. For example, a value with three
                            // entries yields three repository items, each built from a writer
                            // whose items array has length one.
                            foreach (var gsItem in gsInstance.Items)
                            {
                                var controlDataRw = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
                                // Only Instruction and InstructionOffsetRows are taken from the
                                // stored entry into the new CollectionClampItem.
                                controlDataRw.SetItems(new[] { new CollectionClampItem(gsItem.Instruction, gsItem.InstructionOffsetRows) });
                                listViewModelItems.Add(myViewModel.CreateNewItem(controlDataRw));
                            }

                            // A value with no entries gives an empty list, which still replaces
                            // the previous Items.
                            item.Items = listViewModelItems;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.TransferSurrounding:
                    {
                        // Transfer surrounding follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataTransferSurroundingViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataTransferSurrounding gsInstance)
                        {
                            var newItem = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = newItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Yci:
                    {
                        // YCI is a table kind. A single reference shows its row, and a sequence
                        // clears the details.
                        var myViewModel = patternProjectDataViewModel!.TableYciViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefYci tableItemRefBase)
                        {
                            // No matching row gives null details.
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Ycli:
                    {
                        // YCLI follows the same table pattern as YCI with its own table view
                        // model.
                        var myViewModel = patternProjectDataViewModel!.TableYcliViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefYcli tableItemRefBase)
                        {
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Ydi:
                    {
                        // YDI matches only single references. A sequence leaves the details
                        // unchanged.
                        var myViewModel = patternProjectDataViewModel!.TableYdiViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefYdi tableItemRefBase)
                        {
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Ypi:
                    {
                        // YPI handles three value shapes. A table reference shows its row, a
                        // sequence clears the details, and YPI control data becomes an item of the
                        // additional YPI repository.
                        var myViewModel = patternProjectDataViewModel!.TableYpiViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is ITableItemRefYpi gsTableItem)
                        {
                            var tableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == gsTableItem);
                            item.ItemDetails = tableItem;
                        }
                        else
                        {
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                            else
                            {
                                // Reached only when the value is neither a YPI reference nor a
                                // sequence. The details item comes from the additional repository,
                                // while the header stays the YPI table view model.
                                if (dataValue is IControlDataYpi gsYpi)
                                {
                                    // This reads the PatternProjectDataViewModel property directly
                                    // rather than the local, and builds the item from the value's
                                    // writable form.
                                    var gsIn = PatternProjectDataViewModel!.ControlDataYpiAdditionalViewModel.CreateNewItem(gsYpi.GetWriteable());
                                    item.ItemDetails = gsIn;
                                }
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Color:
                // other version: case DrawingAttributeKind.TableColorComplex: (no such kind here)
                    {
                        // The Color case handles only a single colour table reference and never
                        // calls SetItemDetailsDefaultHandler.
                        var tableItem = dataValue as ITableItemRefColor;
                        if (tableItem == null)
                        {
                            // A missing or non-colour value removes every row of kind Color from
                            // GlobalStatusDrawingAttributes instead of updating this row, and the
                            // case ends there.
                            GlobalStatusDrawingAttributes.RemoveAll(x => x.DrawingAttributeKind == DrawingAttributeKind.Color);
                            break;
                        }

                        // The colour type is derived from the reference's table key, not from the
                        // table row. The header icon is therefore chosen even when the table
                        // lookup later finds nothing.
                        var tableItemRefBaseColor = ColorTableKeyExtension.GetTableColorType(((ITableItemRefBase)tableItem).Key);
                        // The header tooltip is the same translated text for every colour type.
                        // Only the icon varies.
                        var header = new GlobalStatusIconResourceKeyAndTooltip
                        {
                            ToolTip = Translation[StringKeys.ShowTablePatternColorRibbonCommandTooltipHeader].ToString()
                        };
                        // None and YarnColor share the yarn-colour icon. A colour type with no
                        // case here leaves IconResourceKey unset, so the header carries only its
                        // tooltip.
                        switch (tableItemRefBaseColor)
                        {
                            case TableColorTypes.None:
                            case TableColorTypes.YarnColor:
                                header.IconResourceKey = IconResourceKeys.YarnColors16;
                                break;
                            case TableColorTypes.YarnCarrierColor:
                                header.IconResourceKey = IconResourceKeys.YarnCarrierColorBase16;
                                break;
                            case TableColorTypes.MagazinColor:
                                header.IconResourceKey = IconResourceKeys.MagazineColorBase32;
                                break;
                            case TableColorTypes.PlatingYcColor:
                                header.IconResourceKey = IconResourceKeys.YarnCarrierPlating16;
                                break;
                            case TableColorTypes.TechnicColor:
                                header.IconResourceKey = IconResourceKeys.TechColorSeparateBase32;
                                break;
                            case TableColorTypes.PlatingColor:
                                header.IconResourceKey = IconResourceKeys.PlatingColorBase16;
                                break;
                            case TableColorTypes.MultiSystemColor:
                                header.IconResourceKey = IconResourceKeys.MultiSystemColorBase16;
                                break;
                            // other version: case TableColorTypes.MultiSystemColorInterwoven: (no such colour type here)
                                // header.IconResourceKey = "MultiSystemColorBase16";
                                // break;
                            // other version: case TableColorTypes.ColorTable: (no such colour type here)
                                // // These three types write a resource key string into ItemHeader.
                                // // It is overwritten by the header object set just after the
                                // // switch, so their header icon stays unset.
                                // item.ItemHeader = "YarnColors16";
                                // break;
                            // other version: case TableColorTypes.ColorTableInterwoven: (no such colour type here)
                                // item.ItemHeader = "Jacquard16";
                                // break;
                            // other version: case TableColorTypes.ColorTableMultiSystem: (no such colour type here)
                                // item.ItemHeader = "MultiSystemColorBase32";
                                // break;
                        }

                        // The header object is assigned after the switch, so every colour type,
                        // including unlisted ones, gets this header.
                        item.ItemHeader = header;
                        // The property pattern skips the lookup when the colour table view model
                        // is null. In that case, and when no row matches, the details keep their
                        // previous value.
                        if (patternProjectDataViewModel!.TableColorViewModel is { } tableColorViewModel)
                        {
                            // Matches the colour table row whose DataItem equals the stored
                            // reference under ==.
                            var gsTableItem = tableColorViewModel.Items.FirstOrDefault(a => a.DataItem == tableItem);
                            if (gsTableItem != null)
                            {
                                // A matched row of colour type None is shown as the delete-colour
                                // icon with the translated empty-colour text. The break then
                                // leaves the switch, so the row itself is not assigned.
                                if (gsTableItem.ColorType == TableColorTypes.None)
                                {
                                    item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip
                                    {
                                        IconResourceKey = IconResourceKeys.DeletePatternColor16,
                                        ToolTip = Translation[StringKeys.TableColor_EmptyColorText].ToString()
                                    };
                                    break;
                                }

                                item.ItemDetails = gsTableItem;
                            }
                        }

                        break;
                    }

                case DrawingAttributeKind.NeedleActions:
                    {
                        // Needle actions need a value implementing IDrawingAttributeNeedleActions.
                        // Otherwise the row is left unchanged, header included.
                        if (dataValue is not IDrawingAttributeNeedleActions needleActionInstance)
                        {
                            break;
                        }

                        // The needle action view model comes from the factory on every refresh. If
                        // it is null, the row is not touched.
                        var vm = DependencyInjectionFactory.GetInstance<IFactory>().GetNeedleActionViewModel();
                        if (vm == null)
                        {
                            break;
                        }

                        // The header is an icon-and-tooltip object carrying the view model's
                        // display name, not the view model itself.
                        var parent = new GlobalStatusIconResourceKeyAndTooltip { ToolTip = vm.DisplayName, IconResourceKey = IconResourceKeys.NeedleActionStitch };
                        item.ItemHeader = parent;
                        // Matches the needle action item whose SymbolId equals the stored one with
                        // Equals. No match sets the details to null.
                        var gsNeedleAction = vm.Items.FirstOrDefault(a => a.NeedleActionIds.SymbolId.Equals(needleActionInstance.NeedleActionIds.SymbolId));
                        item.ItemDetails = gsNeedleAction;
                        break;
                    }

                case DrawingAttributeKind.SymbolId:
                    {
                        // Only a SymbolId value is handled. Any other value leaves the row
                        // untouched.
                        if (dataValue is not SymbolId symbolId)
                        {
                            break;
                        }

                        DependencyInjectionFactory.GetInstance<IKnitVectorCache2>();
                        // The symbol view model is obtained from the static ViewModel.Factory
                        // rather than from the project data.
                        var svm = ViewModel.Factory.GetSymbolViewModel();
                        // Finds the symbol item whose Value equals the stored id with ==. Without
                        // a match the details keep their previous value, while the header is still
                        // set below.
                        var gsSymbolItem = svm.Items.FirstOrDefault(itm => itm.Value == symbolId);
                        if (gsSymbolItem != null)
                        {
                            var gsSymbolItem2 = gsSymbolItem;
                            item.ItemDetails = gsSymbolItem2;
                        }

                        // The header is set after the lookup, whether or not a symbol was found.
                        item.ItemHeader = svm;
                        break;
                    }

                case DrawingAttributeKind.StitchLengthFront:
                    {
                        // Stitch length front uses the stitch-length table for the lookup and the
                        // handler, but not for the header.
                        var myViewModel = patternProjectDataViewModel!.TableStitchLengthViewModel;
                        // The header is the StitchLengthFront entry from the raster-image
                        // control-data kind list, not the table view model.
                        item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.StitchLengthFront);
                        // A single stitch-length reference selects its row, and a sequence of
                        // references clears the details.
                        var tableItemRefBase = dataValue as ITableItemRefStitchLength;
                        if (tableItemRefBase != null)
                        {
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            // No matching row gives null details.
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                // other version: case DrawingAttributeKind.StitchLengthFix: (no such kind here)
                    // {
                        // // The fixed variant uses the same stitch-length table as plain stitch
                        // // length. Only the header entry differs.
                        // var myViewModel = patternProjectDataViewModel!.TableStitchLengthViewModel;
                        // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.StitchLengthFix);
                        // var tableItemRefBase = dataValue as ITableItemRefStitchLength;
                        // if (tableItemRefBase != null)
                        // {
                            // var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            // item.ItemDetails = gsTableItem;
                        // }
                        // else
                        // {
                            // if (dataValue is IEnumerable<ITableItemRefBase>)
                            // {
                                // item.ItemDetails = null;
                            // }
                        // }

                        // SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        // break;
                    // }

                case DrawingAttributeKind.StitchLengthSecondFront:
                    {
                        // Stitch length second front mirrors the front case, with the second
                        // stitch-length table and its own raster kind entry.
                        var myViewModel = patternProjectDataViewModel!.TableStitchLengthSecondViewModel;
                        // The header is taken from the raster-image control-data kind list, as in
                        // the stitch length front case.
                        item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.StitchLengthSecondFront);
                        var tableItemRefBaseSecond = dataValue as ITableItemRefStitchLengthSecond;
                        if (tableItemRefBaseSecond != null)
                        {
                            // Matches the DataItem of the second stitch-length table against the
                            // reference. No match gives null.
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBaseSecond);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                // other version: case DrawingAttributeKind.StitchLengthTransferFix: (no such kind here)
                    // {
                        // var myViewModel = patternProjectDataViewModel!.TableStitchLengthSecondViewModel;
                        // item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.StitchLengthTransferFix);
                        // var tableItemRefBaseSecond = dataValue as ITableItemRefStitchLengthSecond;
                        // if (tableItemRefBaseSecond != null)
                        // {
                            // var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBaseSecond);
                            // item.ItemDetails = gsTableItem;
                        // }
                        // else
                        // {
                            // if (dataValue is IEnumerable<ITableItemRefBase>)
                            // {
                                // item.ItemDetails = null;
                            // }
                        // }

                        // SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        // break;
                    // }

                case DrawingAttributeKind.NeedleRangeMarks:
                    {
                        // Only a NeedleRangeMark value is handled. Other values leave the row
                        // unchanged.
                        if (dataValue is not NeedleRangeMark skm)
                        {
                            break;
                        }

                        var symbolViewModel = ViewModel.Factory.GetSymbolViewModel();
                        // The symbol for the mark comes from the symbol view model's GetSymbol.
                        var result = symbolViewModel.GetSymbol(skm);
                        // A null result keeps the previous details rather than clearing them.
                        if (result != null)
                        {
                            item.ItemDetails = result;
                        }

                        // The header becomes the symbol view model, whether or not a symbol was
                        // found.
                        item.ItemHeader = symbolViewModel;
                        break;
                    }

                case DrawingAttributeKind.KnittingElement:
                    {
                        // Knitting element values carry a module through their ModuleRegionHost.
                        // Any other value leaves the row unchanged.
                        if (dataValue is not IDrawingAttributeKnittingElement service)
                        {
                            break;
                        }

                        var module = service.ModuleRegionHost.Module;
                        // An attached local module is looked up by its key and any other module by
                        // its id. The cast selects which of the two is passed to
                        // GetKnittingActionItemViewModel.
                        var myViewModel = module.IsLocalAndAttached
                            ? patternProjectDataViewModel!.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeKeyOrId)module.Key)
                            : patternProjectDataViewModel!.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeyOrId)module.Id);
                        // The same view model serves as both header and details. A null result
                        // clears both.
                        item.ItemHeader = myViewModel;
                        item.ItemDetails = myViewModel;
                        break;
                    }

                case DrawingAttributeKind.PatternElement:
                    {
                        // Pattern element values carry the source pattern element data used for
                        // the lookup below.
                        if (dataValue is not IDrawingAttributePatternElement drawingAttributePatternElement)
                        {
                            break;
                        }

                        // Looks for a collection entry whose PatternElementData equals the source
                        // data with Equals.
                        var vm = patternProjectDataViewModel!.PatternElementCollectionViewModel.Collection.FirstOrDefault(a => a.PatternElementData.Equals(drawingAttributePatternElement.SourcePatternElementData));
                        if (vm == null)
                        {
                            // With no entry, a fresh default view model is created only for
                            // display. It is assigned to the row and not added to the collection
                            // here.
                            vm = new DefaultPatternElementLocalViewModel();
                            // The paste-buffer group name is the fallback name for any source
                            // state kind not listed in the switch below.
                            var nameSourceKnittingElement = Translation[StringKeys.PasteBufferStartRibbonGroup].ToString();
                            // Each listed source state kind (design, expanded, technic, knitting
                            // element and pattern element) picks its own translated clipboard
                            // name.
                            switch (drawingAttributePatternElement.SourcePatternElementData.MetaData.SourceStateKind)
                            {
                                case StateKind.Design:
                                    nameSourceKnittingElement = Translation[StringKeys.Clipboard_PatternElement_Name_SourceDesignState].ToString();
                                    break;
                                case StateKind.Expanded:
                                    nameSourceKnittingElement = Translation[StringKeys.Clipboard_PatternElement_Name_SourceExpandedState].ToString();
                                    break;
                                case StateKind.Technic:
                                    nameSourceKnittingElement = Translation[StringKeys.Clipboard_PatternElement_Name_SourceTechnicState].ToString();
                                    break;
                                case StateKind.KnittingElement:
                                    nameSourceKnittingElement = Translation[StringKeys.Clipboard_PatternElement_Name_SourceKnittingElementState].ToString();
                                    break;
                                case StateKind.PatternElement:
                                    nameSourceKnittingElement = Translation[StringKeys.Clipboard_PatternElement_Name_SourcePatternElementState].ToString();
                                    break;
                            }

                            // The chosen name is written into the default view model's metadata,
                            // so the header and details show it.
                            vm.MetaDataViewModel.Name = nameSourceKnittingElement;
                        }

                        // Found and default view models alike serve as both header and details.
                        item.ItemHeader = vm;
                        item.ItemDetails = vm;
                        break;
                    }

                case DrawingAttributeKind.Jacquard:
                    {
                        // Jacquard values are handled exactly like knitting elements: the module's
                        // key or id selects a knitting action item view model.
                        if (dataValue is not IDrawingAttributeJacquard jacquardElement)
                        {
                            break;
                        }

                        var module = jacquardElement.ModuleRegionHost.Module;
                        // An attached local module uses its key and any other module uses its id.
                        var myViewModel = module.IsLocalAndAttached
                            ? patternProjectDataViewModel!.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeKeyOrId)module.Key)
                            : patternProjectDataViewModel!.RepositoryCollectionViewModel.GetKnittingActionItemViewModel((UnionKeyOrId)module.Id);
                        item.ItemHeader = myViewModel;
                        item.ItemDetails = myViewModel;
                        break;
                    }

                case DrawingAttributeKind.ShapeAttribute:
                    // The value is passed on as form needle data. The as-cast passes null for any
                    // other value type, and the row fetched above is not changed in this case.
                    UpdateFormDrawingAttributeItem(dataValue as IDrawingAttributeFormNeedleData);
                    break;
                case DrawingAttributeKind.CheckAreaYcOffset:
                    {
                        // Check area YC offset uses its repository view model as header, and the
                        // details come from one of the repository's editable items.
                        var myViewModel = patternProjectDataViewModel!.ControlDataCheckAreaYcOffsetViewModel;
                        item.ItemHeader = myViewModel;
                        // The stored value must be of the check-area interface with non-null
                        // Values. Otherwise only the header and the handler run.
                        if (dataValue is IControlDataCheckAreaYcOffset gsInstance && gsInstance.Values != null)
                        {
                            // Each editable item the repository creates is tested in turn. The
                            // first one whose values include the kind of the stored value's first
                            // entry becomes the details.
                            foreach (var controlDataItemCheckAreaYcOffsetViewModel in myViewModel.CreateNewEditableItems())
                            {
                                // Only the first stored value's kind is compared, so any further
                                // stored values do not affect which item is chosen.
                                var check = gsInstance.Values?.FirstOrDefault().CheckAreaYcOffsetKind;
                                if (controlDataItemCheckAreaYcOffsetViewModel.Values.Any(checkAreaYcOffsetDataViewModel => checkAreaYcOffsetDataViewModel.CheckAreaYcOffsetKind.Equals(check)))
                                {
                                    item.ItemDetails = controlDataItemCheckAreaYcOffsetViewModel;
                                    // This break leaves the foreach loop, not the switch. The
                                    // handler call after the loop still runs.
                                    break;
                                }
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                    }

                    // Ends the check-area case after the braced block.
                    break;
                case DrawingAttributeKind.GlobalControlData:
                    // Delete is tested before default, so a value implementing both gets the
                    // delete header. A value of neither type leaves the header as it was. This
                    // case never sets details.
                    if (dataValue is IDrawingAttributeDelete)
                    {
                        item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.DeleteColumnValues16, ToolTip = Translation[StringKeys.MainWindow_ButtonTooltip_GlobalDeleteControlData].ToString() };
                    }
                    else if (dataValue is IDrawingAttributeDefault)
                    {
                        item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.CdDrawingAttributeDefaultsAll16, ToolTip = Translation[StringKeys.MainWindow_ButtonTooltip_GlobalDefaultControlData].ToString() };
                    }

                    break;
                case DrawingAttributeKind.GlobalNeedleData:
                    // Global needle data ignores the stored value and only sets the header.
                    item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.DeleteNeedleData16, ToolTip = Translation[StringKeys.MainWindow_ButtonTooltip_GlobalDeleteNeedleData].ToString() };
                    break;
                case DrawingAttributeKind.GlobalDelete:
                    item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.Delete16, ToolTip = Translation[StringKeys.MainWindow_ButtonTooltip_GlobalDelete].ToString() };
                    // Details and header share one object, so the delete icon and tooltip appear
                    // in both places.
                    item.ItemDetails = item.ItemHeader;
                    break;
                case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    // These tooltips are literal English strings and are not looked up through
                    // Translation.
                    item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.TopLayer16, ToolTip = "Finishing Layer" };
                    item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.Eraser16, ToolTip = "Erases Finishing Layer Data" };
                    break;
                case DrawingAttributeKind.PendingFormTransparency:
                    // Shares the finishing-layer header with the case above and differs only in
                    // its details icon and tooltip.
                    item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.TopLayer16, ToolTip = "Finishing Layer" };
                    item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.PendingFormTransparency16, ToolTip = "Makes Shape Data transparent" };
                    break;
                case DrawingAttributeKind.JacquardTableItem:
                    {
                        // Only a Jacquard table reference is handled. Other values leave the row
                        // unchanged.
                        var tableItemRefJacquard = dataValue as ITableItemRefJacquard;
                        if (tableItemRefJacquard == null)
                        {
                            break;
                        }

                        // Compares each Jacquard table row's DataItem with the stored reference.
                        // If none matches, header and details both stay as they were.
                        var jacquardViewModel = patternProjectDataViewModel!.TableJacquardViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefJacquard);
                        if (jacquardViewModel != null)
                        {
                            // The header is built from the matched row's parent view model, using
                            // its icon resource and display name. The row itself is the details.
                            item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = jacquardViewModel.ParentViewModel.IconResource, ToolTip = jacquardViewModel.ParentViewModel.DisplayName };
                            item.ItemDetails = jacquardViewModel;
                        }

                        break;
                    }

                case DrawingAttributeKind.SystemFunction:
                    {
                        // System function follows the control-data pattern. The local named
                        // itemHeader actually holds the details item.
                        var myViewModel = patternProjectDataViewModel!.ControlDataSystemFunctionViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataSystemFunction gsInstance)
                        {
                            var itemHeader = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = itemHeader;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.LockBorderFixation:
                    {
                        // Lock border fixation follows the control-data pattern with its own
                        // repository view model.
                        var myViewModel = patternProjectDataViewModel!.ControlDataLockBorderFixationViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataLockBorderFixation gsInstance)
                        {
                            var itemHeader = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = itemHeader;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                // other version: case DrawingAttributeKind.WarpRotationKind: (its rotations Rotation0 ... RotationCrossover are another version's; WarpRotationKind here holds NoRotation, RearSide*, FrontSide*)
                    // if (dataValue is WarpRotationKind warpRotationKind)
                    // {
                        // // Rotations outside the listed values map to the default symbol id. The
                        // // lookup may then find no symbol, and the details keep their previous
                        // // value.
                        // var warpSymbolId = warpRotationKind switch
                        // {
                            // WarpRotationKind.Rotation0 => SymbolId.ZoomFlexibility,
                            // WarpRotationKind.Rotation90 => SymbolId.IconWarpRotation90,
                            // WarpRotationKind.Rotation180 => SymbolId.IconWarpRotation180,
                            // WarpRotationKind.Rotation270 => SymbolId.IconWarpRotation270,
                            // WarpRotationKind.RotationCrossover => SymbolId.IconWarpRotationCrossOver,
                            // _ => default
                        // };
                        // var svm = Factory.GetSymbolViewModel();
                        // var warpSymbol = svm.Items.FirstOrDefault(itm => itm.Value == warpSymbolId);
                        // if (warpSymbol != null)
                        // {
                            // item.ItemDetails = warpSymbol;
                        // }

                        // item.ItemHeader = svm;
                    // }

                    // break;
                case DrawingAttributeKind.WarpCamElementFront:
                    {
                        // Warp cam element front follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataWarpCamElementFrontViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataWarpCamElementFront gsInstance)
                        {
                            var itemHeader = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = itemHeader;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.WarpCamElementRear:
                    {
                        // Warp cam element rear mirrors the front case with the rear repository
                        // and interface.
                        var myViewModel = patternProjectDataViewModel!.ControlDataWarpCamElementRearViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataWarpCamElementRear gsInstance)
                        {
                            var itemHeader = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = itemHeader;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.SeparateKnitAndTransfer:
                    {
                        // Separate knit and transfer follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataSeparateKnitAndTransferViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataSeparateKnitAndTransfer gsInstance)
                        {
                            var itemHeader = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = itemHeader;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Fournisseur:
                    {
                        // Fournisseur uses the fournisseur index table for the lookup and the
                        // handler. Its header is the Fournisseur raster-image kind entry.
                        var myViewModel = patternProjectDataViewModel!.TableFournisseurIndexViewModel;
                        item.ItemHeader = RasterImageControlDataKindViewModel.GetItem(RasterImageControlDataKind.Fournisseur);
                        // A table reference selects its row. Failing that, Fournisseur control
                        // data becomes an item of the additional Fournisseur repository. A
                        // sequence or any other value leaves the details unchanged.
                        var tableItemRefBase = dataValue as ITableItemRefFournisseurIndex;
                        if (tableItemRefBase != null)
                        {
                            // No matching index row gives null details.
                            var gsTableItem = myViewModel.Items.FirstOrDefault(a => a.DataItem == tableItemRefBase);
                            item.ItemDetails = gsTableItem;
                        }
                        else
                        {
                            var cdValue = dataValue as IControlDataFournisseur;
                            if (cdValue != null)
                            {
                                // The item is built from the control data's writable form in the
                                // additional repository, not in the index table.
                                var gsItemDetails = patternProjectDataViewModel!.ControlDataFournisseurAdditionalViewModel.CreateNewItem(cdValue.GetWriteable());
                                item.ItemDetails = gsItemDetails;
                            }
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.Ylc:
                    {
                        // YLC follows the control-data pattern.
                        var myViewModel = patternProjectDataViewModel!.ControlDataYlcViewModel;
                        item.ItemHeader = myViewModel;
                        if (dataValue is IControlDataYlc gsInstance)
                        {
                            var itemHeader = myViewModel.CreateNewItem(gsInstance.GetWriteable());
                            item.ItemDetails = itemHeader;
                        }

                        SetItemDetailsDefaultHandler(dataValue, item, myViewModel);
                        break;
                    }

                case DrawingAttributeKind.InsideOutsideForm:
                    {
                        // Only inside/outside-form values are handled. Other values leave the row
                        // unchanged.
                        if (dataValue is not IDrawingAttributeInsideOutsideForm gsOutsideForm)
                        {
                            break;
                        }

                        // The two flags are tested independently. When both are true, the inside
                        // icons are written first and then replaced by the outside icons. When
                        // both are false, the row is left unchanged.
                        if (gsOutsideForm.IsInsideForm)
                        {
                            item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.ShowBigShapeSymbols16, ToolTip = Translation[StringKeys.ShapeAttributeSymbols_ToolWindowTitle].ToString() };
                            item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.InsideForm16, ToolTip = Translation[StringKeys.ShapeAttributeSymbolsControl_InsideFormTooltip].ToString() };
                        }

                        // Without the outside flag the case ends here, keeping whatever the inside
                        // test set.
                        if (!gsOutsideForm.IsOutsideForm)
                        {
                            break;
                        }

                        item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.ShowBigShapeSymbols16, ToolTip = Translation[StringKeys.ShapeAttributeSymbols_ToolWindowTitle].ToString() };
                        item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.OutsideForm16, ToolTip = Translation[StringKeys.ShapeAttributeSymbolsControl_OutsideFormTooltip].ToString() };
                        break;
                    }

                case DrawingAttributeKind.FormBorderColor:
                    {
                        // The border-colour table belongs to the current single pattern. The
                        // null-conditional chain yields null when there is no pattern collection
                        // or current pattern.
                        var colorIndexTable = patternProjectDataViewModel!.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.TableFormBorderColorViewModel;
                        if (colorIndexTable != null)
                        {
                            // The header is only replaced when the table exists. Otherwise it
                            // keeps its previous value.
                            item.ItemHeader = colorIndexTable;
                        }

                        var tableItemRefFormBorderColor = dataValue as ITableItemRefFormBorderColor;
                        // The details are only looked up when both the reference and the table
                        // exist. Otherwise they keep their earlier value.
                        if (tableItemRefFormBorderColor != null && colorIndexTable != null)
                        {
                            var colorIndexTableItem = colorIndexTable.Items.FirstOrDefault(a => a.DataItem == tableItemRefFormBorderColor);
                            item.ItemDetails = colorIndexTableItem;
                        }

                        // The delete flag comes from the ShapeAttribute entry of
                        // GlobalStatus.DrawingAttributes, a different dictionary from the
                        // TableDrawingAttributes read at the top.
                        GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out object? colorIndexDataValue);
                        var gsformNeedleDataValue = colorIndexDataValue as IDrawingAttributeFormNeedleData;
                        // IsDelete is true only when that entry exists, is form needle data and
                        // has DoDelete set. A missing entry gives false.
                        item.IsDelete = gsformNeedleDataValue is { } && gsformNeedleDataValue.DoDelete;
                        // colorIndexTable may be null here and is passed to the handler as it is.
                        SetItemDetailsDefaultHandler(dataValue, item, colorIndexTable);
                        break;
                    }

                case DrawingAttributeKind.FormMark:
                    {
                        // Form marks mirror the border-colour case: the table comes from the
                        // current single pattern and may be null.
                        var formMarksVm = patternProjectDataViewModel!.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.TableFormMarksViewModel;
                        if (formMarksVm != null)
                        {
                            item.ItemHeader = formMarksVm;
                        }

                        var tableItemRefFormMarks = dataValue as ITableItemRefFormMarks;
                        // Both the reference and the table are required before the row is
                        // searched.
                        if (tableItemRefFormMarks != null && formMarksVm != null)
                        {
                            var formMarkItem = formMarksVm.Items.FirstOrDefault(a => a.DataItem == tableItemRefFormMarks);
                            item.ItemDetails = formMarkItem;
                        }

                        // As for border colour, the delete flag is read from the ShapeAttribute
                        // entry of GlobalStatus.DrawingAttributes.
                        GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out object? formMarkDataValue);
                        var needleDataValue = formMarkDataValue as IDrawingAttributeFormNeedleData;
                        // False unless the shape entry is form needle data with DoDelete set.
                        item.IsDelete = needleDataValue is { } && needleDataValue.DoDelete;
                        // formMarksVm may be null and is passed to the handler as it is.
                        SetItemDetailsDefaultHandler(dataValue, item, formMarksVm);
                        break;
                    }

                // other version: case DrawingAttributeKind.TableValue: (no such kind here)
                    // {
                        // item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.PrintTables16, ToolTip = Translation[StringKeys.GlobalStatusTable_ToolTip_TableValue].ToString() };
                        // // The table value is told apart only by its runtime type. The branches are
                        // // tried in order and the first match wins; an unrecognised type falls
                        // // through to the generic table icon at the end.
                        // if (dataValue is DirectionType type)
                        // {
                            // var o2 = type;
                            // var directionTypeViewModel = Factory.GetDirectionTypeViewModel();
                            // var gsDirectionItem = directionTypeViewModel.Items.FirstOrDefault(a => a.DataItem == o2);
                            // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = gsDirectionItem?.IndicatorIconResource, ToolTip = gsDirectionItem?.DisplayText };
                        // }
                        // else
                        // {
                            // if (dataValue is ShapeSideAnchor shapeSideAnchor)
                            // {
                                // var o3 = shapeSideAnchor;
                                // var shapeMarkAlignmentViewModel = Factory.GetShapeMarkAlignmentViewModel();
                                // var gsDirectionItem = shapeMarkAlignmentViewModel.Items.FirstOrDefault(x => x.Value == o3);
                                // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.Dummy16, ToolTip = gsDirectionItem?.DisplayText };
                            // }
                            // else
                            // {
                                // if (dataValue is BindingType bindingType)
                                // {
                                    // var o4 = bindingType;
                                    // string? toolTip;
                                    // string? resourceKeyIcon;
                                    // switch (o4)
                                    // {
                                        // case BindingType.Undefined:
                                            // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                            // break;
                                        // case BindingType.BindingOn:
                                            // resourceKeyIcon = IconResourceKeys.IntarsiaBindingOn16;
                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_LeftBindingOn].ToString();
                                            // break;
                                        // case BindingType.BindingOff:
                                            // resourceKeyIcon = IconResourceKeys.IntarsiaBindingOff16;
                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_LeftBindingOff].ToString();
                                            // break;
                                        // default:
                                            // resourceKeyIcon = string.Empty;
                                            // toolTip = string.Empty;
                                            // break;
                                    // }

                                    // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                // }
                                // else
                                // {
                                    // if (dataValue is BindingDirection bindingDirection)
                                    // {
                                        // var o5 = bindingDirection;
                                        // string? toolTip;
                                        // string? resourceKeyIcon;
                                        // switch (o5)
                                        // {
                                            // case BindingDirection.KnitIn:
                                                // resourceKeyIcon = IconResourceKeys.IntarsiaBindingLeftSideDirectionKnitIn16;
                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_LeftBindingToRight].ToString();
                                                // break;
                                            // case BindingDirection.KnitOut:
                                                // resourceKeyIcon = IconResourceKeys.IntarsiaBindingLeftSideDirectionKnitOut16;
                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_LeftBindingToLeft].ToString();
                                                // break;
                                            // default:
                                                // resourceKeyIcon = string.Empty;
                                                // toolTip = string.Empty;
                                                // break;
                                        // }

                                        // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                    // }
                                    // else
                                    // {
                                        // if (dataValue is ClampKind clampKind)
                                        // {
                                            // var o6 = clampKind;
                                            // var clampKindViewModel = Factory.GetClampKindViewModel();
                                            // var gsDirectionItem = clampKindViewModel.Items.FirstOrDefault(x => x.Value == o6);
                                            // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = gsDirectionItem?.IndicatorIconResource, ToolTip = gsDirectionItem?.DisplayText };
                                        // }
                                        // else
                                        // {
                                            // // Row information dictionaries are told apart by their
                                            // // value type (ushort or short) and by the type of
                                            // // their first key. First throws on an empty
                                            // // dictionary.
                                            // if (dataValue is Dictionary<Enum, ushort?> rowInformations && rowInformations.Keys.First() is ClampRowKind)
                                            // {
                                                // var o8 = rowInformations.Keys.First() as ClampRowKind?;
                                                // var clampRowKindViewModel = Factory.GetClampRowKindViewModel();
                                                // var gsDirectionItem = clampRowKindViewModel.Items.FirstOrDefault(x => x.Value == o8);
                                                // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = gsDirectionItem?.IndicatorIconResource, ToolTip = gsDirectionItem?.DisplayText };
                                            // }
                                            // else
                                            // {
                                                // if (dataValue is ClampOpen clampOpen)
                                                // {
                                                    // string? toolTip;
                                                    // string? resourceKeyIcon;
                                                    // switch (clampOpen)
                                                    // {
                                                        // case ClampOpen.Undefined:
                                                            // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                            // break;
                                                        // case ClampOpen.OpenAfterXRows:
                                                            // resourceKeyIcon = IconResourceKeys.CdClampOpenAfterNPatternRows16;
                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_ClampOpenInXRows].ToString();
                                                            // break;
                                                        // default:
                                                            // resourceKeyIcon = string.Empty;
                                                            // toolTip = string.Empty;
                                                            // break;
                                                    // }

                                                    // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                // }
                                                // else
                                                // {
                                                    // // Border position, row placement, and clamp-open
                                                    // // data all arrive as dictionaries. Only the first
                                                    // // key decides the icon; the row counts held as
                                                    // // values are not shown.
                                                    // if (dataValue is Dictionary<Enum, short?> rowInformationsBorder && rowInformationsBorder.Keys.First() is YcBorderPosInstruction)
                                                    // {
                                                        // var o9 = rowInformationsBorder.Keys.First() as YcBorderPosInstruction?;
                                                        // string? toolTip;
                                                        // string? resourceKeyIcon;
                                                        // switch (o9)
                                                        // {
                                                            // case YcBorderPosInstruction.Stay:
                                                                // resourceKeyIcon = IconResourceKeys.DoNothing16;
                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_DoNothing].ToString();
                                                                // break;
                                                            // case YcBorderPosInstruction.SEN:
                                                                // resourceKeyIcon = IconResourceKeys.ToSenBorder16;
                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_OnSenPos].ToString();
                                                                // break;
                                                            // case YcBorderPosInstruction.WP:
                                                                // resourceKeyIcon = IconResourceKeys.YarnCarrierWaitingPosition16;
                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_OnWPos].ToString();
                                                                // break;
                                                            // case YcBorderPosInstruction.Clamp:
                                                                // resourceKeyIcon = IconResourceKeys.ClampTableHeader16;
                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_ClampPos].ToString();
                                                                // break;
                                                            // default:
                                                                // resourceKeyIcon = string.Empty;
                                                                // toolTip = string.Empty;
                                                                // break;
                                                        // }

                                                        // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                    // }
                                                    // else
                                                    // {
                                                        // if (dataValue is YcInSystem ycInSystem)
                                                        // {
                                                            // string? toolTip;
                                                            // string? resourceKeyIcon;
                                                            // // Knitting system values are tinted with that
                                                            // // system's default color. The automatic value stays
                                                            // // white.
                                                            // var iconColor = Colors.White;
                                                            // switch (ycInSystem)
                                                            // {
                                                                // case YcInSystem.Undefined:
                                                                    // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                                    // break;
                                                                // case YcInSystem.S1:
                                                                    // resourceKeyIcon = IconResourceKeys.ArrowShowSubline9x16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_YcInSystemS1].ToString();
                                                                    // iconColor = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S1];
                                                                    // break;
                                                                // case YcInSystem.S2:
                                                                    // resourceKeyIcon = IconResourceKeys.ArrowShowSubline9x16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_YcInSystemS2].ToString();
                                                                    // iconColor = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S2];
                                                                    // break;
                                                                // case YcInSystem.S3:
                                                                    // resourceKeyIcon = IconResourceKeys.ArrowShowSubline9x16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_YcInSystemS3].ToString();
                                                                    // iconColor = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S3];
                                                                    // break;
                                                                // case YcInSystem.S4:
                                                                    // resourceKeyIcon = IconResourceKeys.ArrowShowSubline9x16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_YcInSystemS4].ToString();
                                                                    // iconColor = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S4];
                                                                    // break;
                                                                // case YcInSystem.S5:
                                                                    // resourceKeyIcon = IconResourceKeys.ArrowShowSubline9x16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_YcInSystemS5].ToString();
                                                                    // iconColor = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S5];
                                                                    // break;
                                                                // case YcInSystem.S6:
                                                                    // resourceKeyIcon = IconResourceKeys.ArrowShowSubline9x16;
                                                                    // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_YcInSystemS6].ToString();
                                                                    // iconColor = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S6];
                                                                    // break;
                                                                // default:
                                                                    // resourceKeyIcon = string.Empty;
                                                                    // toolTip = string.Empty;
                                                                    // break;
                                                            // }

                                                            // // The indicator text repeats the tooltip, so the
                                                            // // translated system name is shown inline as well.
                                                            // item.ItemDetails = new GlobalStatusIndicatorAndTooltip { IndicatorText = toolTip, IndicatorResourceKey = resourceKeyIcon, IndicatorColor = iconColor, ToolTip = toolTip };
                                                        // }
                                                        // else
                                                        // {
                                                            // if (dataValue is SwingYc swingYc)
                                                            // {
                                                                // string? toolTip;
                                                                // string? resourceKeyIcon;
                                                                // switch (swingYc)
                                                                // {
                                                                    // case SwingYc.Undefined:
                                                                        // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                                        // break;
                                                                    // case SwingYc.LeftOrRight:
                                                                        // resourceKeyIcon = IconResourceKeys.YarnCarrierSwivelEnabled16;
                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_SwingYcLeftAndRight].ToString();
                                                                        // break;
                                                                    // case SwingYc.No:
                                                                        // resourceKeyIcon = IconResourceKeys.YarnCarrierNormal16;
                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_SwingYcNot].ToString();
                                                                        // break;
                                                                    // case SwingYc.ToLeft:
                                                                        // resourceKeyIcon = IconResourceKeys.YarnCarrierSwivelToLeft16;
                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_SwingYcLeft].ToString();
                                                                        // break;
                                                                    // case SwingYc.ToRight:
                                                                        // resourceKeyIcon = IconResourceKeys.YarnCarrierSwivelToRight16;
                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_SwingYcRight].ToString();
                                                                        // break;
                                                                    // default:
                                                                        // resourceKeyIcon = string.Empty;
                                                                        // toolTip = string.Empty;
                                                                        // break;
                                                                // }

                                                                // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                            // }
                                                            // else
                                                            // {
                                                                // if (dataValue is FirstKnittingDirection firstKnittingDirection2)
                                                                // {
                                                                    // string? toolTip;
                                                                    // string? resourceKeyIcon;
                                                                    // switch (firstKnittingDirection2)
                                                                    // {
                                                                        // case FirstKnittingDirection.Undefined:
                                                                            // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                                            // break;
                                                                        // case FirstKnittingDirection.KnitInLeft:
                                                                            // resourceKeyIcon = IconResourceKeys.StartDirectionToLeft16;
                                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitInToLeft].ToString();
                                                                            // break;
                                                                        // case FirstKnittingDirection.KnitInRight:
                                                                            // resourceKeyIcon = IconResourceKeys.StartDirectionToRight16;
                                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitInToRight].ToString();
                                                                            // break;
                                                                        // default:
                                                                            // resourceKeyIcon = string.Empty;
                                                                            // toolTip = string.Empty;
                                                                            // break;
                                                                    // }

                                                                    // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                                // }
                                                                // else
                                                                // {
                                                                    // if (dataValue is KnitOutDirection knitOutDirectionkw)
                                                                    // {
                                                                        // string? toolTip;
                                                                        // string? resourceKeyIcon;
                                                                        // switch (knitOutDirectionkw)
                                                                        // {
                                                                            // case KnitOutDirection.Undefined:
                                                                                // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                                                // break;
                                                                            // case KnitOutDirection.Left:
                                                                                // resourceKeyIcon = IconResourceKeys.KnitOutToLeft16;
                                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitOutToLeft].ToString();
                                                                                // break;
                                                                            // case KnitOutDirection.Right:
                                                                                // resourceKeyIcon = IconResourceKeys.KnitOutToRight16;
                                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitOutToRight].ToString();
                                                                                // break;
                                                                            // case KnitOutDirection.OppositeIo:
                                                                                // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitOutToPosition].ToString();
                                                                                // break;
                                                                            // case KnitOutDirection.NoMovement:
                                                                                // resourceKeyIcon = IconResourceKeys.KnitOutNot16;
                                                                                // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_DoNotKnitOut].ToString();
                                                                                // break;
                                                                            // default:
                                                                                // resourceKeyIcon = string.Empty;
                                                                                // toolTip = string.Empty;
                                                                                // break;
                                                                        // }

                                                                        // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                                    // }
                                                                    // else
                                                                    // {
                                                                        // // Weft yarn flags show a fixed "Qs" indicator
                                                                        // // whatever flags are set.
                                                                        // if (dataValue is WeftYarnFlags)
                                                                        // {
                                                                            // item.ItemDetails = new GlobalStatusIndicatorAndTooltip
                                                                            // {
                                                                                // IndicatorText = "Qs",
                                                                                // IndicatorResourceKey = IconResourceKeys.ArrowShowSubline9x16,
                                                                                // IndicatorColor = Colors.White,
                                                                                // ToolTip = "Qs"
                                                                            // };
                                                                        // }
                                                                        // else
                                                                        // {
                                                                            // if (dataValue is Dictionary<Enum, short?> rowInformationsPlacement && rowInformationsPlacement.Keys.First() is KnittingRowPlacement)
                                                                            // {
                                                                                // var o10 = rowInformationsPlacement.Keys.First() as KnittingRowPlacement?;
                                                                                // string? toolTip;
                                                                                // string? resourceKeyIcon;
                                                                                // switch (o10)
                                                                                // {
                                                                                    // case KnittingRowPlacement.Undefined:
                                                                                        // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                                                        // break;
                                                                                    // case KnittingRowPlacement.KnitInExtraRow:
                                                                                        // resourceKeyIcon = IconResourceKeys.KnitInExtraRow16;
                                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitOutPlacementExtraRow].ToString();
                                                                                        // break;
                                                                                    // case KnittingRowPlacement.TechnicalRow:
                                                                                        // resourceKeyIcon = IconResourceKeys.KnitInPatternRowsOffset16;
                                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitInRowPlacementPatternRow].ToString();
                                                                                        // break;
                                                                                    // case KnittingRowPlacement.PatternRow:
                                                                                        // resourceKeyIcon = IconResourceKeys.KnitOutPatternRowsOffset16;
                                                                                        // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_KnitInPlacementTechnicalRow].ToString();
                                                                                        // break;
                                                                                    // default:
                                                                                        // resourceKeyIcon = string.Empty;
                                                                                        // toolTip = string.Empty;
                                                                                        // break;
                                                                                // }

                                                                                // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                                            // }
                                                                            // else
                                                                            // {
                                                                                // if (dataValue is Dictionary<Enum, ushort?> yarnCarrierInformation && yarnCarrierInformation.Keys.First() is ClampOpen)
                                                                                // {
                                                                                    // var o12 = yarnCarrierInformation.Keys.First() as ClampOpen?;
                                                                                    // string? toolTip;
                                                                                    // string? resourceKeyIcon;
                                                                                    // switch (o12)
                                                                                    // {
                                                                                        // case ClampOpen.Undefined:
                                                                                            // resourceKeyIcon = IconResourceKeys.AutomaticValue16;
                                                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_Automatic].ToString();
                                                                                            // break;
                                                                                        // case ClampOpen.OpenAfterXRows:
                                                                                            // resourceKeyIcon = IconResourceKeys.CdClampOpenAfterNPatternRows16;
                                                                                            // toolTip = Translation[StringKeys.YarnCarrierDialog_FPM_ClampOpenInXRows].ToString();
                                                                                            // break;
                                                                                        // default:
                                                                                            // resourceKeyIcon = string.Empty;
                                                                                            // toolTip = string.Empty;
                                                                                            // break;
                                                                                    // }

                                                                                    // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = resourceKeyIcon, ToolTip = toolTip };
                                                                                // }
                                                                                // else
                                                                                // {
                                                                                    // if (dataValue is KnittingElementHelperEnum)
                                                                                    // {
                                                                                        // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.NoTechnicElement16, ToolTip = Translation[StringKeys.YarnCarrierDialog_FPM_NoTechnicElementAssigned].ToString() };
                                                                                    // }
                                                                                    // else
                                                                                    // {
                                                                                        // item.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.PrintTables16, ToolTip = Translation[StringKeys.GlobalStatusTable_ToolTip_TableValue].ToString() };
                                                                                    // }
                                                                                // }
                                                                            // }
                                                                        // }
                                                                    // }
                                                                // }
                                                            // }
                                                        // }
                                                    // }
                                                // }
                                            // }
                                        // }
                                    // }
                                // }
                            // }
                        // }

                        // break;
                    // }

                // other version: case DrawingAttributeKind.FormOpenings: (no such kind here)
                    // {
                        // item.ItemHeader = new GlobalStatusIconResourceKeyAndTooltip { IconResourceKey = IconResourceKeys.RowNumberSubContextRowBar16, ToolTip = Translation[StringKeys.GlobalStatusTable_ToolTip_TableValue].ToString() };

                        // // The value is shown through its ToString text. A null value yields null
                        // // text.
                        // item.ItemDetails = new GlobalStatusIndicatorAndTooltip { IndicatorText = dataValue?.ToString(), IndicatorResourceKey = IconResourceKeys.ArrowShowSubline9x16, IndicatorColor = Colors.White, ToolTip = Translation[StringKeys.GlobalStatusTable_ToolTip_Number].ToString() };
                        // break;
                    // }

                // other version: case DrawingAttributeKind.TopFormPositioning: (no such kind here)
                // other version: case DrawingAttributeKind.FormPositioning: (no such kind here)
                    // // Both positioning kinds leave the row exactly as it was fetched.
                    // break;
                case DrawingAttributeKind.NeedleBedDistance:
                    {
                        // Needle bed distance uses its table view model as header, despite the
                        // local's name.
                        var CarriageSpeedRefKind = patternProjectDataViewModel!.TableNeedleBedDistanceViewModel;
                        item.ItemHeader = CarriageSpeedRefKind;
                        if (dataValue is ITableItemRefNeedleBedDistance cont)
                        {
                            // Unlike the other table kinds, rows are matched by Equals on their
                            // Key against the reference's Key, not by comparing DataItem. No match
                            // gives null details.
                            var result = CarriageSpeedRefKind.Items.FirstOrDefault(a => a.Key.Equals(cont.Key));
                            item.ItemDetails = result;
                        }
                        else
                        {
                            // A sequence of references clears the details. Any other value leaves
                            // them as they were.
                            if (dataValue is IEnumerable<ITableItemRefBase>)
                            {
                                item.ItemDetails = null;
                            }
                        }
                        // The needle bed distance table view model is passed to the handler for
                        // every value shape.
                        SetItemDetailsDefaultHandler(dataValue, item, CarriageSpeedRefKind);
                        break;
                    }
            }
        }
        
        #endregion
    }

}
