/*
 * Applies the drawing values kept in GlobalStatus.TableDrawingAttributes to the selected cells of
 * the color parameter table when the user draws with Alt held. DrawInTable first copies the
 * selection into the global status. It then gives up on a context-menu selection change, a missing
 * Alt key, or attributes claimed by another table. After that it looks up three independent
 * entries (a knitting element, an enum-like value and a number) and, for each selected cell, picks
 * the target field by the column's ColorParameterColumns identification. Writes that touch knit-in
 * or knit-out are followed by StartKnitInOutCalculation on this view model.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Communication.Provide;
using Phx.Components.Business.Communication.Request;
using Phx.Components.Data;
using Phx.Components.Data.Common.EventArgsDataInterfaces;
using Phx.Components.Data.CPSDataInterfaces;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Abstracts.Commands;
using Phx.Components.UI.BasicControls.Controls.CheckableComboBox;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ItemPropertyPair;
using Phx.Components.UI.BasicControls.Controls.IntUpDown;
using Phx.Components.UI.BasicControls.Controls.WindowProxy.ViewModel;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.GuidesRepository;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Library.Foundation.Extensions;

using Action = System.Action;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    #region ...Class TableColorParameterControlViewModel...

    /// <summary> Class TableColorParameterControlViewModel </summary>
    public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        #region private methods

        #region ..., method DrawInTable

        /// <summary>fills the selected cells with the knitting element or value chosen for drawing while the Alt key is held</summary>
        internal void DrawInTable()
        {
            // While a new row is being added, the selection is not copied into the global status,
            // so the pending row does not overwrite the status.
            if (!ListCollectionView.IsAddingNew)
            {
                // This runs ahead of every guard below, so a click or selection change without
                // Alt, or during a context-menu change, still pushes the selection into the global
                // status; only the drawing itself is gated.
                SetSelectionInGlobalStatus();
            }

            // A right-click that changes the selection while the context menu opens must not draw
            // into the newly selected cells.
            if (CurrentDataGrid != null && CurrentDataGrid.IsOpeningContextMenuAndSelectionChanged)
            {
                // Returning here ends the method before any drawing attribute is read, so none of
                // the three value blocks run for this selection change.
                return;
            }

            // Drawing happens only while Alt is held down; a plain click or selection change just
            // selects cells and leaves their values as they are.
            if (!(Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
            {
                // Keyboard.IsKeyDown reads the key state at the moment this method runs, and
                // either Alt key counts; without one the method ends with the selection already
                // stored but no cell changed.
                return;
            }

            // Drawing attributes set up for another table are ignored; None is accepted because it
            // means no table claimed the attributes.
            if (GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.TableColorParameter && GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.None)
            {
                // Example: if the attributes were set up for a different table, the method returns
                // here and no element, enum or number value is written, even when a selected
                // column would accept it.
                return;
            }

            // When no knitting-element entry exists, the whole block is skipped and the method
            // goes straight on to the enum values; the out variable is used only inside this
            // block.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var knittingElementDrawingValue))
            {
                // An entry under this key that is not an IDrawingAttributeKnittingElement is
                // ignored without error, and every selected cell stays as it is.
                if (knittingElementDrawingValue is IDrawingAttribute.IDrawingAttributeKnittingElement knittingElementDrawingAttribute)
                {
                    // Every selected cell is visited, across rows and columns. A selection
                    // spanning several columns receives the element only in the columns whose
                    // branch below matches, and all other cells keep their values.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        // The grid column is mapped to its property wrapper. Its
                        // ColumnIdentification, cast to ColorParameterColumns, decides which
                        // branch of the chain below handles this cell, and at most one branch
                        // matches per cell.
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        // The cast is repeated in every else-if, so each cell is compared against
                        // the columns in this fixed order until one matches. A column listed
                        // nowhere falls through, and the cell is left unchanged.
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInKnittingElement)
                        {
                            // Only rows backed by a TableItemColorParameterWrapperViewModel are
                            // written. Any other row item, such as the grid's new-item
                            // placeholder, is passed over, and the same test guards every branch
                            // in this method.
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Only PartElement modules may be drawn into the knit-in element
                                // column; for any other subtype this cell is left unchanged and
                                // the loop moves on to the next selected cell.
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.PartElement (other version) */)
                                {
                                    continue;
                                }

                                // A module whose 16-byte key equals KeKey16.Empty is referenced by
                                // its Id instead, so the cell always gets a usable reference; the
                                // same choice repeats for every element column below.
                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);

                                viewModel.ItemViewModel.KnitInViewModel.KnittingElement = unionKey;

                                // The repetition is updated right after the element changes, so it
                                // reflects the new element before the recalculation is started.
                                viewModel.UpdateKnitInRepetition();
                                
                                // The calculation is started once for every matching cell, so
                                // selecting n cells starts it n times.
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Unlike the other columns, the key is built before the subtype
                                // check; when the module is not a Section the built value is
                                // simply discarded by the continue.
                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);
                                
                                // Knit-out only accepts Section modules, while knit-in accepts
                                // only PartElement modules; a cell whose column does not match the
                                // drawn element's kind is skipped, not cleared.
                                if (!(false /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType == ModuleSubTypes.Section (other version) */))
                                {
                                    continue;
                                }

                                viewModel.ItemViewModel.KnitOutViewModel.KnittingElement = unionKey;
                                
                                viewModel.UpdateKnitOutRepetition();
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingLeftBindingKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Intarsia binding columns accept only Intarsia modules, and a
                                // mismatching cell is skipped.
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.Intarsia (other version) */)
                                {
                                    continue;
                                }

                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);

                                // Intarsia and border element changes do not start the
                                // knit-in/knit-out calculation; only knit-in and knit-out fields
                                // do.
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingElement = unionKey;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingRightBindingKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.Intarsia (other version) */)
                                {
                                    continue;
                                }

                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);
                                
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingElement = unionKey;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingLeftCorrectionKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Left and right correction columns accept only FunctionalRows
                                // modules.
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.FunctionalRows (other version) */)
                                {
                                    continue;
                                }

                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);

                                viewModel.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingElement = unionKey;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingRightCorrectionKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.FunctionalRows (other version) */)
                                {
                                    continue;
                                }

                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);
                                
                                viewModel.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingElement = unionKey;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingMultiGaugeKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // The multi-gauge element column accepts only MultiGauge modules.
                                if (knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.MultiGauge)
                                {
                                    // A module of any other subtype skips only this cell. The loop
                                    // still visits the rest of the selection, so other cells in
                                    // the same drag may still be filled.
                                    continue;
                                }
                                
                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);

                                viewModel.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingElement = unionKey;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInBindingOrKnotAtColorFieldBeginKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // The begin column accepts a Binding or a KnotBegin module;
                                // KnotEnd belongs only to the end column below.
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.Binding (other version) */
                                    && true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.KnotBegin (other version) */)
                                {
                                    continue;
                                }
                                
                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);
                                
                                viewModel.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement = unionKey;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutBindingOrKnotAtColorFieldEndKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // The end column accepts a Binding or a KnotEnd module.
                                if (true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.Binding (other version) */
                                    && true /* knittingElementDrawingAttribute.ModuleRegionHost.Module.ModuleSubType != ModuleSubTypes.KnotEnd (other version) */)
                                {
                                    continue;
                                }

                                var unionKey = knittingElementDrawingAttribute.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key
                                    ? new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Key)
                                    : new UnionKeKeyOrId(knittingElementDrawingAttribute.ModuleRegionHost.Module.Id);
                                
                                viewModel.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement = unionKey;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }
            }

            // This block runs independently of the knitting-element block above, so when both
            // attributes are present in the global status, both are applied to the same selection
            // in turn.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.TableEnumValues, out var valueEnumOrShort))
            {
                // A KnittingElementHelperEnum value means "no element": every element column in
                // the selection is reset to the default UnionKeKeyOrId, whatever the enum value
                // actually is.
                if (valueEnumOrShort is KnittingElementHelperEnum enumValue)
                {
                    // This loop mirrors the element branches above column by column, but it writes
                    // default(UnionKeKeyOrId) with no module-subtype check, so clearing works in
                    // every element column of the selection.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        // Columns are resolved and tested in the same order as in the drawing
                        // loop; a new element column needs a branch in both loops to be both
                        // drawable and clearable.
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Knit-in and knit-out are cleared through the wrapper's own
                                // properties, while the element columns drawn above go through
                                // ItemViewModel directly.
                                viewModel.KnitInKnittingElement = default(UnionKeKeyOrId);

                                // The repetition is refreshed after the element is cleared, so it
                                // is computed from the empty reference rather than from the
                                // element the cell held before.
                                viewModel.UpdateKnitInRepetition();

                                // Each cleared knit-in cell starts the calculation again, so
                                // clearing three knit-in cells starts it three times.
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.KnitOutKnittingElement = default(UnionKeKeyOrId);
                                
                                // Same order as for knit-in: clear the element through the
                                // wrapper, refresh the knit-out repetition, then start the
                                // calculation.
                                viewModel.UpdateKnitOutRepetition();
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingLeftBindingKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // The intarsia binding and border processing element columns are
                                // cleared through ItemViewModel with no repetition update and no
                                // calculation, so only the stored reference changes.
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingElement = default(UnionKeKeyOrId);
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingRightBindingKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingElement = default(UnionKeKeyOrId);
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingLeftCorrectionKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingElement = default(UnionKeKeyOrId);
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingRightCorrectionKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingElement = default(UnionKeKeyOrId);
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingMultiGaugeKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingElement = default(UnionKeKeyOrId);
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInBindingOrKnotAtColorFieldBeginKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Clearing the begin binding or knot element starts the
                                // calculation but refreshes no repetition; only the main knit-in
                                // and knit-out element columns update a repetition.
                                viewModel.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement = default(UnionKeKeyOrId);
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutBindingOrKnotAtColorFieldEndKnittingElement)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement = default(UnionKeKeyOrId);
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is BindingType bindingType)
                {
                    // BindingType, BindingDirection and ClampKind each fill only their own
                    // columns. Because these branches form an else-if chain on the value's runtime
                    // type, at most one of them runs per call.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        // A BindingType value is written only into the left and right intarsia
                        // binding type columns; cells of every other column in the selection are
                        // ignored.
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingLeftBindingType)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // The same BindingType is written on both sides when a selection
                                // covers both the left and right binding type columns.
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.LeftBindingType = bindingType;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingRightBindingType)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.RightBindingType = bindingType;
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is BindingDirection bindingDirection)
                {
                    // Example: with a BindingDirection value and a selection over the left
                    // direction column and a clamp column, only the left direction cells change
                    // and the clamp cells are not touched.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingLeftBindingDirection)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.LeftBindingDirection = bindingDirection;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.IntarsiaBindingRightBindingDirection)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.IntarsiaBindingViewModel.RightBindingDirection = bindingDirection;
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is ClampKind clampKind)
                {
                    // A ClampKind value fills only the ClampKind column; the row and open parts of
                    // the clamp arrive as dictionaries in the branches below.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.ClampKind)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Setting Kind leaves RowKind, RowOffset, Open and OpenRowOffset
                                // unchanged, since those are drawn separately.
                                viewModel.ItemViewModel.ClampViewModel.Kind = clampKind;
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is Dictionary<Enum, ushort?> dictionaryUshort)
                {
                    // The key's runtime type decides which column it belongs to; the same first
                    // key is tested again below as ClampOpen, so only one of the two branches can
                    // match.
                    var dictionaryWithKeyUshort = dictionaryUshort.Keys.First();
                    // Keys.First needs at least one entry, so an empty dictionary makes it throw
                    // InvalidOperationException. Example: a single pair whose key is a
                    // ClampRowKind and whose value is 3 sets that row kind and a RowOffset of 3 in
                    // every selected ClampRowKind cell.
                    if (dictionaryWithKeyUshort is ClampRowKind clampRowKind)
                    {
                        foreach (var dataGridCellInfo in SelectedDataGridCells)
                        {
                            var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                            // Only ClampRowKind cells take the pair; cells of other clamp columns
                            // in the selection, such as ClampKind or ClampOpen, are not changed by
                            // this branch.
                            if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.ClampRowKind)
                            {
                                if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                                {
                                    // Keys.First and Values.First enumerate the same Dictionary in
                                    // the same order, so the kind and offset written here come
                                    // from one entry even when the dictionary holds several.
                                    viewModel.ItemViewModel.ClampViewModel.RowKind = clampRowKind;
                                    // The offset is copied together with the kind, so a null value
                                    // in the pair also clears the row offset.
                                    viewModel.ItemViewModel.ClampViewModel.RowOffset = dictionaryUshort.Values.First();
                                }
                            }
                        }
                    }

                    // This reads the same first key a second time; it differs from the one above
                    // only in the type it is matched against.
                    var dictionaryWithKeyUshortClampOpen = dictionaryUshort.Keys.First();
                    // Example: a pair with a ClampOpen key and a null value sets Open in each
                    // selected ClampOpen cell and clears its OpenRowOffset, while ClampRowKind
                    // cells in the same selection are left alone.
                    if (dictionaryWithKeyUshortClampOpen is ClampOpen clampOpen)
                    {
                        foreach (var dataGridCellInfo in SelectedDataGridCells)
                        {
                            var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                            if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.ClampOpen)
                            {
                                if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                                {
                                    viewModel.ItemViewModel.ClampViewModel.Open = clampOpen;
                                    viewModel.ItemViewModel.ClampViewModel.OpenRowOffset = dictionaryUshort.Values.First();
                                }
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is Dictionary<Enum, short?> dictionaryShort)
                {
                    // As with the ushort dictionary, an empty dictionary makes First throw before
                    // any cell is visited.
                    var dictionaryWithKeyShort = dictionaryShort.Keys.First();
                    // Only YcBorderPosInstruction keys are handled here; a short-valued dictionary
                    // whose key is a KnittingRowPlacement is dealt with further down.
                    if (dictionaryWithKeyShort is YcBorderPosInstruction borderPosInstruction)
                    {
                        // Example: a pair of a YcBorderPosInstruction and -4 writes both into each
                        // selected AdditionalYcBorderPosInstruction cell. Cells of any other
                        // column, including the row placement columns, are skipped.
                        foreach (var dataGridCellInfo in SelectedDataGridCells)
                        {
                            var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                            if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.AdditionalYcBorderPosInstruction)
                            {
                                if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                                {
                                    viewModel.ItemViewModel.AdditionalParameter.YcBorderPosInstruction = borderPosInstruction;
                                    // The needle offset is copied together with the instruction,
                                    // so the two values always come from the same pair.
                                    viewModel.ItemViewModel.AdditionalParameter.YcBorderPosNeedleOffset = dictionaryShort.Values.First();
                                }
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is YcInSystem ycInSystem)
                {
                    // YcInSystem, SwingYc and FirstKnittingDirection each fill exactly one column;
                    // of these, only the first knitting direction also starts the knit-in/knit-out
                    // calculation.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.AdditionalYcInSystem)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.AdditionalParameter.YcInSystem = ycInSystem;
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is SwingYc swingYc)
                {
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        // A SwingYc value reaches only the YarnCarrierSwing column and starts no
                        // calculation.
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.YarnCarrierSwing)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.YarnCarrierViewModel.Swing = swingYc;
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is FirstKnittingDirection firstKnittingDirection)
                {
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        // Only the knit-in side has a first knitting direction column, so a
                        // knit-out cell in the selection is not changed.
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInFirstKnittingDirection)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitInViewModel.FirstKnittingDirection = firstKnittingDirection;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }

                // This is a separate if rather than part of the else-if chain, because a
                // Dictionary<Enum, short?> has already been taken by the border-position branch
                // above and could never reach it otherwise. Here the key is tested for
                // KnittingRowPlacement instead.
                if (valueEnumOrShort is Dictionary<Enum, short?> knittingRowPlacement)
                {
                    // The key is read again from the same dictionary. If it is a
                    // YcBorderPosInstruction, the branch above has already written it and the type
                    // test below fails, so nothing is written twice.
                    var dictionaryWithKeyShort = knittingRowPlacement.Keys.First();
                    if (dictionaryWithKeyShort is KnittingRowPlacement rowPlacement)
                    {
                        foreach (var dataGridCellInfo in SelectedDataGridCells)
                        {
                            var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                            // One dictionary serves both the knit-in and the knit-out row
                            // placement columns, so a selection over both writes the same
                            // placement and offset to each side.
                            if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInRowPlacement)
                            {
                                if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                                {
                                    viewModel.ItemViewModel.KnitInViewModel.RowPlacement = rowPlacement;
                                    // With RowVisualOffset the value goes into the visual row
                                    // offset field; every other placement stores it as the
                                    // technical offset. The field that is not chosen keeps its
                                    // previous value.
                                    if (rowPlacement == KnittingRowPlacement.PatternRow)
                                    {
                                        // Example: a pair of PatternRow and -2 sets the knit-in
                                        // RowOffset to -2 and leaves TechnicRowOffset as it was;
                                        // any other placement with -2 sets TechnicRowOffset
                                        // instead.
                                        viewModel.ItemViewModel.KnitInViewModel.RowOffset = knittingRowPlacement.Values.First();
                                    }
                                    else
                                    {
                                        viewModel.ItemViewModel.KnitInViewModel.TechnicRowOffset = knittingRowPlacement.Values.First();
                                    }

                                    // The calculation is started only after both the placement and
                                    // its offset are stored.
                                    this.StartKnitInOutCalculation();
                                }
                            }
                            else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutRowPlacement)
                            {
                                if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                                {
                                    viewModel.ItemViewModel.KnitOutViewModel.RowPlacement = rowPlacement;
                                    // The knit-out side uses the same PatternRow test, but it
                                    // writes the pattern-row offset into VisualRowOffset, whereas
                                    // knit-in uses RowOffset.
                                    if (rowPlacement == KnittingRowPlacement.PatternRow)
                                    {
                                        viewModel.ItemViewModel.KnitOutViewModel.VisualRowOffset = knittingRowPlacement.Values.First();
                                    }
                                    else
                                    {
                                        viewModel.ItemViewModel.KnitOutViewModel.TechnicRowOffset = knittingRowPlacement.Values.First();
                                    }

                                    this.StartKnitInOutCalculation();
                                }
                            }
                        }
                    }
                }
                else if (valueEnumOrShort is KnitOutDirection knitOutDirection)
                {
                    // This else belongs to the separate short-dictionary if, so it is reached for
                    // every value that is not a Dictionary<Enum, short?>, even after an earlier
                    // chain branch has run. A KnitOutDirection value matches only here.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutDirection)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitOutViewModel.Direction = knitOutDirection;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }
            }

            // Numeric columns are told apart by the boxed type of the stored value: a byte fills
            // step, repetition and move-offset columns, a ushort fills count columns, and a short
            // fills knot offsets. A value of any other type, such as an int, matches none of the
            // branches and changes nothing.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.TableNumberValues, out var numberValue))
            {
                // A pattern match on a boxed value needs the exact type, so a byte boxed as some
                // other integer type will not match here.
                if (numberValue is byte byteValue)
                {
                    // Example: a byte 2 drawn over the BorderProcessingStepLeft and
                    // KnitInRepetitionWidth columns sets StepLeft and RepetitionWidth to 2. Only
                    // the knit-in cell starts the calculation; the border step cell does not.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        // The byte branch covers seven columns: the three border steps and, for
                        // each side, the repetition width and the move row offset.
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingStepLeft)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.BorderProcessingViewModel.StepLeft = byteValue;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingStepRight)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.BorderProcessingViewModel.StepRight = byteValue;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.BorderProcessingStepMultiGauge)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // StepMultiGauge is set independently of
                                // MultiGaugeKnittingElement, so drawing a step here does not
                                // depend on a multi-gauge element being present in the row.
                                viewModel.ItemViewModel.BorderProcessingViewModel.StepMultiGauge = byteValue;
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInRepetitionWidth)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                // Each of the four knit-in/knit-out branches starts the
                                // calculation after its write, unlike the three border step
                                // branches above.
                                viewModel.ItemViewModel.KnitInViewModel.RepetitionWidth = byteValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInMoveRowOffset)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitInViewModel.MoveRowOffset = byteValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutRepetitionWidth)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitOutViewModel.RepetitionWidth = byteValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutMoveRowOffset)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitOutViewModel.MoveRowOffset = byteValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }
                else if (numberValue is ushort ushortValue)
                {
                    // A ushort fills only the knit-in minimum column count and the knit-out count
                    // of unused rows, and both start the calculation. Example: ushort 5 over both
                    // columns writes 5 into each and starts the calculation once per cell.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInCountMinColumns)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitInViewModel.CountMinColumns = ushortValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutCountRowsNotUsed)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitOutViewModel.CountRowsNotUsed = ushortValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }
                else if (numberValue is short shortValue)
                {
                    // A short is tested after byte and ushort, so only a value boxed as short
                    // reaches the knot column offsets; a negative offset such as -3 is stored as
                    // is.
                    foreach (var dataGridCellInfo in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(dataGridCellInfo.Column);
                        // Both knot column offset branches write the same short and start the
                        // calculation for each cell written.
                        if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitInKnotColumnOffset)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitInViewModel.KnotColumnOffset = shortValue;
                                
                                this.StartKnitInOutCalculation();
                            }
                        }
                        else if ((ColorParameterColumns)columnPropertyWrapper.ColumnIdentification == ColorParameterColumns.KnitOutKnotColumnOffset)
                        {
                            if (dataGridCellInfo.Item is TableItemColorParameterWrapperViewModel viewModel)
                            {
                                viewModel.ItemViewModel.KnitOutViewModel.KnotColumnOffset = shortValue;
                                
                                // The method ends after this block, so in one call the element,
                                // enum and number blocks together may have written several fields
                                // of the same row.
                                this.StartKnitInOutCalculation();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
