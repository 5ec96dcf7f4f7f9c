/*
 * Applies whatever the global status holds as the current table drawing content to the selected
 * cells of the plating colour grid, and keeps each row's in-global-status marker in step with the
 * global selection. DrawInTable first runs guard checks: no context menu opening with a selection
 * change, F9 or F10 held down, and a continuous or image drawing mode. It then looks up three
 * attribute kinds in turn, and each one that is present writes into the same selected cells. A
 * colour element writes a colour key into one of eight slots. A YPI instruction writes a weft yarn
 * flag. A YPI yarn writes either a weft yarn flag or a YPI key. Which of the eight slots on a row
 * is written depends on the column identification of the cell's column. ResetGlobalStatus and
 * UpdateGlobalStatus set the in-global-status flag on the rows in InternalItems.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Phx.Components.Business;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory.Base.Table.TableItem;
    using Phx.Components.UI.BasicControls.Controls.DataGrid;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using Phx.Components.UI.BasicControls.Data;
    using Phx.Components.UI.BasicControls.Extentions;
    using Phx.Components.UI.ConstantsResources.Frames;
    using Phx.Components.BasicControls.Xaml;
    using Phx.Components.UI.VmControls.Common.NewColorSelection;
    using Phx.Components.UI.VmControls.Common.Tables.Base;

    public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        /// <summary>
        /// The three attribute lookups below are independent blocks, not alternatives, so one call
        /// can write several things into the same cell. For example, if both a colour element and a
        /// YPI instruction are stored, a Color2 cell gets Color2Key and WeftYarnFlags2 set in the
        /// same pass. Nothing is written when there are no selected cells.
        /// </summary>
        internal void DrawInTable()
        {
            // Returns without drawing while the grid reports a context menu opening together with
            // a selection change. A null CurrentDataGrid does not stop drawing; only a grid that
            // reports this state does.
            if (CurrentDataGrid != null && CurrentDataGrid.IsOpeningContextMenuAndSelectionChanged == true)
            {
                return;
            }

            // Drawing proceeds only while F9 or F10 is physically down. This is read from the live
            // keyboard state when the method runs, not from an event argument. With neither key
            // held, selected cells stay unchanged even if every other condition holds.
            if (Keyboard.IsKeyDown(Key.F9 ) == false && Keyboard.IsKeyDown(Key.F10) == false)
            {
                return;
            }

            // Only the DrawContinuously and Image modes go on. Any other
            // TableSpecificDrawingAttribute value returns here, before any attribute is looked up,
            // so no colour, flag or YPI key is written.
            if (GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.DrawContinuously &&
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.Image)
            {
                return;
            }

            // Colour path: the stored value is used only if it is an ITableItemRefColor. Any other
            // type, or a missing entry, skips this block and falls through to the YPI checks.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.ColorElement, out var drawingContentColorElement))
            {

                if (drawingContentColorElement is ITableItemRefColor color)
                {

                    // Each selected cell is handled on its own. A cell whose column has no
                    // property wrapper, or whose row item is not a
                    // TableItemPlatingColorWrapperViewModel, is skipped without affecting the
                    // others.
                    foreach (var item in SelectedDataGridCells)
                    {

                        // The wrapper carries the ColumnIdentification that later picks which of
                        // the eight colour slots on the row is written.
                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(item.Column);
                        if (columnPropertyWrapper != null)
                        {
                            // The row item is the wrapper view model. The values are written on
                            // its inner ItemViewModel, not on the wrapper itself.
                            var itemViewModel = item.Item as TableItemPlatingColorWrapperViewModel;
                            if (itemViewModel != null)
                            {
                                // Starts as false, so a colour is written only when the switch
                                // below finds a matching Show flag on ColorSelectionViewModel that
                                // is true. For example, a YarnColor element with ShowYarnColor
                                // false leaves every selected cell untouched.
                                var canDrawColor = false;

                                switch (color.ColorType)
                                {
                                    case TableColorTypes.None:
                                        canDrawColor = this.ColorSelectionViewModel.ShowEmptyColor;
                                        break;

                                    case TableColorTypes.YarnColor:
                                        canDrawColor = this.ColorSelectionViewModel.ShowYarnColor;
                                        break;

                                    case TableColorTypes.YarnCarrierColor:
                                        canDrawColor = this.ColorSelectionViewModel.ShowYarnCarrierColor;
                                        break;

                                    case TableColorTypes.MagazinColor :
                                        canDrawColor = this.ColorSelectionViewModel.ShowMagazineColor;
                                        break;

                                    case TableColorTypes.PlatingYarnCarrierColor:
                                        canDrawColor = this.ColorSelectionViewModel.ShowPlatingYarnCarrierColor;
                                        break;

                                    case TableColorTypes.TechnicalColor:
                                        canDrawColor = this.ColorSelectionViewModel.ShowTechnicalColor;
                                        break;

                                    case TableColorTypes.PlatingColor:
                                        canDrawColor = this.ColorSelectionViewModel.ShowPlatingColor;
                                        break;

                                    case TableColorTypes.MultiSystemColor:
                                        canDrawColor = ColorSelectionViewModel.ShowMultiSystemColor;
                                        break;

                                    case TableColorTypes.MultiSystemYarnCarrierColor:
                                        canDrawColor = ColorSelectionViewModel.ShowMultiSystemYarnCarrierColor;
                                        break;

                                    // Logo, PlushCutColor, PlushLoopColor and SinkerMarkColor,
                                    // like any value not listed, leave canDrawColor false. These
                                    // colour types are therefore never written into this table.
                                    case TableColorTypes.Logo:
                                        break;

                                    case TableColorTypes.PlushCutColor:
                                        break;

                                    case TableColorTypes.PlushLoopColor:
                                        break;

                                    case TableColorTypes.SinkerMarkColor:
                                        break;

                                    default:
                                        break;
                                }

                                // The column decides the slot: a cell in the Color3 column gets
                                // color.Key in Color3Key, and the other seven keys on that row
                                // stay as they were.
                                if (canDrawColor == true)
                                {
                                    // ColumnIdentification is cast to PlatingColorColumns. A value
                                    // that is not Color1 through Color8 reaches the default branch
                                    // and leaves the row unchanged.
                                    switch ((PlatingColorColumns)columnPropertyWrapper.ColumnIdentification)
                                    {
                                        case PlatingColorColumns.Color1:
                                            itemViewModel.ItemViewModel.Color1Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color2:
                                            itemViewModel.ItemViewModel.Color2Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color3:
                                            itemViewModel.ItemViewModel.Color3Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color4:
                                            itemViewModel.ItemViewModel.Color4Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color5:
                                            itemViewModel.ItemViewModel.Color5Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color6:
                                            itemViewModel.ItemViewModel.Color6Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color7:
                                            itemViewModel.ItemViewModel.Color7Key = color.Key;
                                            break;
                                        case PlatingColorColumns.Color8:
                                            itemViewModel.ItemViewModel.Color8Key = color.Key;
                                            break;
                                        // Cells in any column other than Color1 to Color8 are
                                        // ignored here, even when the colour itself may be drawn.
                                        default:
                                            break;
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // YPI instruction path: only the type of the stored value is checked and the value
            // itself is not read. Any WeftYarnFlags stored here causes FromInstruction to be
            // written; a stored ThroughFront, for instance, still yields FromInstruction in the
            // cell.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.YpiInstruction, out var drawingContentWeftYarnFlags))
            {

                if (drawingContentWeftYarnFlags is WeftYarnFlags)
                {

                    // Same cell filtering as the colour path: cells lacking a column wrapper or a
                    // plating colour row view model are skipped.
                    foreach (var item in SelectedDataGridCells)
                    {

                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(item.Column);
                        if (columnPropertyWrapper != null)
                        {
                            var itemViewModel = item.Item as TableItemPlatingColorWrapperViewModel;
                            if (itemViewModel != null)
                            {

                                // Column ColorN sets WeftYarnFlagsN on the row. For example, a
                                // Color6 cell gets WeftYarnFlags6 set to FromInstruction. Other
                                // column identifications change nothing.
                                switch ((PlatingColorColumns)columnPropertyWrapper.ColumnIdentification)
                                {
                                    case PlatingColorColumns.Color1:
                                        itemViewModel.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color2:
                                        itemViewModel.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color3:
                                        itemViewModel.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color4:
                                        itemViewModel.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color5:
                                        itemViewModel.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color6:
                                        itemViewModel.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color7:
                                        itemViewModel.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.FromInstruction;
                                        break;
                                    case PlatingColorColumns.Color8:
                                        itemViewModel.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.FromInstruction;
                                        break;

                                    // Columns outside Color1 to Color8 are left untouched.
                                    default:
                                        break;
                                }


                            }
                        }
                    }
                }
            }


            // The YPI yarn entry can hold two shapes. An IControlDataYpi is turned into a weft
            // yarn flag. Otherwise an ITableItemRefYpi has its key written into a YPI key slot.
            // IControlDataYpi is tested first, so an object implementing both only takes the flag
            // path.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.YpiYarn, out var drawingContentYpiYarn))
            {

                if (drawingContentYpiYarn is IControlDataYpi ypi)
                {

                    // Selected cells are filtered the same way as in the earlier blocks before a
                    // flag is chosen.
                    foreach (var item in SelectedDataGridCells)
                    {

                        var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(item.Column);
                        if (columnPropertyWrapper != null)
                        {
                            var itemViewModel = item.Item as TableItemPlatingColorWrapperViewModel;
                            if (itemViewModel != null)
                            {

                                // Each column uses the same mapping into its own WeftYarnFlagsN:
                                // Front to ThroughFront, Both to ThroughBoth, UseAll to
                                // ThroughAll, Rear to ThroughRear, and Center to ThroughCenter.
                                // Any other YpiInstruction value leaves that flag as it was.
                                switch ((PlatingColorColumns)columnPropertyWrapper.ColumnIdentification)
                                {
                                    case PlatingColorColumns.Color1:

                                        // Example: a Color1 cell with ypi.YpiInstruction equal to
                                        // Front ends with WeftYarnFlags1 = ThroughFront. The
                                        // remaining branches are tried only if this test fails.
                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags1 = WeftYarnFlags.ThroughCenter;
                                        }

                                        break;
                                    // Same instruction-to-flag mapping as Color1, written into
                                    // WeftYarnFlags2.
                                    case PlatingColorColumns.Color2:

                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags2 = WeftYarnFlags.ThroughCenter;
                                        }


                                        break;
                                    // Same mapping, into WeftYarnFlags3.
                                    case PlatingColorColumns.Color3:

                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags3 = WeftYarnFlags.ThroughCenter;
                                        }


                                        break;
                                    // Same mapping, into WeftYarnFlags4.
                                    case PlatingColorColumns.Color4:


                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags4 = WeftYarnFlags.ThroughCenter;
                                        }


                                        break;
                                    // Same mapping, into WeftYarnFlags5. A Rear instruction here,
                                    // for example, gives WeftYarnFlags5 = ThroughRear.
                                    case PlatingColorColumns.Color5:


                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags5 = WeftYarnFlags.ThroughCenter;
                                        }

                                        break;
                                    // Same mapping, into WeftYarnFlags6.
                                    case PlatingColorColumns.Color6:


                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags6 = WeftYarnFlags.ThroughCenter;
                                        }

                                        break;
                                    // Same mapping, into WeftYarnFlags7.
                                    case PlatingColorColumns.Color7:

                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags7 = WeftYarnFlags.ThroughCenter;
                                        }

                                        break;
                                    // Same mapping, into WeftYarnFlags8. This is the last column
                                    // slot the switch handles.
                                    case PlatingColorColumns.Color8:

                                        if (ypi.YpiInstruction == YpiInstructionKind.Front)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.ThroughFront;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Both)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.ThroughBoth;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.UseAll)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.ThroughAll;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Rear)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.ThroughRear;
                                        }
                                        else if (ypi.YpiInstruction == YpiInstructionKind.Center)
                                        {
                                            itemViewModel.ItemViewModel.WeftYarnFlags8 = WeftYarnFlags.ThroughCenter;
                                        }

                                        break;

                                    // A cell outside the eight colour columns gets no flag,
                                    // whatever the instruction.
                                    default:
                                        break;
                                }


                            }
                        }
                    }
                }
                else
                {

                    // Fallback reference path, reached only when the YPI yarn value is not an
                    // IControlDataYpi. If it is not an ITableItemRefYpi either, nothing is
                    // written.
                    if (drawingContentYpiYarn is ITableItemRefYpi ypiTableItemRefYpi)
                    {

                        foreach (var item in SelectedDataGridCells)
                        {

                            var columnPropertyWrapper = DataGridHelper.GetColumnPropertyWrapper(item.Column);
                            if (columnPropertyWrapper != null)
                            {

                                var itemViewModel = item.Item as TableItemPlatingColorWrapperViewModel;
                                if (itemViewModel != null)
                                {

                                    // Column ColorN receives the YPI reference key in YpiNKey. For
                                    // example, a Color4 cell sets Ypi4Key. The row's weft yarn
                                    // flags and colour keys are not changed on this path.
                                    switch ((PlatingColorColumns)columnPropertyWrapper.ColumnIdentification)
                                    {
                                        case PlatingColorColumns.Color1:
                                            itemViewModel.ItemViewModel.Ypi1Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color2:
                                            itemViewModel.ItemViewModel.Ypi2Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color3:
                                            itemViewModel.ItemViewModel.Ypi3Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color4:
                                            itemViewModel.ItemViewModel.Ypi4Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color5:
                                            itemViewModel.ItemViewModel.Ypi5Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color6:
                                            itemViewModel.ItemViewModel.Ypi6Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color7:
                                            itemViewModel.ItemViewModel.Ypi7Key = ypiTableItemRefYpi.Key;
                                            break;
                                        case PlatingColorColumns.Color8:
                                            itemViewModel.ItemViewModel.Ypi8Key = ypiTableItemRefYpi.Key;
                                            break;
                                        // Columns other than Color1 to Color8 keep their YPI keys.
                                        default:
                                            break;
                                    }


                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Clears the in-global-status marker on every item in InternalItems. Unlike the
        /// single-argument UpdateGlobalStatus, it does not skip items whose ItemViewModel is null.
        /// </summary>
        protected override void ResetGlobalStatus()
        {

            foreach (var tableItem in InternalItems)
            {
                tableItem.SetIsInGlobalStatus(false);
            }

        }

        /// <summary>
        /// The body is empty, so a call with separate front and rear content leaves all row markers
        /// as they are. Only the single-argument overload below changes them.
        /// </summary>
        protected override void UpdateGlobalStatus(ITableItemRefColor globalStatusContentFront, ITableItemRefColor globalStatusContentRear)
        {


        }

        /// <summary>
        /// Sets each row's marker from a key comparison with the front content: true on a match,
        /// false otherwise. For example, with row keys A, B and C and a front key of B, only the
        /// second row is marked. Rows whose ItemViewModel is null are skipped and keep their
        /// previous marker. Because globalStatusContentFront.Key is read for each row that has a
        /// view model, the argument must be non-null whenever such a row exists.
        /// </summary>
        protected override void UpdateGlobalStatus(ITableItemRefColor globalStatusContentFront)
        {
            foreach (var tableItem in InternalItems)
            {
                if (tableItem.ItemViewModel != null)
                {

                    // The comparison uses Equals on the row's DataItem key against the front key.
                    // A match therefore depends on the key type's equality, not on the two being
                    // the same reference.
                    var isInGlobalStatus = tableItem.ItemViewModel.DataItem.Key.Equals(globalStatusContentFront.Key);
                    tableItem.SetIsInGlobalStatus(isInGlobalStatus);
                }
            }

        }
    }
}
