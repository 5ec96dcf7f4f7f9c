/*
 * A per-row delete control for the same placement grid. Its command removes a row only when every
 * cell in it has both shape slots and the thumbnail null. It then moves the later rows up, lowers
 * the row count, recomputes which items are in the first row and asks the parent to refresh. The
 * parent's collection and counters are changed directly.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Extensions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.Dialogs.Shape.AssignKwShapes.Helper
{
    public class DeleteRowItemViewModel : BindingBase
    {
        #region Private Members
        private bool isVisible;
        #endregion

        #region c'tor
        public DeleteRowItemViewModel(int gridRow,  AssignKwShapesDialogViewModel assignKwShapesDialogViewModel)
        {
            // The command's parameter, not GridRow, decides which row is deleted.
            DeleteRowCommand = new ActionRibbonCommand<int>(OnDeleteRowCommandExecute, OnDeleteRowCommandCanExecute);

            AssignKwShapesDialogViewModel = assignKwShapesDialogViewModel;
            GridRow = gridRow;
        }
        #endregion

        #region Binding Properties
        public AssignKwShapesDialogViewModel AssignKwShapesDialogViewModel { get; set; }

        public ActionRibbonCommand<int> DeleteRowCommand { get; set; }

        public int GridRow { get; set; }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                // Change notification is raised on every set, even when the value did not change.
                if (IsVisible != value)
                {
                    isVisible = value;
                }
                OnAutoPropertyChanged();
            }
        }
        #endregion

        #region Command Callback
        /// <summary>
        /// Always executable; any refusal happens inside the execute callback.
        /// </summary>
        private bool OnDeleteRowCommandCanExecute(int rowNumber)
        {
            return true;

        }
        private void OnDeleteRowCommandExecute(int rowNumber)
        {
            // Nothing is removed when the read-only list is empty or only one row is left, so the
            // grid never drops to zero rows.
            if (AssignKwShapesDialogViewModel.FormPiecePlacementReadOnlyItems.Count == 0 || AssignKwShapesDialogViewModel.Rows  == 1)
            {
                return;
            }
            // Copies the collection with ToList before filtering, so later removals do not affect
            // enumeration; each item must have at least two shape slots.
            var deleteRowItemViewModel =
                AssignKwShapesDialogViewModel.FormPiecePlacementItems.ToList().Where(m => m.GridRow == rowNumber).ToList().
                    Where(formPiecePlacementItemViewModel => formPiecePlacementItemViewModel.SingleShapeViewModels[0] == null &&
                                                             formPiecePlacementItemViewModel.SingleShapeViewModels[1] == null &&
                                                             formPiecePlacementItemViewModel.FormPieceThumbnail == null).ToList();

            // A full empty row has one cell per column, so the count must equal Columns; with
            // Columns = 4 and three empty cells, the row is kept.
            if (deleteRowItemViewModel.Count == AssignKwShapesDialogViewModel.Columns)
            {
                foreach (var rowItemViewModel in deleteRowItemViewModel)
                {
                    AssignKwShapesDialogViewModel.FormPiecePlacementItems.Remove(rowItemViewModel);
                }

                // Deleting the last row needs no shift. For example, with Rows = 3 and row 0
                // deleted, rows 1 and 2 become 0 and 1.
                if (rowNumber != AssignKwShapesDialogViewModel.Rows - 1)
                {
                    AssignKwShapesDialogViewModel.FormPiecePlacementItems.ForEach(m =>
                    {
                        if (m.GridRow > rowNumber)
                        {
                            m.GridRow--;
                        }
                    });
                }


                AssignKwShapesDialogViewModel.Rows--;

                foreach (var device in AssignKwShapesDialogViewModel.FormPiecePlacementItems)
                {
                    // Clearing the flag first matters when row 0 is deleted: items moved up from
                    // row 1 now have GridRow 0 and get the flag, while no item keeps a stale one.
                    device.IsInFirstRow = false;
                    if (device.GridRow == 0)
                    {
                        device.IsInFirstRow = true;
                    }
                }

                AssignKwShapesDialogViewModel.RefreshUiFormPiecePlacementItems();
            }
        }
        #endregion
    }
}
