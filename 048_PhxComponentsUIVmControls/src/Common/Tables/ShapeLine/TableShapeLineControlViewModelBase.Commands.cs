namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
	{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using Phx.Components.Business;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.Shape;
	using Phx.Components.UI.ApplicationService;
	using Phx.Components.UI.Dialogs.Common;
	using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.UI.VmControls.Common.UserDialogs.Messages;
    using Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;
	using Phx.Components.ViewModelFactory.Base.Shape;
	using Phx.Components.ViewModelFactory.Base.Table;
	using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
	using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

	/// <summary>Base class for <see cref="TableShapeLineCollectionControlViewModel"/> and <see cref="TableShapeLineCollectionPopupControlViewModel"/>.</summary>
	public partial class TableShapeLineControlViewModelBase
		{
		/// <summary>Returns true if [on insert item after command can execute] [the specified parameter].</summary>
		/// <param name="parameter">The used parameter.</param>
		/// <returns>
		/// <c>true</c> if this instance [on insert item after command can execute] the specified
		/// object; otherwise, <c>false</c>.
		/// </returns>
		private Boolean OnInsertItemAfterCommandCanExecute(Object parameter)
			{
			if (this.IsGks)
				{
				// In this mode, inserting is only possible for main lines whose curve type is an
				// ovoid or polygon with sub lines, and always inserts a sub line.
				return false /* other version: this.GksModeMainShapeLineDataSource.ShapeCurveTypeForMainLine == ShapeCurveType.OvoidSub (no such curve type here) */ || false /* other version: this.GksModeMainShapeLineDataSource.ShapeCurveTypeForMainLine == ShapeCurveType.PolygonSub (no such curve type here) */ ? this.IsOnlyOneLineSelected : false;
				}

			return this.IsOnlyOneLineSelected;
			}

		/// <summary>Executes the OnInsertItemAfterCommand.</summary>
		private void OnInsertItemAfterCommandExecute()
			{
            if (this.IsGks)
				{
				this.InsertSubShapeLine(true);
				}
			else if (this.IsOnlyOneLineSelected)
				{
				// Outside this mode, the kind of the selected row decides whether a main line or a
				// sub line is inserted next to it.
				if (this.OnlyOneLineSelected.ItemViewModel.IsMainLine)
					{
					this.InsertMainShapeLine(true);
					}
				else
					{
					this.InsertSubShapeLine(true);
					}
				}
			}

		/// <summary>Returns true if [on insert item before command can execute] [the specified e].</summary>
		/// <param name="e">The used parameter.</param>
		/// <returns>
		/// <c>true</c> if this instance [on insert item before command can execute] the specified
		/// <see cref="TableItemShapeLineEventInfoArgs" />; otherwise, <c>false</c>.
		/// </returns>
		private Boolean OnInsertItemBeforeCommandCanExecute(Object e)
			{
			if (!this.IsGks)
				{
				return this.OnlyOneLineSelected != null;
				}

			if (true /* other version: this.GksModeMainShapeLineDataSource.ShapeCurveTypeForMainLine != ShapeCurveType.OvoidSub (no such curve type here) */ && true /* other version: this.GksModeMainShapeLineDataSource.ShapeCurveTypeForMainLine != ShapeCurveType.PolygonSub (no such curve type here) */)
				{
				return false;
				}

			if (!this.IsOnlyOneLineSelected)
				{
				return false;
				}

			// Without curve bind-off, inserting before any sub line is allowed. Inserting before a
			// main line is never allowed in this mode.
			if (!this.GksModeMainShapeLineDataSource.CurveParameterForMainLineViewModel.IsCurveBindOffAllowed)
				{
				return !this.OnlyOneLineSelected.ItemViewModel.IsMainLine;
				}

			// The name says main line, but the query takes the first row in sort order that is not
			// a main item, so inserting before the very first sub line is refused when curve
			// bind-off is allowed.
			TableItemShapeLineWrapperViewModel firstMainLine = ShapeLineItems.OrderBy(itm => itm.ItemViewModel.SortIndex).FirstOrDefault(itm => !itm.IsMainItem);
			return this.OnlyOneLineSelected != firstMainLine && !this.OnlyOneLineSelected.ItemViewModel.IsMainLine;
			}

		/// <summary>Executes the OnInsertItemBeforeCommand.</summary>
		private void OnInsertItemBeforeCommandExecute()
			{
			if (this.IsGks)
				{
				this.InsertSubShapeLine(false);
				}
			else if (OnlyOneLineSelected?.ItemViewModel.IsMainLine ?? false)
				{
				this.InsertMainShapeLine(false);
				}
			else
				{
				this.InsertSubShapeLine(false);
				}
			}

		/// <summary>Returns true if [on open shape line curve parameter popup command can execute handler] [the
		/// specified shape line view model].</summary>
		/// <param name="tableItemShapeLineViewModel">Can be <see langword="null"/> when nothing is selected.</param>
		/// <returns>
		/// <see langword="true"/> if [on open shape line curve parameter popup command can execute
		/// handler] the specified
		/// <see cref="ITableItemShapeLineViewModel" />; otherwise, <see langword="false"/>.
		/// </returns>
		private static Boolean OnOpenShapeLineCurveParameterPopupCanExecuteHandler(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
			{
			// Curve parameters apply only to main lines, and completion lines are excluded even
			// though they are main lines.
			return tableItemShapeLineViewModel != null && (tableItemShapeLineViewModel.IsMainLine && !tableItemShapeLineViewModel.IsCompletionLine);
			}

		/// <summary>Executes on open ShapeLineCurveParameterPopupCommandHandler.</summary>
		/// <param name="tableItemShapeLineViewModel">ShapeLineItem viewmodel which is wrapped into.</param>
		private static void OnOpenShapeLineCurveParameterPopupCommandExecute(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
			{
			CurveParameterPopupController.Show(tableItemShapeLineViewModel);
			}

		/// <summary>Returns true if [on paste item table can execute] [the specified object].</summary>
		/// <param name="parameter">Can be <see langword="null"/>.</param>
		/// <returns>
		/// <c>true</c> if [on paste item table can execute] the specified object; otherwise,
		/// <c>false</c>.
		/// </returns>
		private Boolean OnPasteItemTableCanExecute(Object parameter)
			{
			// Only the table's own clipboard format enables paste. Plain text on the clipboard
			// does not.
			return Clipboard.ContainsData(CopyPasteFormatString);
			}

		/// <summary>Executes the OnPasteItemTableCommand.</summary>
		private void OnPasteItemTableExecuted()
			{
            // Rows are picked by their internal selection flag, not by the command parameter.
            // Pasting with nothing selected does nothing.
            var selectedItems = ShapeLineItems.Where(itm => itm.IsSelectedInternal).ToList();
            if (selectedItems.Count == 0)
                {
                return;
                }

            var clipboardTableViewModels = this.GetItemsFromClipboard();
            if (clipboardTableViewModels.Count == 0)
            {
                return;
            }

            var itemsWithKeyToUse = new List<TableItemShapeLineWrapperViewModel>();
            itemsWithKeyToUse.AddRange(selectedItems);
            var copyCounter = 0;
            // All copies and their recalculations share one transaction, so a single paste forms
            // one unit instead of one per row.
            using (new TransactionUnit(TransactionId.TableBaseControlViewModel_PasteItemsFromClipboard))
                {

                foreach (var itemViewModel in itemsWithKeyToUse)
                    {
                    // Clipboard rows are applied cyclically across the selected rows: with 2
                    // copied rows and 5 selected, the rows receive copies 0,1,0,1,0. The selection
                    // order decides which copy lands where.
                    clipboardTableViewModels[copyCounter].CopyTo(itemViewModel.ItemViewModel.DataItem);
                    // Wraps the index back to 0 once every clipboard row has been used, so fewer
                    // clipboard rows than selected rows never runs past the end of the list.
                    copyCounter = copyCounter + 1 < clipboardTableViewModels.Count ? copyCounter + 1 : 0;

                    itemViewModel.StartBusinessCalculation(default(TableItemShapeLineViewModelProperties) /* other version: TableItemShapeLineViewModelProperties.None */);
                    }
				}
 			}

		/// <summary>Returns true if [on remove shape lines command can execute] [the specified
		/// list of selected items].</summary>
		/// <param name="listOfSelectedItems">The used parameter.</param>
		/// <returns>
		/// <c>true</c> if [on remove shape lines command can execute] the specified list of
		/// selected items; otherwise, <c>false</c>.
		/// </returns>
		private Boolean OnRemoveShapeLinesCommandCanExecute(IList listOfSelectedItems)
			{
			if (!this.IsGks)
				{
				return listOfSelectedItems.OfType<TableItemShapeLineWrapperViewModel>().Any();
				}

			if (true /* other version: this.GksModeMainShapeLineDataSource.ShapeCurveTypeForMainLine != ShapeCurveType.OvoidSub (no such curve type here) */ && true /* other version: this.GksModeMainShapeLineDataSource.ShapeCurveTypeForMainLine != ShapeCurveType.PolygonSub (no such curve type here) */)
				{
				return false;
				}
			else
				{
				return listOfSelectedItems.OfType<TableItemShapeLineWrapperViewModel>().All(item => item.ItemViewModel.IsSubLine);
				}
			}

		/// <summary>Executes the OnRemoveShapeLinesCommand.</summary>
		/// <param name="selectedItems">The used parameter.</param>
		private void OnRemoveShapeLinesCommandExecute(IList selectedItems)
			{
            // Checks the can-execute rule again, because the command can be invoked directly
            // without going through the binding's check.
            if (!this.OnRemoveShapeLinesCommandCanExecute(selectedItems))
				{
				return;
				}

			if (this.ShapeElementDataViewModel == null)
				{
				return;
				}

			List<ITableItemShapeLineViewModel> viewModels = selectedItems.OfType<TableItemShapeLineWrapperViewModel>().Select(item => item.ItemViewModel).ToList();

			if (this.IsGks)
				{
				var mainIndex = this.GksModeMainShapeLineDataSource.MainIndex;

				var allSubsByMainIndex = this.ShapeLineItems.Where(item => item.ItemViewModel.MainIndex == mainIndex && item.ItemViewModel.IsSubLine).Select(subitem => subitem.ItemViewModel).ToList();
				// When every sub line of the current main index is selected, the first one is
				// kept, so a main line never loses all of its sub lines in this mode.
				if (viewModels.Count == allSubsByMainIndex.Count)
					{
					var root = allSubsByMainIndex.FirstOrDefault();
					// Removing a null root is harmless when the list is empty, but in that case
					// both counts are zero and nothing was selected anyway.
					viewModels.Remove(root);
					}
				}
			IShapeElementData shapeElementData = IsGks ? this.GksModeMainShapeLineDataSource.ShapeElementDataViewModel.ShapeElementData : this.ShapeElementDataViewModel.ShapeElementData;

			if (!this.IsGks)
				{
				var shapingBase = ApplicationService.ShapeService.ShapingBase;
				var linesWithAnchor = shapingBase.ShapeLineBusiness.GetShapeLinesWithAnchor(viewModels);
				var warningMessage = new StringBuilder();
				if (linesWithAnchor.Count == 1)
					{
					// A single anchored line gets a singular message naming its row and side. Two
					// or more get the plural form that lists each row.
					var anchorLineItem = ShapeLineItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Equals(linesWithAnchor.ElementAt(0)));

					if (anchorLineItem != null)
						{
						bool isAnchorOnLeftSide = (anchorLineItem.ItemViewModel.LineLocationForMainLine == LineLocation.LeftHalf);
						warningMessage.AppendLine(this.Translation["ShapeLineTable_MsgBox_ShapelineWithAnchor"].ToString());
						warningMessage.AppendFormat("{0} {1}, {2}\n", this.Translation["ShapeLineTable_MsgBox_ShapelineWithAnchorRow"], anchorLineItem.RunningRowHeader, isAnchorOnLeftSide ? this.Translation["ShapeLineTable_MsgBox_TextPartLeft"] : this.Translation["ShapeLineTable_MsgBox_TextPartRight"]);
						warningMessage.AppendLine(this.Translation["ShapeLineTable_MsgBox_ShapelineWithAnchorRemove"].ToString());
						}
					}
				else if (linesWithAnchor.Count > 1)
					{
					warningMessage.AppendLine(this.Translation["ShapeLineTable_MsgBox_ShapelinesWithAnchor"].ToString());
					foreach (var tableItemShapeLineWrapperViewModel in linesWithAnchor.Select(item => this.ShapeLineItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Equals(item.Key))).Where(vmItem => vmItem != null))
						{
						bool isAnchorOnLeftSide = (tableItemShapeLineWrapperViewModel.ItemViewModel.LineLocationForMainLine == LineLocation.LeftHalf);
						warningMessage.AppendFormat("{0} {1}, {2}\n", this.Translation["ShapeLineTable_MsgBox_ShapelineWithAnchorRow"], tableItemShapeLineWrapperViewModel.RunningRowHeader, isAnchorOnLeftSide ? this.Translation["ShapeLineTable_MsgBox_TextPartLeft"] : this.Translation["ShapeLineTable_MsgBox_TextPartRight"]);
						}
					warningMessage.AppendLine(this.Translation["ShapeLineTable_MsgBox_ShapelinesWithAnchorRemove"].ToString());
					}
				else
					{
					// Null marks "no anchored lines" so that no message box is shown and removal
					// goes ahead without asking.
					warningMessage = null;
					}

				if (warningMessage != null)
					{
					var messageResult = PhxMessageBox.Show(warningMessage.ToString(), this.Translation["ShapeLineTable_MsgBoxTitle_RemoveShapeLines"].ToString(), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					// Yes removes all selected lines, anchored ones included. No removes only the
					// lines without an anchor. Cancel aborts the whole removal.
					if (messageResult != MessageBoxResult.Cancel)
						{
						if (messageResult == MessageBoxResult.No)
							{
							// Anchored lines are matched back to table rows by key. Anchored lines
							// with no row in the table stay in the removal list.
							foreach (var shapeLineKeyOfLineWithAnchor in linesWithAnchor)
								{
								var tableItemShapeLineWrapperViewModel = this.ShapeLineItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Equals(shapeLineKeyOfLineWithAnchor));
								if (tableItemShapeLineWrapperViewModel != null)
									{
									viewModels.Remove(tableItemShapeLineWrapperViewModel.ItemViewModel);
									}
								}
							}
						}
						else
						{
						return;
						}
					}
				}
			// Iterates over a copy because matching entries are removed from viewModels inside the
			// loop.
			foreach (var viewModel in viewModels.ToList())
				{
				// Only lines that belong to the active shape element are removed. In this mode
				// that element comes from the main-line data source, otherwise from this table's
				// own element.
				if (!shapeElementData.ShapeLineKeys.Contains(viewModel.Key))
					{
					viewModels.Remove(viewModel);
					}
				}

			if (viewModels.Count > 0)
				{
				// Nothing is removed, and no transaction is opened, unless at least one line
				// survives the filters above.
				TransactionManagerHelper.UseTransaction(TransactionId.TableShapelineControlViewModelBase_RemoveShapelines, () =>
				{
					if (IsGks)
					{
						(ApplicationService.ShapeService.ShapingBase as IShapingGrading)?.ShapeLineBusiness.RemoveSubLines(viewModels);

					}
					else
					{
						(ApplicationService.ShapeService.ShapingBase as IShapingLineShape)?.ShapeLineBusiness.Remove(viewModels);
					}
				});

				}
			}


		/// <summary>Occurs when [selected items changed] [the specified sender].</summary>
		protected override void SelectionChanged()
			{
			// Skipped while a new row is being added, so the global status does not pick up the
			// transient selection.
			if (!this.IsAddingNewItem())
				{
				this.SetSelectionInGlobalStatus();
				}
            }

        /// <summary>Executes the OnShowAllSubItemsCommand.</summary>
        private void OnShowAllSubItemsCommandExecute()
			{
			foreach (TableItemShapeLineWrapperViewModel mainItem in ShapeLineItems.Where(itm => itm.IsMainItem))
				{
				mainItem.IsShownSubItems = true;
				}
			}

		/// <summary>Returns true if [on unGroup command can execute] [the specified list].</summary>
		/// <param name="list">The used parameter.</param>
		/// <returns>
		/// <c>true</c> if [on unGroup command can execute] the specified list; otherwise,
		/// <c>false</c>.
		/// </returns>
		private Boolean OnUnGroupCommandCanExecute(IList list)
			{
			// An empty selection can still pass this check when the main-line curve type is a
			// polygon with sub lines. Later checks then decide.
			if (!list.OfType<TableItemShapeLineWrapperViewModel>().Any() && true /* other version: this.GksModeMainShapeLineDataSource?.ShapeCurveTypeForMainLine != ShapeCurveType.PolygonSub (no such curve type here) */)
				{
				return false;
				}

			List<TableItemShapeLineWrapperViewModel> selectedKnittingElementsInTableList = list.OfType<TableItemShapeLineWrapperViewModel>().ToList();
			// Ungrouping is possible when a selected line belongs to a group, or when the main
			// line owning any selected sub line belongs to one.
			if (selectedKnittingElementsInTableList.Any(item => item.ItemViewModel.GroupFactorId != Key16.Empty.Key))
				{
				return true;
				}

			var mainGroups = selectedKnittingElementsInTableList.GroupBy(item => item.ItemViewModel.MainIndex);

			if (this.ShapeLineItems.Where(item => item.ItemViewModel.IsMainLine && mainGroups.Any(group => @group.Key == item.ItemViewModel.MainIndex)).Any(item => item.ItemViewModel.GroupFactorId != Key16.Empty.Key))
				{
				return true;
				}

			return false;
			}

		private Boolean OnUnGroupLinesCommandCanExecute(IList list)
			{
			return this.OnUnGroupCommandCanExecute(list);
			}

		/// <summary>Executes the OnUnGroupCommand.</summary>
		/// <param name="list">The used parameter.</param>
		private void OnUnGroupLinesCommandExecute(IList list)
			{
			List<ITableItemShapeLineViewModel> tableItemShapeLineViewModelList = list.OfType<TableItemShapeLineWrapperViewModel>().Select(itm => itm.ItemViewModel).ToList();
			var shapingBase = ApplicationService.ShapeService.ShapingBase;
			// The business layer may veto the decomposition. In that case the transaction is never
			// opened.
			if (!shapingBase.ShapeLineBusiness.CheckIfDecomposingOfGroupsIsPossible(tableItemShapeLineViewModelList))
				{
				return;
				}

			using (new TransactionUnit(TransactionId.TableBaseControlViewModel_Ungroup))
				{
				shapingBase.ShapeLineBusiness.Ungroup(tableItemShapeLineViewModelList);
				// A single calculation started from the first row recalculates the table after
				// ungrouping. This throws if the table has no rows.
				this.ShapeLineItems.First().StartBusinessCalculation(default(TableItemShapeLineViewModelProperties) /* other version: TableItemShapeLineViewModelProperties.None */);
				}
			// Runs after the transaction closes so that column visibility reflects the ungrouped
			// state.
			this.UpdateColumnsVisibility();
			}

		/// <summary>Executes the OnOpenKnittingElementCommand.</summary>
		private void OnOpenKnittingElementCommandExecute()
			{
			if (!this.SelectedDataGridCells.Any())
				{
				return;
				}

			var dataGridCellInfo = this.SelectedDataGridCells.FirstOrDefault();
			// Only cells whose content is a content control holding a knitting action with
			// inheritance and pattern element can be opened. Any other cell does nothing.
			var contentControl = dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item) as ContentControl;
			if (!(contentControl?.Content is IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel knittingAction))
				{
				return;
				}

			DependencyInjectionFactory.GetInstance<IApplicationService>().KnittingElementService.OpenViewForKnittingAction(this.PatternProjectDataViewModel.PatternProjectData, knittingAction);
			}

		/// <summary>Validate if Command should be executable.</summary>
		/// <returns>True if element is selected and this element holds a knitting action otherwise false.</returns>
		private Boolean OnOpenKnittingElementCommandCanExecute(Object parameter)
			{
			var dataGridCellInfo = this.SelectedDataGridCells.FirstOrDefault();
			// An empty selection yields a default cell info with no column, which disables the
			// command.
			if (dataGridCellInfo.Column == null)
				{
				return false;
				}

			var viewModel = dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item);
			if (viewModel == null)
				{
				return false;
				}

			var contentControl = viewModel as ContentControl;
			if (contentControl == null)
				{
				return false;
				}

			if (contentControl.Content is IKnittingActionIdentifierViewModel knittingActionIdentifier)
				{
				// The global knitting algorithm is not opened as an element. Only specific
				// knitting actions are.
				return knittingActionIdentifier.KnittingActionViewModel != null &&
					true /* other version: knittingActionIdentifier.KnittingActionViewModel.KnittingActionKind != KnittingActionKind.GlobalKnittingAlgorithm (no such knitting action kind here) */;
				}

			if (contentControl.Content is IKnittingActionIdentifierWithInheritanceViewModel knittingActionIdentifierWithInheritance)
				{
				// With inheritance, either the default action or the explicitly set action
				// qualifies as long as it is not the global algorithm.
				if (knittingActionIdentifierWithInheritance.DefaultKnittingActionViewModel != null &&
					true /* other version: knittingActionIdentifierWithInheritance.DefaultKnittingActionViewModel.KnittingActionKind != KnittingActionKind.GlobalKnittingAlgorithm (no such knitting action kind here) */)
					{
					return true;
					}

				if (knittingActionIdentifierWithInheritance.KnittingActionViewModel != null &&
					true /* other version: knittingActionIdentifierWithInheritance.KnittingActionViewModel.KnittingActionKind != KnittingActionKind.GlobalKnittingAlgorithm (no such knitting action kind here) */)
					{
					return true;
					}
				}

			return false;
			}

		/// <summary>
		/// Shows the shape line attributes tool window.
		/// </summary>
		private void OnShowShapeLinePropertiesCommandExecute()
			{
			var toolWindowService = ApplicationService.ToolWindowManagerService;

			toolWindowService.ToolWindowShapeLineAttributesViewModel.Show();
			}
		}
	}
