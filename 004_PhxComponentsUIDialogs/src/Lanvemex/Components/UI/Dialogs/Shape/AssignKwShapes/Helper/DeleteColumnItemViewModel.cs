/*
 * A per-column delete control for the grid of placement items held by a shared dialog view model.
 * Its command removes a column only when every cell in it is empty, meaning both shape slots and
 * the thumbnail are null. It then shifts the later columns left, lowers the column count,
 * recomputes the last-column flags and asks the parent to refresh. All of these changes are made
 * directly on the parent's collection and counters.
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
    public class DeleteColumnItemViewModel : BindingBase
    {
        #region Private Members
        private bool isVisible;
        #endregion

        #region c'tor

        public DeleteColumnItemViewModel(int gridColumn,  AssignKwShapesDialogViewModel assignKwShapesDialogViewModel)
        {
            // The command's parameter, not GridColumn, decides which column is deleted.
            DeleteColumnCommand = new ActionRibbonCommand<int>(OnDeleteColumnCommandExecute, OnDeleteColumnCommandCanExecute);

            AssignKwShapesDialogViewModel = assignKwShapesDialogViewModel;
            GridColumn = gridColumn;
        }
        #endregion

        #region Binding Properties
        public AssignKwShapesDialogViewModel AssignKwShapesDialogViewModel { get; set; }

        public ActionRibbonCommand<int> DeleteColumnCommand { get; set; }

        public int GridColumn { get; set; }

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
        private bool OnDeleteColumnCommandCanExecute(int columnNumber)
        {
            return true;
        }
        private void OnDeleteColumnCommandExecute(int columnNumber)
        {
            // Nothing is removed when the read-only list is empty or only one column is left, so
            // the grid never drops to zero columns.
            if (AssignKwShapesDialogViewModel.FormPiecePlacementReadOnlyItems.Count == 0 || AssignKwShapesDialogViewModel.Columns == 1)
            {
                return;
            }

            // Copies the collection with ToList before filtering, so removing items below does not
            // change what is being enumerated; indexing [0] and [1] requires each item to have at
            // least two shape slots.
            var deleteColumnItemViewModel =
                AssignKwShapesDialogViewModel.FormPiecePlacementItems.ToList().Where(m => m.GridColumn ==columnNumber).ToList().
                    Where(formPiecePlacementItemViewModel => formPiecePlacementItemViewModel.SingleShapeViewModels[0] == null &&
                                                             formPiecePlacementItemViewModel.SingleShapeViewModels[1] == null &&
                                                             formPiecePlacementItemViewModel.FormPieceThumbnail == null).ToList();

            // The column is deleted only if all of its cells are empty: with Rows = 3 and two
            // empty cells, the count of 2 does not equal 3, so nothing happens.
            if (deleteColumnItemViewModel.Count == AssignKwShapesDialogViewModel.Rows)
            {
                foreach (var columnItemViewModel in deleteColumnItemViewModel)
                {
                    AssignKwShapesDialogViewModel.FormPiecePlacementItems.Remove(columnItemViewModel);
                }

                // Deleting the last column needs no shift. For example, with Columns = 4 and
                // column 1 deleted, the items in columns 2 and 3 move to 1 and 2.
                if (columnNumber != AssignKwShapesDialogViewModel.Columns -1)
                {
                    AssignKwShapesDialogViewModel.FormPiecePlacementItems.ForEach(m =>
                    {
                        if (m.GridColumn > columnNumber)
                        {
                            m.GridColumn--;
                        }
                    });
                }
                
                // Decremented after the shift, so Columns - 1 below refers to the new last index.
                AssignKwShapesDialogViewModel.Columns--;
                foreach (var device in AssignKwShapesDialogViewModel.FormPiecePlacementItems)
                {
                    // Every flag is cleared before it is set, so items that used to be in the last
                    // column lose their flag.
                    device.IsInLastColumn = false;
                    if (device.GridColumn == AssignKwShapesDialogViewModel.Columns - 1)
                    {
                        device.IsInLastColumn = true;
                    }
                }

                AssignKwShapesDialogViewModel.RefreshUiFormPiecePlacementItems();
            }
        }
        #endregion
    }
}
