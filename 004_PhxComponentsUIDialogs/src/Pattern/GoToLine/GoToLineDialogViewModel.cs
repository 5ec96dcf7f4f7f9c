/*
 * Moves the active drawing view to a row, a column or a single needle cell of the active
 * document's state data, and can also select that target. The constructor restores the last
 * choices from InterProcessData and binds to the active view. Setting SelectedStateData or
 * SelectedRowOption recomputes the Minimum/Maximum bounds through GetMinMaxValue. On OK or the
 * DialogOk hotkey, OnGoToCommandExecute checks the number, rejects hidden rows, saves the choices
 * back, then calls JumpToRow, JumpToColumn or JumpToNeedle depending on which check boxes are
 * ticked. OnDocumentChanged rebinds the dialog when another document becomes active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Pattern.GoToLine
{
    /// <summary>
    /// The gotoline dialog view model.
    /// </summary>
    [HelpTopic(HelpTopicId.GoToLine)]
    public class GoToLineDialogViewModel : DialogViewModelBase
    {
        #region fields

        /// <summary>
        /// Backing field of SelectedRowOption. The constructor writes it directly, which skips the
        /// setter's GetMinMaxValue call, so the bounds come from the later SelectedStateData
        /// assignment or from the fallback branch.
        /// </summary>
        private RowOptions row;

        /// <summary>
        /// Inclusive row bounds for the current StateKind and row option, filled by the
        /// GetMinMaxValue helpers. IsSelectedLineNumberAvailable tests against them, and the jump
        /// methods clamp SelectedRowNumber down to MaximumRow.
        /// </summary>
        private int minimumRow;
        private int maximumRow;

        /// <summary>
        /// Inclusive column bounds. Every GetMinMaxValue helper sets them to 1 and the number of
        /// Columns, e.g. 1..240 for 240 columns.
        /// </summary>
        private int minimumColumn;
        private int maximumColumn;

        /// <summary>
        /// The two check boxes choose the jump: row only goes to JumpToRow, column only to
        /// JumpToColumn, and both to JumpToNeedle. With neither ticked, OnGoToCommandCanExecute
        /// returns false.
        /// </summary>
        private bool isColumnCheckBoxChecked;
        private bool isRowCheckBoxChecked;

        /// <summary>
        /// When true, the jump also selects its target rows, column or needle cell; when false, the
        /// jump method still clears the existing selection.
        /// </summary>
        private bool selectResult;

        /// <summary>
        /// Stays null until an active drawing view supplies state data; OnGoToCommandCanExecute
        /// returns false while it is null.
        /// </summary>
        private IStateDataBase selectedStateData;

        /// <summary>
        /// The active view's needle execution area filter. When it is non-null, the
        /// KnittingElement, ColorArrangement and ModuleArrangement paths search its filtered rows
        /// instead of all rows. Several methods reread it from ActiveView before use.
        /// </summary>
        private IStateFilter? executionArea;
        private IDocumentWindowDrawingViewViewModelBase? activeView;

        /// <summary>
        /// The typed number. Its meaning follows SelectedRowOption: a technic row number, a visual
        /// row number, a RowId, or a Jacquard or Sintral number. Clamping in the jump methods
        /// writes the lowered value back through the property.
        /// </summary>
        private int selectedRowNumber;
        private int selectedColumnNumber;
        #endregion

        public GoToLineDialogViewModel()
        {
            // If the stored string does not parse, TryParse leaves the field at
            // default(RowOptions). The option must be read before SelectedStateData is assigned
            // below, because that setter computes the bounds for whatever row holds at that
            // moment.
            System.Enum.TryParse(this.InterProcessData.GetGoToDialogLastSelectedRowOption(), out this.row);
            // Only drawing views are bound. Any other active view, or none, leaves ActiveView and
            // SelectedStateData null, so the command cannot execute.
            var temp = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();
            if (temp is IDocumentWindowDrawingViewViewModelBase activeViewNew)
            {
                this.ActiveView = activeViewNew;
                // Going through the property runs GetMinMaxValue, which fills the row and column
                // bounds for the restored option.
                this.SelectedStateData = activeViewNew.StateData!;
                this.executionArea = activeViewNew.NeedleExecutionAreaFilter;
                // The three availability flags are computed from SelectedStateData, so their
                // change notifications are raised explicitly once it is set.
                this.OnPropertyChanged(() => this.IsTechnicAvailable);
                this.OnPropertyChanged(() => this.IsJacquardAvailable);
                this.OnPropertyChanged(() => this.IsSintralAvailable);
            }

            // A restored option that the current state data cannot serve falls back to Pattern.
            // For example, Jacquard saved from a technic document, then reopened on a Design
            // document where IsJacquardAvailable is false. RowId is not part of this check.
            if ((this.row == RowOptions.Technic && !this.IsTechnicAvailable) 
                || ((this.row == RowOptions.Jacquard && !this.IsJacquardAvailable) || (this.row == RowOptions.Sintral && !this.IsSintralAvailable)))
            {
                this.row = RowOptions.Pattern;
                // Required because the field was written directly, so no setter recomputed the
                // bounds for Pattern.
                this.GetMinMaxValue();
            }

            // These go through the plain setters, which only notify; the restored numbers are not
            // checked against the new bounds here.
            this.IsRowCheckBoxChecked = this.InterProcessData.GetGoToDialogGoToRowSelected();
            this.IsColumnCheckBoxChecked = this.InterProcessData.GetGoToDialogGoToColumnSelected();

            // Restored values can lie outside the current bounds; they are checked or clamped only
            // when the command runs.
            this.SelectedRowNumber = this.InterProcessData.GetGoToDialogLastSelectedLine();
            this.SelectedColumnNumber = this.InterProcessData.GetGoToDialogLastSelectedNeedleNumber();
            // OnGoToCommandCanExecute decides whether the command is enabled; OnGoToCommandExecute
            // performs the jump.
            this.GoToCommand = new ActionRibbonCommand(this.OnGoToCommandExecute, this.OnGoToCommandCanExecute, true);
            this.SelectResult = this.InterProcessData.GetGoToDialogSelectResult();
            // The title control is given the bound view, which is null when the active view was
            // not a drawing view.
            this.ActiveDocumentWindowTitleControlViewModel = new ActiveDocumentWindowTitleControlViewModel 
            { 
                CurrentDocumentViewModelBase = this.ActiveView,
            };
            // Set to true even when no drawing view was bound; only Update(null), reached through
            // OnDocumentChanged, sets it to false.
            this.GoToPossible = true;
        }

        #region properties

        /// <summary>
        /// Gets or sets the selected state data.
        /// </summary>
        public IStateDataBase? SelectedStateData
        {
            get => this.selectedStateData;
            set
            {
                // The equality check keeps a repeated assignment from recomputing the bounds and
                // raising a notification.
                if (this.SelectedStateData == value)
                {
                    return;
                }

                this.selectedStateData = value;
                // The bounds depend on both the state data and the row option, so each state data
                // change refreshes them before listeners are notified.
                this.GetMinMaxValue();
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the go to command.
        /// </summary>
        public ActionRibbonCommand GoToCommand { get; set; }

        /// <summary>
        /// Gets the active document window title control view model.
        /// </summary>
        public ActiveDocumentWindowTitleControlViewModel ActiveDocumentWindowTitleControlViewModel { get; }

        /// <summary>
        /// Gets or sets a value indicating whether go to possible.
        /// </summary>
        public bool GoToPossible { get; set; }

        /// <summary>
        /// Gets or sets the active view.
        /// </summary>
        public IDocumentWindowDrawingViewViewModelBase? ActiveView
        {
            get => this.activeView;
            set
            {
                if (this.ActiveView == value)
                {
                    return;
                }

                this.activeView = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected row option.
        /// </summary>
        public RowOptions SelectedRowOption
        {
            get => this.row;
            set
            {
                if (this.SelectedRowOption != value)
                {
                    this.row = value;
                    // Each option has its own range. For example, in a Technic state the Technic
                    // option gives 1..NrOfRows, while RowId gives the smallest to largest existing
                    // RowId.
                    this.GetMinMaxValue();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is rowid available.
        /// </summary>
        public bool IsRowIdAvailable => AccessSecurity.IsRightGranted(SecurityRights.RowId);

        /// <summary>
        /// Gets a value indicating whether is design row visible.
        /// </summary>
        public bool IsDesignRowVisible => this.ActiveView?.StateData?.StateKind == StateKind.Design && !this.IsRowIdAvailable;

        /// <summary>
        /// Gets a value indicating whether is technic available.
        /// </summary>
        public bool IsTechnicAvailable => this.SelectedStateData != null && this.SelectedStateData.StateKind is StateKind.KnittingElement or StateKind.PatternElement or StateKind.Expanded or StateKind.Technic or StateKind.ModuleArrangement or StateKind.ColorArrangement;

        /// <summary>
        /// Gets a value indicating whether is jacquard available.
        /// </summary>
        public bool IsJacquardAvailable
        {
            get
            {
                // Only technic state data is tested for Jacquard numbers; every other kind returns
                // false.
                if (this.SelectedStateData is ITechnicStateData selectedStateData)
                {
                    // Only the count of this list is used below; the numbers themselves are not
                    // read.
                    var jacquardNumbers = new List<int?>();
                    foreach (var row in this.SelectedStateData.Rows)
                    {
                        // The control data's Number is nullable, and rows without a Jacquard
                        // number are skipped.
                        var jacquardNumber = row.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number;
                        if (jacquardNumber.HasValue)
                        {
                            jacquardNumbers.Add(jacquardNumber.Value);
                        }
                    }

                    // Both conditions must hold: the knit program reports a Jacquard file, and at
                    // least one row carries a Jacquard number. A file with no numbered rows gives
                    // false.
                    if (selectedStateData.SinglePattern.KnitProgram.IsJacquardFileExist && jacquardNumbers.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is sintral available.
        /// </summary>
        public bool IsSintralAvailable
        {
            get
            {
                // Same scheme as IsJacquardAvailable, but based on the Sintral row number control
                // data and the Sintral file flag.
                if (this.SelectedStateData is ITechnicStateData selectedStateData)
                {
                    var sintralNumbers = new List<int?>();
                    foreach (var row in this.SelectedStateData.Rows)
                    {
                        var sintralNumber = row.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number;
                        if (sintralNumber.HasValue)
                        {
                            sintralNumbers.Add(sintralNumber);
                        }
                    }

                    // True only when the program reports a Sintral file and at least one row has a
                    // Sintral number.
                    if (selectedStateData.SinglePattern.KnitProgram.IsSintralFileExist && sintralNumbers.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is column check box checked.
        /// </summary>
        public bool IsColumnCheckBoxChecked
        {
            get => this.isColumnCheckBoxChecked;
            set
            {
                if (this.isColumnCheckBoxChecked == value)
                {
                    return;
                }

                this.isColumnCheckBoxChecked = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is row check box checked.
        /// </summary>
        public bool IsRowCheckBoxChecked
        {
            get => this.isRowCheckBoxChecked;
            set
            {
                if (this.isRowCheckBoxChecked == value)
                {
                    return;
                }

                this.isRowCheckBoxChecked = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected row number.
        /// </summary>
        public int SelectedRowNumber
        {
            get => this.selectedRowNumber;
            set
            {
                if (this.selectedRowNumber == value)
                {
                    return;
                }

                // No range check happens here. The value is validated in OnGoToCommandExecute and
                // clamped inside the jump methods.
                this.selectedRowNumber = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected column number.
        /// </summary>
        public int SelectedColumnNumber
        {
            get => this.selectedColumnNumber;
            set
            {
                if (this.selectedColumnNumber == value)
                {
                    return;
                }

                this.selectedColumnNumber = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the minimum row.
        /// </summary>
        public int MinimumRow
        {
            get => this.minimumRow;
            set
            {
                if (this.MinimumRow == value)
                {
                    return;
                }

                this.minimumRow = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the maximum row.
        /// </summary>
        public int MaximumRow
        {
            get => this.maximumRow;
            set
            {
                if (this.MaximumRow == value)
                {
                    return;
                }

                this.maximumRow = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the minimum column.
        /// </summary>
        public int MinimumColumn
        {
            get => this.minimumColumn;
            set
            {
                if (this.minimumColumn == value)
                {
                    return;
                }

                this.minimumColumn = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the maximum column.
        /// </summary>
        public int MaximumColumn
        {
            get => this.maximumColumn;
            set
            {
                if (this.maximumColumn == value)
                {
                    return;
                }

                this.maximumColumn = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether select result.
        /// </summary>
        public bool SelectResult
        {
            get => this.selectResult;
            set
            {
                if (this.selectResult == value)
                {
                    return;
                }

                this.selectResult = value;
                this.OnAutoPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// The on document changed.
        /// </summary>
        /// <param name="newDocumentWindowBaseViewModel">
        /// The new document window base view model.
        /// </param>
        internal void OnDocumentChanged(IDocumentWindowViewModelBase? newDocumentWindowBaseViewModel)
        {
            // The title follows every document change, including documents that are not drawing
            // views.
            this.ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = newDocumentWindowBaseViewModel;

            // Only drawing views with state data can be rebound; anything else ends in
            // Update(null).
            if (newDocumentWindowBaseViewModel is IDocumentWindowDrawingViewViewModelBase newDocumentWindowDrawingViewViewModelBase
                && newDocumentWindowDrawingViewViewModelBase.StateData != null)
            {
                // These are the same seven kinds that GetMinMaxValue and JumpToRow handle. Another
                // kind disables the jump instead of binding to data without bounds.
                if (newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.Design
                    || newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.ModuleArrangement
                    || newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.ColorArrangement
                    || newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.PatternElement
                    || newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.Expanded
                    || newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.Technic
                    || newDocumentWindowDrawingViewViewModelBase.StateData.StateKind == StateKind.KnittingElement)
                {
                    this.Update(newDocumentWindowDrawingViewViewModelBase);
                    return;
                }
            }

            // Update(null) sets GoToPossible to false but keeps the previous ActiveView and
            // SelectedStateData.
            this.Update(null);
        }

        #region override methods

        /// <summary>
        /// Check if radiobutton row and column are checked. After dialog will be closed.
        /// </summary>
        protected override bool OnOk()
        {
            // The same guard as the command's CanExecute, so OK does nothing while no state data
            // is bound or neither check box is ticked.
            if (this.OnGoToCommandCanExecute(this))
            {
                this.OnGoToCommandExecute();
            }

            // Returns false on every path. The close shown in this class is the
            // FireDialogClose(true) at the end of OnGoToCommandExecute, which the message-box
            // early returns skip.
            return false;
        }

        /// <summary>
        /// Handles hotkeys addressed to this viewmodel.
        /// </summary>
        /// <param name="e">
        /// The KeyEventArgs. <see cref="KeyEventArgs"/>.
        /// </param>
        /// <returns>
        /// True when the key has been handled False otherwise. <see cref="bool"/>.
        /// </returns>
        /// <nspexcl>
        /// The ok dialog.
        /// </nspexcl>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The DialogOk hotkey runs the jump directly and reports the key as handled. When the
            // command cannot execute, the key goes to the base handling instead.
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.DialogOk
                && this.OnGoToCommandCanExecute(this))
            {
                this.OnGoToCommandExecute();
                return true;
            }

            return base.HandleHotKey(e);
        }

        #endregion

        /// <summary>
        /// On go to command execute.
        /// </summary>
        private void OnGoToCommandExecute()
        {
            // Jacquard, Sintral and RowId numbers are checked up front. Pattern and Technic
            // numbers skip this check and rely on the clamping inside the jump methods.
            switch (this.SelectedRowOption)
            {
                case RowOptions.Jacquard:
                    // For example, with Jacquard bounds 3..12 and the column box unticked, an
                    // entry of 15 shows the not-available message and leaves the dialog open.
                    if (!this.IsSelectedLineNumberAvailable(this.SelectedRowNumber, this.SelectedColumnNumber))
                    {
                        PhxMessageBox.Show(TranslationManager.Translation["GoToLine_RowNotAvailable"].ToString()!);
                        return;
                    }

                    break;
                case RowOptions.Sintral:
                    if (!this.IsSelectedLineNumberAvailable(this.SelectedRowNumber, this.SelectedColumnNumber))
                    {
                        PhxMessageBox.Show(TranslationManager.Translation["GoToLine_RowNotAvailable"].ToString()!);
                        return;
                    }

                    break;
                case RowOptions.RowId:
                    if (!this.IsSelectedLineNumberAvailable(this.SelectedRowNumber, this.SelectedColumnNumber))
                    {
                        PhxMessageBox.Show(TranslationManager.Translation["GoToLine_RowNotAvailable"].ToString()!);
                        return;
                    }

                    break;
            }

            // IsRowHidden only inspects KnittingElement state data, so for every other kind this
            // check passes.
            if (this.IsRowHidden())
            {
                PhxMessageBox.Show(TranslationManager.Translation["GoToLine_HiddenRow"].ToString()!);
                return;
            }

            // Choices are saved before the jump. The jump methods may still clamp
            // SelectedRowNumber afterwards, so the saved line number is the value from before that
            // clamping, although IsRowHidden's own clamping has already happened.
            this.InterProcessData.SetGoToDialogLastSelectedRowOption(this.SelectedRowOption.ToString());
            this.InterProcessData.SetGoToDialogSelectResult(this.SelectResult);
            this.InterProcessData.SetGoToDialogGoToRowSelected(this.IsRowCheckBoxChecked);
            this.InterProcessData.SetGoToDialogGoToColumnSelected(this.IsColumnCheckBoxChecked);
            this.InterProcessData.SetGoToDialogLastSelectedLine(this.SelectedRowNumber);
            this.InterProcessData.SetGoToDialogLastSelectedNeedleNumber(this.SelectedColumnNumber);

            // The three branches cover every check box combination that OnGoToCommandCanExecute
            // allows. Row and column together give a needle jump.
            if (this.IsRowCheckBoxChecked && !this.IsColumnCheckBoxChecked)
            {
                this.JumpToRow();
            }
            else if (this.IsRowCheckBoxChecked && this.IsColumnCheckBoxChecked)
            {
                this.JumpToNeedle();
            }
            else if (!this.IsRowCheckBoxChecked && this.IsColumnCheckBoxChecked)
            {
                this.JumpToColumn();
            }

            // Closes with a positive result after any successful jump. Earlier returns keep the
            // dialog open so the number can be corrected.
            this.FireDialogClose(true);
        }

        /// <summary>
        /// Checks if it is possible to execute gotoline command.
        /// </summary>
        /// <param name="obj">Not used Parameter.</param>
        /// <returns>Return true if command executes.</returns>
        private bool OnGoToCommandCanExecute(object obj)
        {
            // Reads the field directly; the command parameter is ignored.
            if (this.selectedStateData is null)
            {
                return false;
            }

            return this.IsRowCheckBoxChecked || this.IsColumnCheckBoxChecked;
        }

        /// <summary>The is selected line number available.</summary>
        /// <param name="selectedLineNumber">The selected line number.</param>
        /// <param name="selectedNeedleNumber">The selected needle number.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool IsSelectedLineNumberAvailable(int selectedLineNumber, int selectedNeedleNumber)
        {
            // RowId mode requires a row with exactly that RowId, not just a value inside the
            // range. With RowIds 1, 2 and 5, an entry of 3 is rejected. The column number is
            // ignored in this mode.
            if (this.SelectedRowOption == RowOptions.RowId)
            {
                return this.SelectedStateData.Rows.Any(r => r.RowId == selectedLineNumber);
            }
            else if (this.IsColumnCheckBoxChecked)
            {
                // With the column box ticked, both numbers must lie inside their inclusive bounds.
                // For example, rows 1..40 and columns 1..200 reject 41/10 and 40/201, and accept
                // 40/200.
                return selectedLineNumber >= this.MinimumRow && selectedLineNumber <= this.MaximumRow && selectedNeedleNumber >= this.MinimumColumn && selectedNeedleNumber <= this.MaximumColumn;
            }

            // Row-only check against the inclusive row bounds.
            return selectedLineNumber >= this.MinimumRow && selectedLineNumber <= this.MaximumRow;
        }

        /// <summary>The is row hidden.</summary>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool IsRowHidden()
        {
            // Only KnittingElement state data is examined; every other kind reports not hidden.
            if (this.SelectedStateData.StateKind == StateKind.KnittingElement)
            {
                // Rereads the filter so the check uses the view's current execution area.
                this.executionArea = this.ActiveView!.NeedleExecutionAreaFilter;
                // Clamping comes before the lookups, so an oversized number tests the last row
                // instead of being reported as hidden. For example, with NrOfRows 50, a Technic
                // entry of 80 becomes 50.
                if (this.SelectedRowNumber > this.SelectedStateData.NrOfRows && this.SelectedRowOption == RowOptions.Technic)
                {
                    this.SelectedRowNumber = this.SelectedStateData.NrOfRows;
                }

                if (this.SelectedRowNumber > this.SelectedStateData.NrOfVisualRows && this.SelectedRowOption == RowOptions.Pattern)
                {
                    this.SelectedRowNumber = this.SelectedStateData.NrOfVisualRows;
                }

                // Finds the largest RowId by ordering; Last throws when Rows is empty, so this
                // needs at least one row.
                var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
                if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
                {
                    this.SelectedRowNumber = (int)highestRow;
                }

                // A row counts as hidden when no row with the wanted number exists. The search
                // covers the filtered rows when an execution area exists, and all rows otherwise.
                switch (this.SelectedRowOption)
                {
                    case RowOptions.Pattern:
                        if (this.executionArea != null)
                        {
                            // A Pattern entry of 0 is looked up as visual row 1; other entries are
                            // matched unchanged against VisualRowNumber.
                            if ((this.SelectedRowNumber == 0 ? this.executionArea.GetFilteredRows().FirstOrDefault(x => x.VisualRowNumber == this.SelectedRowNumber + 1) : this.executionArea.GetFilteredRows().FirstOrDefault(x => x.VisualRowNumber == this.SelectedRowNumber)) == null)
                            {
                                return true;
                            }
                        }
                        else if (this.SelectedStateData.Rows.FirstOrDefault(r => r.VisualRowNumber == this.SelectedRowNumber) == null)
                        {
                            return true;
                        }

                        break;
                    case RowOptions.Technic:
                        if (this.executionArea != null)
                        {
                            // A Technic entry of 0 is looked up as RowNumber 2; other entries are
                            // matched unchanged, e.g. 7 looks for RowNumber 7.
                            if ((this.SelectedRowNumber == 0 ? this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowNumber == this.SelectedRowNumber + 2) : this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowNumber == this.SelectedRowNumber)) == null)
                            {
                                return true;
                            }
                        }
                        else if (this.SelectedStateData.Rows.FirstOrDefault(r => r.RowNumber == this.SelectedRowNumber) == null)
                        {
                            return true;
                        }

                        break;
                    // The remaining options match the number against RowId.
                    default:
                        if (this.executionArea != null)
                        {
                            if (this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowId == this.SelectedRowNumber) == null)
                            {
                                return true;
                            }
                        }
                        else if (this.SelectedStateData.Rows.FirstOrDefault(r => r.RowId == this.SelectedRowNumber) == null)
                        {
                            return true;
                        }

                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the dialog on document change.
        /// </summary>
        /// <param name="documentWindowDrawingViewViewModelBase">
        /// The document window base view model.
        /// </param>
        private void Update(IDocumentWindowDrawingViewViewModelBase? documentWindowDrawingViewViewModelBase)
        {
            // Rebinds only when given a different, non-null view. Passing the current view just
            // re-enables the command.
            if (this.ActiveView != documentWindowDrawingViewViewModelBase && documentWindowDrawingViewViewModelBase is not null)
            {
                this.ActiveView = documentWindowDrawingViewViewModelBase;
                // Going through the property recomputes the bounds for the newly bound state data.
                this.SelectedStateData = this.ActiveView.StateData!;
                this.executionArea = this.ActiveView.NeedleExecutionAreaFilter;
                this.GoToPossible = true;
                // These properties are computed from the bound view and state data, so they are
                // announced explicitly.
                this.OnPropertyChanged(() => this.IsTechnicAvailable);
                this.OnPropertyChanged(() => this.IsJacquardAvailable);
                this.OnPropertyChanged(() => this.IsSintralAvailable);
                this.OnPropertyChanged(() => this.GoToPossible);
                this.OnPropertyChanged(() => this.IsDesignRowVisible);
            }
            else
            {
                // Reached for the same view and for null; the null case is overridden right below.
                this.GoToPossible = true;
                this.OnPropertyChanged(() => this.GoToPossible);
            }

            // The net result is GoToPossible true for any non-null view and false for null, while
            // a null leaves the previous binding in place.
            if (documentWindowDrawingViewViewModelBase is null)
            {
                this.GoToPossible = false;
                this.OnPropertyChanged(() => this.GoToPossible);
            }
        }

        /// <summary>The get min max value.</summary>
        private void GetMinMaxValue()
        {
            // When the state data is null or its kind is not listed, no case matches and the
            // previous bounds stay unchanged.
            switch (this.SelectedStateData?.StateKind)
            {
                case StateKind.Technic:
                    this.GetMinMaxValueTechnicState();
                    break;
                case StateKind.Design:
                    this.GetMinMaxValueDesignState();
                    break;
                case StateKind.Expanded:
                    this.GetMinMaxValueExpandedState();
                    break;
                case StateKind.ColorArrangement:
                    this.GetMinMaxValueColorArrangement();
                    break;
                case StateKind.ModuleArrangement:
                    this.GetMinMaxValueModuleArrangement(); 
                    break;
                case StateKind.PatternElement:
                    this.GetMinMaxValuePatternElement();
                    break;
                case StateKind.KnittingElement:
                    this.GetMinMaxValueKnittingElement();
                    break;
            }
        }

        /// <summary>
        /// The Jump to Row Bit, that is selected.
        /// </summary>
        private void JumpToRow()
        {
            // Defaults used when no case matches: the view centers RowId 1 and nothing is
            // selected.
            uint rowId = 1;
            List<IRowData> rowData = new List<IRowData>();

            // Each helper clamps the number, resolves the target rows for its state kind and row
            // option, and returns the RowId to center on.
            switch (this.SelectedStateData.StateKind)
            {
                case StateKind.Technic:
                    rowId = this.JumpToRowTechnicState(out rowData);
                    break;
                case StateKind.Expanded:
                    rowId = this.JumpToRowExpandedState(out rowData);
                    break;
                case StateKind.Design:
                    rowId = this.JumpToRowDesignState(out rowData);
                    break;
                case StateKind.ColorArrangement:
                    rowId = this.JumpToRowColorArrangement(out rowData);
                    break;
                case StateKind.ModuleArrangement:
                    rowId = this.JumpToRowModuleArrangement(out rowData);
                    break;
                case StateKind.PatternElement:
                    rowId = this.JumpToRowPatterElement(out rowData);
                    break;
                case StateKind.KnittingElement:
                    rowId = this.JumpToRowKnittingElement(out rowData);
                    break;
            }

            // The view is centered on the returned RowId even when the lookup found nothing and
            // the default 1 is still in place.
            this.ActiveView!.CenterRowIdInView(rowId);

            // The old selection is cleared outside the transaction, and the new selection is set
            // inside a Select TransactionUnit that the using block disposes at its end.
            this.SelectedStateData.ClearSelection();
            using (TransactionUnit? selectTransactionUnit =
                new TransactionUnit(TransactionId.Select, true))
            {
                // The helpers can add null entries through FirstOrDefault or GetRowByIndex, so
                // nulls are filtered out. With SelectResult false, the rows are only centered.
                if (rowData != null && this.SelectResult)
                {
                    foreach (var rowDataBit in rowData.Where(x => x != null))
                    {
                        rowDataBit.IsRowSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// The jump to column bit.
        /// </summary>
        private void JumpToColumn()
        {
            // Column index 0 is used for centering when the column lookup below returns null.
            var col = 0;
            // Entries past the last column are clamped to its ColumnNumber, e.g. 300 becomes 240
            // when the last column is 240.
            if (this.SelectedColumnNumber > this.SelectedStateData.LastColumn.ColumnNumber)
            {
                this.SelectedColumnNumber = this.SelectedStateData.LastColumn.ColumnNumber;
            }

            // Converts the one-based number to a zero-based index: column 5 becomes index 4. An
            // entry of 0 also maps to index 0, the same as column 1.
            var columData = this.SelectedColumnNumber == 0 ? this.SelectedStateData.GetColumnByIndex(this.SelectedColumnNumber) : this.SelectedStateData.GetColumnByIndex(this.SelectedColumnNumber - 1);
            if (columData != null)
            {
                col = columData.ColumnIndex;
            }

            // The view is centered before the selection changes, even when the lookup failed and
            // col is still 0.
            this.ActiveView!.CenterColumnIndexInView(col);

            this.SelectedStateData.ClearSelection();

            using (TransactionUnit? selectTransactionUnit = new TransactionUnit(TransactionId.Select, true))
            {
                // Only the column flag is set; with SelectResult false, the jump just clears the
                // selection and centers.
                if (columData != null && this.SelectResult)
                {
                    columData.IsColumnSelected = true;
                }
            }
        }

        /// <summary>
        /// The jump to needle bit.
        /// </summary>
        private void JumpToNeedle()
        {
            // Same clamp to the last column's number as in JumpToColumn.
            if (this.SelectedColumnNumber > this.SelectedStateData.LastColumn.ColumnNumber)
            {
                this.SelectedColumnNumber = this.SelectedStateData.LastColumn.ColumnNumber;
            }

            // Converts the one-based needle number to a zero-based index, e.g. needle 12 becomes
            // index 11.
            var columData = this.SelectedStateData.GetColumnByIndex(this.SelectedColumnNumber - 1);
            // Technic and RowId resolve a single row into bitRow, while the other options fill
            // rowData. At most one of the two blocks below therefore runs.
            IRowData? bitRow = null;
            var rowData = new List<IRowData>();

            switch (this.SelectedRowOption)
            {
                case RowOptions.Pattern:
                    rowData = this.JumpToNeedlePatternRow();
                    break;
                case RowOptions.Technic:
                    bitRow = this.JumpToNeedleTechnicRow();
                    break;
                case RowOptions.Jacquard:
                    rowData = this.JumpToNeedleJacquardRow();
                    break;
                case RowOptions.Sintral:
                    rowData = this.JumpToNeedleSintralRow();
                    break;
                case RowOptions.RowId:
                    bitRow = this.JumpToNeedleRowId();
                    break;
            }

            if (columData != null && bitRow != null)
            {
                this.SelectedStateData.ClearSelection();
                // CenterView gets the column index and the row's RowId.
                var row = bitRow.RowId;
                var col = columData.ColumnIndex;

                // Takes the writeable form of the row's needle selection data so the flag can be
                // set before it is stored back with Set.
                var needleSelection = bitRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                // OR-ing keeps any other SelectionKind flags already present at that needle.
                needleSelection[this.SelectedColumnNumber - 1] |= SelectionKind.Selection;

                this.ActiveView!.CenterView(col, row);
                using (TransactionUnit? selectTransactionUnit = new TransactionUnit(TransactionId.Select, true))
                {
                    // This single-row path writes the needle selection whatever SelectResult
                    // holds.
                    bitRow.Set(NeedleDataKind.Selection, needleSelection);
                }
            }

            if (rowData.Count > 0 && columData != null)
            {
                this.SelectedStateData.ClearSelection();
                var row = rowData.First().RowId;
                var col = columData.ColumnIndex;

                // Writeable selections are built for every row first, then stored together inside
                // one Select transaction.
                List<INeedleDataSelectionRw> needleSelections = new List<INeedleDataSelectionRw>();
                foreach (var rows in rowData)
                {
                    var needleSelection = rows.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                    needleSelection[this.SelectedColumnNumber - 1] |= SelectionKind.Selection;
                    needleSelections.Add(needleSelection);
                }

                // Centers on the RowId of the first resolved row; the other rows of the group are
                // selected but not centered.
                this.ActiveView!.CenterView(col, row);
                using (TransactionUnit? selectTransactionUnit = new TransactionUnit(TransactionId.Select, true))
                {
                    // This multi-row path writes the selections only when SelectResult is set.
                    if (rowData.Count == needleSelections.Count && this.SelectResult)
                    {
                        for (int i = 0; i < rowData.Count; i++)
                        {
                            rowData[i].Set(NeedleDataKind.Selection, needleSelections[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bounds for Technic state data; the column range is always 1 to the column count.
        /// </summary>
        private void GetMinMaxValueTechnicState()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            if (this.SelectedRowOption == RowOptions.Technic)
            {
                // Technic rows run from 1 to NrOfRows.
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfRows;
            }
            else if (this.SelectedRowOption == RowOptions.RowId)
            {
                // RowId bounds are the smallest and largest existing RowIds. Indexing the first
                // element needs at least one row.
                var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                this.MinimumRow = (int)rows[0].RowId;
                this.MaximumRow = (int)rows[rows.Count - 1].RowId;
            }
            else if (this.SelectedRowOption == RowOptions.Jacquard)
            {
                // Jacquard bounds come from the sorted numbers that are present. For example,
                // numbers {7, 3, 12} give 3..12, and rows without numbers are ignored.
                var rowNumbers = new List<int?>();
                foreach (var row in this.SelectedStateData.Rows)
                {
                    var jacquardNumber = row.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number;
                    if (jacquardNumber.HasValue)
                    {
                        rowNumbers.Add(jacquardNumber);
                    }
                }

                rowNumbers.Sort();

                var first = rowNumbers.Count > 0 ? rowNumbers.First() : null;
                var last = rowNumbers.Count > 0 ? rowNumbers.Last() : null;
                if (first.HasValue && last.HasValue)
                {
                    this.MinimumRow = first.Value;
                    this.MaximumRow = last.Value;
                }
                else
                {
                    // With no Jacquard numbers at all, the range collapses to 0..0.
                    this.MinimumRow = 0;
                    this.MaximumRow = 0;
                }
            }
            else if (this.SelectedRowOption == RowOptions.Sintral)
            {
                // Same scheme for Sintral row numbers: the sorted present values set the range,
                // and none at all gives 0..0.
                var rowNumbers = new List<int?>();
                foreach (var row in this.SelectedStateData.Rows)
                {
                    var jacquardNumber = row.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number;
                    if (jacquardNumber.HasValue)
                    {
                        rowNumbers.Add(jacquardNumber);
                    }
                }

                rowNumbers.Sort();

                var first = rowNumbers.Count > 0 ? rowNumbers.First() : null;
                var last = rowNumbers.Count > 0 ? rowNumbers.Last() : null;
                if (first.HasValue && last.HasValue)
                {
                    this.MinimumRow = first.Value;
                    this.MaximumRow = last.Value;
                }
                else
                {
                    this.MinimumRow = 0;
                    this.MaximumRow = 0;
                }
            }
            else
            {
                // Pattern, and any other option, uses visual rows 1..NrOfVisualRows.
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfVisualRows;
            }
        }

        /// <summary>
        /// Design state data distinguishes only RowId from everything else; every other option uses
        /// 1..NrOfRows.
        /// </summary>
        private void GetMinMaxValueDesignState()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            if (this.SelectedRowOption == RowOptions.RowId)
            {
                var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                this.MinimumRow = (int)rows[0].RowId;
                this.MaximumRow = (int)rows[rows.Count - 1].RowId;
            }
            else
            {
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfRows;
            }
        }

        /// <summary>
        /// Like the Technic case without Jacquard and Sintral: options other than Technic and RowId
        /// use 1..NrOfVisualRows.
        /// </summary>
        private void GetMinMaxValueExpandedState()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            if (this.SelectedRowOption == RowOptions.Technic)
            {
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfRows;
            }
            else if (this.SelectedRowOption == RowOptions.RowId)
            {
                var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                this.MinimumRow = (int)rows[0].RowId;
                this.MaximumRow = (int)rows[rows.Count - 1].RowId;
            }
            else
            {
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfVisualRows;
            }
        }

        private void GetMinMaxValueColorArrangement()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            // In ColorArrangement, the Technic range comes from the filtered row count when an
            // execution area exists. Otherwise it is NrOfRows minus 3 when any row is an
            // alternative excess width row, or minus 2 when none is. For example, NrOfRows 40
            // gives 37 or 38.
            if (this.SelectedRowOption == RowOptions.Technic)
            {
                this.MinimumRow = 1;
                if (this.executionArea != null)
                {
                    this.MaximumRow = this.executionArea.GetFilteredRows().Count;
                }
                else if (this.SelectedStateData?.Rows.Any(r => r.IsAlternativeExcessWidthRow()) ?? false)
                {
                    this.MaximumRow = this.SelectedStateData.NrOfRows - 3;
                }
                else
                {
                    this.MaximumRow = this.SelectedStateData.NrOfRows - 2;
                }
            }
            else if (this.SelectedRowOption == RowOptions.RowId)
            {
                // With a filter, RowId bounds span the filtered rows. Without one, they start at
                // the third-smallest RowId and end at the largest, or the second-largest when an
                // alternative excess width row exists. For example, RowIds 1..20 give 3..20 or
                // 3..19.
                if (this.executionArea != null)
                {
                    var filteredRows = this.executionArea.GetFilteredRows().OrderBy(x => x.RowId).ToList();
                    this.MinimumRow = (int)filteredRows[0].RowId;
                    this.MaximumRow = (int)filteredRows[filteredRows.Count - 1].RowId;
                }
                else
                {
                    var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                    this.MinimumRow = (int)rows[2].RowId;
                    if (this.SelectedStateData?.Rows.Any(r => r.IsAlternativeExcessWidthRow()) ?? false)
                    {
                        this.MaximumRow = (int)rows[rows.Count - 2].RowId;
                    }
                    else
                    {
                        this.MaximumRow = (int)rows[rows.Count - 1].RowId;
                    }
                }
            }
            else
            {
                // The Pattern range starts at the first row's VisualRowNumber and ends two below
                // NrOfVisualRows, e.g. 30 visual rows give a maximum of 28.
                this.MinimumRow = this.SelectedStateData.Rows[0].VisualRowNumber;
                this.MaximumRow = this.SelectedStateData.NrOfVisualRows - 2;
            }
        }

        private void GetMinMaxValueModuleArrangement()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            // In ModuleArrangement, the Technic maximum is the filtered row count when an
            // execution area exists, and otherwise NrOfRows minus 3, e.g. 40 gives 37.
            if (this.SelectedRowOption == RowOptions.Technic)
            {
                this.MinimumRow = 1;
                if (this.executionArea != null)
                {
                    this.MaximumRow = this.executionArea.GetFilteredRows().Count;
                }
                else
                {
                    this.MaximumRow = this.SelectedStateData.NrOfRows - 3;
                }
            }
            else if (this.SelectedRowOption == RowOptions.RowId)
            {
                // Without a filter, RowId bounds start at the fourth-smallest RowId: RowIds 1..20
                // give 4..20. With a filter, they span the filtered rows.
                if (this.executionArea != null)
                {
                    var filteredRows = this.executionArea.GetFilteredRows().OrderBy(x => x.RowId).ToList();
                    this.MinimumRow = (int)filteredRows[0].RowId;
                    this.MaximumRow = (int)filteredRows[filteredRows.Count - 1].RowId;
                }
                else
                {
                    var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                    this.MinimumRow = (int)rows[3].RowId;
                    this.MaximumRow = (int)rows[rows.Count - 1].RowId;
                }
            }
            else
            {
                // The Pattern range starts at the first row's VisualRowNumber and ends one below
                // NrOfVisualRows.
                this.MinimumRow = this.SelectedStateData.Rows[0].VisualRowNumber;
                this.MaximumRow = this.SelectedStateData.NrOfVisualRows - 1;
            }
        }

        private void GetMinMaxValuePatternElement()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            // PatternElement uses the plain Technic and RowId ranges. Only the Pattern minimum
            // differs, coming from the first row's VisualRowNumber instead of 1.
            if (this.SelectedRowOption == RowOptions.Technic)
            {
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfRows;
            }
            else if (this.SelectedRowOption == RowOptions.RowId)
            {
                var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                this.MinimumRow = (int)rows[0].RowId;
                this.MaximumRow = (int)rows[rows.Count - 1].RowId;
            }
            else
            {
                this.MinimumRow = this.SelectedStateData.Rows[0].VisualRowNumber;
                this.MaximumRow = this.SelectedStateData.NrOfVisualRows;
            }
        }

        private void GetMinMaxValueKnittingElement()
        {
            this.MinimumColumn = 1;
            this.MaximumColumn = this.SelectedStateData.Columns.ToList().Count;
            // KnittingElement uses the plain ranges: Technic 1..NrOfRows, RowId from the smallest
            // to the largest existing RowId, and otherwise 1..NrOfVisualRows.
            if (this.SelectedRowOption == RowOptions.Technic)
            {
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfRows;
            }
            else if (this.SelectedRowOption == RowOptions.RowId)
            {
                var rows = this.SelectedStateData.Rows.OrderBy(x => x.RowId).ToList();
                this.MinimumRow = (int)rows[0].RowId;
                this.MaximumRow = (int)rows[rows.Count - 1].RowId;
            }
            else
            {
                this.MinimumRow = 1;
                this.MaximumRow = this.SelectedStateData.NrOfVisualRows;
            }
        }

        private uint JumpToRowTechnicState(out List<IRowData> rowData)
        {
            // Returns 1 as the RowId when the selected option resolves no row.
            uint rowId = 1;
            rowData = new List<IRowData>();

            // Technic and Pattern entries are clamped to MaximumRow, which GetMinMaxValue computed
            // for the same option.
            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            // RowId entries are clamped to the largest existing RowId; ordering with Last needs at
            // least one row.
            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            switch (this.SelectedRowOption)
            {
                case RowOptions.Technic:
                    // Row n is taken at zero-based index n-1, e.g. 10 uses GetRowByIndex(9). An
                    // entry of 0 uses index 0, the same row as 1.
                    rowData.Add(this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber) : this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber - 1));

                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                case RowOptions.Pattern:
                    // Pattern entries gather all technic rows of that visual row from
                    // SinglePattern.TechnicState, with 0 treated as visual row 1. Other state data
                    // leaves the list empty and the RowId at 1.
                    if (this.SelectedStateData is ITechnicStateData selectedStateData)
                    {
                        rowData.AddRange(this.SelectedRowNumber == 0
                            ? selectedStateData.SinglePattern.TechnicState!.GetRowsOfVisualRow(this.SelectedRowNumber + 1)
                            : selectedStateData.SinglePattern.TechnicState!.GetRowsOfVisualRow(this.SelectedRowNumber));
                    }

                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                case RowOptions.Jacquard:
                    {
                        // Every row whose Jacquard number equals the entry is taken, and the view
                        // centers on the first of them in Rows order. This number is not clamped;
                        // OnGoToCommandExecute has already checked it against the bounds.
                        var selectedRowData = this.SelectedStateData.Rows.Where(r => r.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number == this.SelectedRowNumber);
                        rowData.AddRange(selectedRowData);
                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }

                        break;
                    }

                case RowOptions.Sintral:
                    {
                        // Same as the Jacquard case, matching on the Sintral row number.
                        var selectedRowData = this.SelectedStateData.Rows.Where(r => r.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number == this.SelectedRowNumber);
                        rowData.AddRange(selectedRowData);
                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }

                        break;
                    }

                default:
                    // First throws when no row has that RowId; in RowId mode, OnGoToCommandExecute
                    // has already confirmed such a row exists.
                    rowData.Add(this.SelectedStateData.Rows.First(x => x.RowId == this.SelectedRowNumber));
                    rowId = (uint)this.SelectedRowNumber;
                    break;
            }

            return rowId;
        }

        private uint JumpToRowExpandedState(out List<IRowData> rowData)
        {
            uint rowId = 1;
            rowData = new List<IRowData>();

            // Same clamping as the Technic state: Technic and Pattern entries are limited to
            // MaximumRow, and RowId entries to the largest RowId.
            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            switch (this.SelectedRowOption)
            {
                case RowOptions.Technic:
                    // Same index mapping as the Technic state: entry n uses index n-1, and 0 uses
                    // index 0.
                    rowData.Add(this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber) : this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber - 1));
                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                case RowOptions.Pattern:
                    // Pattern rows come from SinglePattern.ExpandedState, with visual row 0
                    // treated as 1. Without an expanded state, nothing is added and the returned
                    // RowId stays 1.
                    if (this.SelectedStateData is IExpandedStateData selectedStateData
                                                 && selectedStateData.SinglePattern.ExpandedState != null)
                    {
                        IEnumerable<IRowData> rowDatum = this.SelectedRowNumber == 0 ? selectedStateData.SinglePattern.ExpandedState.GetRowsOfVisualRow(this.SelectedRowNumber + 1) : selectedStateData.SinglePattern.ExpandedState.GetRowsOfVisualRow(this.SelectedRowNumber);
                        rowData.AddRange(rowDatum);
                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }
                    }

                    break;
                default:
                    // Matches the entry against RowId with First, which throws when no such row
                    // exists.
                    rowData.Add(this.SelectedStateData.Rows.First(x => x.RowId == this.SelectedRowNumber));
                    rowId = (uint)this.SelectedRowNumber;
                    break;
            }

            return rowId;
        }

        private uint JumpToRowDesignState(out List<IRowData> rowData)
        {
            uint rowId = 1;
            rowData = new List<IRowData>();

            // Design state data clamps only Pattern entries to MaximumRow and RowId entries to the
            // largest RowId.
            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            if (this.SelectedRowOption == RowOptions.Pattern)
            {
                // Pattern entry n uses row index n-1, and 0 uses index 0; MaximumRow here is
                // NrOfRows, from GetMinMaxValueDesignState.
                rowData.Add(this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber) : this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber - 1));
                if (rowData.Count > 0)
                {
                    rowId = rowData.First().RowId;
                }
            }
            else
            {
                // FirstOrDefault may add null. The RowId is then set only when a row was found, so
                // a missing RowId centers on 1, and JumpToRow skips the null entry when selecting.
                rowData.Add(this.SelectedStateData.Rows.FirstOrDefault(x => x.RowId == this.SelectedRowNumber));
                if (rowData.First() != null)
                {
                    rowId = (uint)this.SelectedRowNumber;
                }
            }

            return rowId;
        }

        private uint JumpToRowColorArrangement(out List<IRowData> rowData)
        {
            uint rowId = 1;
            rowData = new List<IRowData>();

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            // The largest RowId is taken from LastRow here instead of by ordering all rows.
            var highestRow = this.SelectedStateData.LastRow.RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            IEnumerable<IRowData> rowDatum;
            switch (this.SelectedRowOption)
            {
                case RowOptions.Technic:
                    // The Technic lookup reads the execution area's filtered rows and requires the
                    // filter to be present. With an alternative excess width row, entry n looks
                    // for RowNumber n+3 (0 looks for 4); otherwise n+2 (0 looks for 3). For
                    // example, entry 5 finds RowNumber 8 or 7.
                    if (this.SelectedStateData?.Rows.Any(r => r.IsAlternativeExcessWidthRow()) ?? false)
                    {
                        rowData.Add(this.SelectedRowNumber == 0 ? this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 4) : this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 3));
                    }
                    else
                    {
                        rowData.Add(this.SelectedRowNumber == 0 ? this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 3) : this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 2));
                    }

                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                case RowOptions.Pattern:
                    // Pattern entry n looks up visual row n+2, and 0 looks up 3. For example,
                    // entry 5 gathers the rows of visual row 7.
                    rowDatum = this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 3) : this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 2);
                    rowData.AddRange(rowDatum);
                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                default:
                    rowData.Add(this.SelectedStateData.Rows.First(x => x.RowId == this.SelectedRowNumber));
                    rowId = (uint)this.SelectedRowNumber;
                    break;
            }

            return rowId;
        }

        private uint JumpToRowModuleArrangement(out List<IRowData> rowData)
        {
            uint rowId = 1;
            rowData = new List<IRowData>();

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            IEnumerable<IRowData> rowDatum;
            switch (this.SelectedRowOption)
            {
                case RowOptions.Technic:
                    // In ModuleArrangement, Technic entry n looks for RowNumber n+3 in the
                    // filtered rows, and 0 looks for 4. For example, 5 finds RowNumber 8. First
                    // throws when no such row exists.
                    rowData.Add(this.SelectedRowNumber == 0 ? this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 4) : this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 3));
                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                case RowOptions.Pattern:
                    // Pattern entry n looks up visual row n+1, and 0 looks up 2.
                    rowDatum = this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 2) : this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 1);
                    rowData.AddRange(rowDatum);
                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                default:
                    rowData.Add(this.SelectedStateData.Rows.First(x => x.RowId == this.SelectedRowNumber));
                    rowId = (uint)this.SelectedRowNumber;
                    break;
            }

            return rowId;
        }

        private uint JumpToRowPatterElement(out List<IRowData> rowData)
        {
            uint rowId = 1;
            rowData = new List<IRowData>();

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            switch (this.SelectedRowOption)
            {
                case RowOptions.Technic:
                    // PatternElement matches the Technic entry against RowNumber directly, with 0
                    // treated as 1; First throws when no row matches.
                    rowData.Add(this.SelectedRowNumber == 0 ? this.SelectedStateData.Rows.First(x => x.RowNumber == this.SelectedRowNumber + 1) : this.SelectedStateData.Rows.First(x => x.RowNumber == this.SelectedRowNumber));
                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }
                    break;
                case RowOptions.Pattern:
                    // The Pattern entry is passed unchanged as the visual row number, with no
                    // special case for 0.
                    IEnumerable<IRowData> rowDatum = this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber);
                    rowData.AddRange(rowDatum);
                    if (rowData.Count > 0)
                    {
                        rowId = rowData.First().RowId;
                    }

                    break;
                default:
                    rowData.Add(this.SelectedStateData.Rows.First(x => x.RowId == this.SelectedRowNumber));
                    rowId = (uint)this.SelectedRowNumber;
                    break;
            }

            return rowId;
        }

        private uint JumpToRowKnittingElement(out List<IRowData> rowData)
        {
            uint rowId = 1;
            rowData = new List<IRowData>();
            // Rereads the filter from the view so the lookups use its current execution area.
            this.executionArea = this.ActiveView!.NeedleExecutionAreaFilter;

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            switch (this.SelectedRowOption)
            {
                case RowOptions.Technic:
                    if (this.executionArea != null)
                    {
                        // With a filter, entry 0 looks for RowNumber 2 and other entries for their
                        // own value, the same mapping IsRowHidden uses. FirstOrDefault can add
                        // null here.
                        rowData.Add(this.SelectedRowNumber == 0 ? this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowNumber == this.SelectedRowNumber + 2) : this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowNumber == this.SelectedRowNumber));

                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }
                    }
                    else
                    {
                        // Without a filter, the entry is matched against RowNumber in all rows;
                        // First throws when none matches.
                        rowData.Add(
                            this.SelectedStateData.Rows.First(x => x.RowNumber == this.SelectedRowNumber));

                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }
                    }

                    break;
                case RowOptions.Pattern:
                    IEnumerable<IRowData> rowDatum;
                    if (this.executionArea != null)
                    {
                        // With a filter, the rows of visual row n are collected from the filtered
                        // rows, and 0 is treated as 1. Without a filter, GetRowsOfVisualRow gets n
                        // unchanged.
                        rowDatum = this.SelectedRowNumber == 0 ? this.executionArea.GetFilteredRows().Where(x => x.VisualRowNumber == this.SelectedRowNumber + 1) : this.executionArea.GetFilteredRows().Where(x => x.VisualRowNumber == this.SelectedRowNumber);
                        rowData.AddRange(rowDatum);
                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }
                    }
                    else
                    {
                        rowDatum = this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber);
                        rowData.AddRange(rowDatum);
                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }
                    }

                    break;
                default:
                    if (this.executionArea != null)
                    {
                        // The RowId lookup searches the filtered rows when a filter exists,
                        // otherwise all rows. FirstOrDefault can add null.
                        rowData.Add(this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowId == this.SelectedRowNumber));

                        if (rowData.Count > 0)
                        {
                            rowId = rowData.First().RowId;
                        }
                    }
                    else
                    {
                        rowData.Add(this.SelectedStateData.Rows.FirstOrDefault(x => x.RowId == this.SelectedRowNumber));

                        if (rowData.Count > 0)
                        {
                            rowId = (uint)this.SelectedRowNumber;
                        }
                    }

                    break;
            }

            return rowId;
        }

        /// <summary>
        /// Returns every row of the chosen visual row for a needle jump. The per-kind offsets match
        /// those in the JumpToRow helpers.
        /// </summary>
        private List<IRowData> JumpToNeedlePatternRow()
        {
            var rowData = new List<IRowData>();
            // Rereads the filter from the view so the KnittingElement lookup uses its current
            // execution area.
            this.executionArea = this.ActiveView!.NeedleExecutionAreaFilter;

            // Only Pattern entries are clamped here, against MaximumRow for the current state
            // kind.
            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Pattern)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }


            switch (this.SelectedStateData.StateKind)
            {
                case StateKind.ColorArrangement:
                    // ColorArrangement uses visual row n+2, and 0 uses 3. For example, 4 gives
                    // visual row 6.
                    IEnumerable<IRowData> rowDatum = this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 3) : this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 2);
                    rowData.AddRange(rowDatum);
                    break;
                case StateKind.ModuleArrangement:
                    // ModuleArrangement uses visual row n+1, and 0 uses 2.
                    IEnumerable<IRowData> rowDatum1 = this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 2) : this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 1);
                    rowData.AddRange(rowDatum1);
                    break;
                case StateKind.KnittingElement:
                    // KnittingElement matches VisualRowNumber n directly in the filtered rows, or
                    // calls GetRowsOfVisualRow(n) without a filter; 0 is not remapped.
                    if (this.executionArea != null)
                    {
                        var rowsDatum = this.executionArea.GetFilteredRows().Where(x => x.VisualRowNumber == this.SelectedRowNumber);
                        rowData.AddRange(rowsDatum);
                    }
                    else
                    {
                        var rowsDatum = this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber);
                        rowData.AddRange(rowsDatum);
                    }

                    break;
                case StateKind.PatternElement:
                    // PatternElement passes n unchanged.
                    IEnumerable<IRowData> defaultRowDatum = this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber);
                    rowData.AddRange(defaultRowDatum);
                    break;
                default:
                    // Other kinds treat 0 as visual row 1 and pass every other entry unchanged.
                    IEnumerable<IRowData> befaultRowDatum = this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber + 1) : this.SelectedStateData.GetRowsOfVisualRow(this.SelectedRowNumber);
                    rowData.AddRange(befaultRowDatum);
                    break;
            }

            return rowData;
        }

        /// <summary>
        /// Resolves the single row for a Technic needle jump. It can return null from
        /// FirstOrDefault or GetRowByIndex, and JumpToNeedle then skips the selection.
        /// </summary>
        private IRowData JumpToNeedleTechnicRow()
        {
            this.executionArea = this.ActiveView!.NeedleExecutionAreaFilter;

            // Technic entries are clamped to MaximumRow before the lookup.
            if (this.SelectedRowNumber > this.MaximumRow && this.SelectedRowOption == RowOptions.Technic)
            {
                this.SelectedRowNumber = this.MaximumRow;
            }

            IRowData rowData;
            switch (this.SelectedStateData.StateKind)
            {
                case StateKind.ColorArrangement:
                    // ColorArrangement uses the same filtered RowNumber offsets as
                    // JumpToRowColorArrangement: n+3 (0 looks for 4) with an alternative excess
                    // width row, otherwise n+2 (0 looks for 3).
                    if (this.SelectedStateData?.Rows.Any(r => r.IsAlternativeExcessWidthRow()) ?? false)
                    {
                        rowData = this.SelectedRowNumber == 0 ? this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 4) : this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 3);
                    }
                    else
                    {
                        rowData = this.SelectedRowNumber == 0 ? this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 3) : this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 2);
                    }

                    break;
                case StateKind.ModuleArrangement:
                    // ModuleArrangement looks for RowNumber n+3 in the filtered rows, and 0 looks
                    // for 4; First throws when none matches.
                    rowData = this.SelectedRowNumber == 0 ? this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 4) : this.executionArea!.GetFilteredRows().First(x => x.RowNumber == this.SelectedRowNumber + 3);
                    break;
                case StateKind.KnittingElement:
                    // KnittingElement matches RowNumber n, with 0 not remapped. It searches the
                    // filtered rows when a filter exists, otherwise all rows.
                    rowData = this.executionArea != null ? this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowNumber == this.SelectedRowNumber) : this.SelectedStateData.Rows.First(x => x.RowNumber == this.SelectedRowNumber);
                    break;
                default:
                    // Other kinds take zero-based index n-1, and 0 uses index 0.
                    rowData = this.SelectedRowNumber == 0 ? this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber) : this.SelectedStateData.GetRowByIndex(this.SelectedRowNumber - 1);
                    break;
            }

            return rowData;
        }

        private List<IRowData> JumpToNeedleJacquardRow()
        {
            var rowData = new List<IRowData>();

            // Collects every row whose Jacquard number equals the entry. No clamping happens here;
            // OnGoToCommandExecute has already checked the number against the bounds.
            var selectedRowData = this.SelectedStateData.Rows.Where(r => r.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number == this.SelectedRowNumber);
            rowData.AddRange(selectedRowData);

            return rowData;
        }

        private List<IRowData> JumpToNeedleSintralRow()
        {
            var rowData = new List<IRowData>();

            // Same as the Jacquard lookup, matching on the Sintral row number.
            var selectedRowData = this.SelectedStateData.Rows.Where(r => r.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number == this.SelectedRowNumber);
            rowData.AddRange(selectedRowData);

            return rowData;
        }

        private IRowData JumpToNeedleRowId()
        {
            // Rereads the filter from the view so the KnittingElement lookup uses its current
            // execution area.
            this.executionArea = this.ActiveView!.NeedleExecutionAreaFilter;

            IRowData rowData;
            // Entries above the largest RowId are clamped to it; ordering with Last needs at least
            // one row.
            var highestRow = this.SelectedStateData.Rows.OrderBy(r => r.RowId).Last().RowId;
            if (this.SelectedRowNumber > highestRow && this.SelectedRowOption == RowOptions.RowId)
            {
                this.SelectedRowNumber = (int)highestRow;
            }

            switch (this.SelectedStateData.StateKind)
            {
                case StateKind.ColorArrangement:
                    rowData = this.SelectedStateData.Rows.FirstOrDefault(x => x.RowId == this.SelectedRowNumber);
                    break;
                case StateKind.ModuleArrangement:
                    // ModuleArrangement uses First, which throws when no row has that RowId. The
                    // other kinds use FirstOrDefault and return null, so JumpToNeedle skips the
                    // selection.
                    rowData = this.SelectedStateData.Rows.First(x => x.RowId == this.SelectedRowNumber);
                    break;
                case StateKind.KnittingElement:
                    // KnittingElement searches the filtered rows when a filter exists, otherwise
                    // all rows.
                    rowData = this.executionArea != null ? this.executionArea.GetFilteredRows().FirstOrDefault(x => x.RowId == this.SelectedRowNumber) : this.SelectedStateData.Rows.FirstOrDefault(x => x.RowId == this.SelectedRowNumber);
                    break;
                default:
                    rowData = this.SelectedStateData.Rows.FirstOrDefault(x => x.RowId == this.SelectedRowNumber);
                    break;
            }

            return rowData;
        }
    }
}
