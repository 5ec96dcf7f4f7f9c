using Phx.Components.ApplicationResources;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.ApplicationService;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.VmControls.Shape.ShapeFormulaEditor
{
    /// <summary>
    /// View model of the Grading formula editor dialog.
    /// </summary>
    [HelpTopic(HelpTopicId.ShapesGradingFormulaEditor)]
    public class ShapeFormulaEditorViewModel : ViewModelBase
    {
        private readonly ITableItemDimensioningViewModel dimensionItem;
        private readonly ITableItemFormulaViewModel formulaItem;
        private int caretPosition;
        private short correctionValue;
        private string formulaExpression;
        private string formulaName;
        private bool hasNameError;
        private bool isNewFormula;
        private Key16 key;
        private string selectedFormulaText;
        private ITableItemRefMeasurementOrFormulaBaseViewModel selectedMeasurement;
        private int selectionStartPosition;

        /// <summary>
        /// Gets the global status.
        /// </summary>
        /// <value>The global status.</value>
        public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeFormulaEditorViewModel" /> class based on an existing formula.
        /// </summary>
        /// <param name="tableItemFormulaViewModel">ITableItemFormulaViewModel.</param>
        public ShapeFormulaEditorViewModel(ITableItemFormulaViewModel tableItemFormulaViewModel)
            : this()
        {
            // IsNewFormula already defaults to false, so this assignment does not trigger the
            // setter's clearing of the expression. The expression is assigned afterwards anyway.
            IsNewFormula = false;
            ShowCorrectionValue = false;
            this.formulaItem = tableItemFormulaViewModel;
            // ShapeCollectionViewModel must be set before MeasurementItems is read below, because
            // that list is built from its grading tables.
            this.ShapeCollectionViewModel = tableItemFormulaViewModel.ShapeCollectionViewModel;
            // This subscription is removed in Cleanup. Without Cleanup, the table item keeps this
            // view model alive.
            this.formulaItem.ItemChanged += this.OnFormulaChanged;
            this.FormulaExpression = tableItemFormulaViewModel.UserFormatFormulaExpression;
            this.FormulaName = tableItemFormulaViewModel.Description;
            this.selectedMeasurement = this.MeasurementItems.FirstOrDefault();
            // The caret starts at the end of the text, where the bracket search is skipped.
            this.CaretPosition = this.FormulaExpression.Length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeFormulaEditorViewModel" /> class based on specific dimension rule.
        /// </summary>
        /// <param name="tableItemDimensioningViewModel">ITableItemDimensioningViewModel table item.</param>
        public ShapeFormulaEditorViewModel(ITableItemDimensioningViewModel tableItemDimensioningViewModel)
            : this()
        {
            // The backing field is set directly, so the setter's clearing of the expression does
            // not run.
            this.isNewFormula = false;
            this.ShowCorrectionValue = true;

            this.dimensionItem = tableItemDimensioningViewModel;
            // This handler is attached to the size-specific view model current at construction.
            // Cleanup detaches it from whatever CurrentSizeSpecificDimensioningViewModel returns
            // at that time.
            this.dimensionItem.CurrentSizeSpecificDimensioningViewModel.ItemChanged += this.OnDimensioningCorrectionChanged;

            this.ShapeCollectionViewModel = tableItemDimensioningViewModel.ShapeCollectionViewModel;
            // The correction starts from the table value. SaveFormulaExpression compares against
            // that table value to decide whether to write a correction.
            this.CorrectionValue = tableItemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.CorrectionInStitches;

            this.formulaItem = tableItemDimensioningViewModel.FormulaViewModel;
            this.formulaItem.ItemChanged += this.OnFormulaChanged;
            this.FormulaName = tableItemDimensioningViewModel.FormulaViewModel.Description;
            this.FormulaExpression = tableItemDimensioningViewModel.FormulaViewModel.UserFormatFormulaExpression;
            this.selectedMeasurement = this.MeasurementItems.FirstOrDefault();
            this.CaretPosition = this.FormulaExpression.Length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeFormulaEditorViewModel" /> class based for a new formula.
        /// </summary>
        /// <param name="shapeCollectionViewModel">shapeCollectionViewModel.</param>
        public ShapeFormulaEditorViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
            : this()
        {
            // Fields are written directly here, so no property notifications are raised while the
            // dialog is being set up.
            this.isNewFormula = true;
            this.ShowCorrectionValue = false;

            this.ShapeCollectionViewModel = shapeCollectionViewModel;
            this.formulaExpression = string.Empty;
            // A new formula starts with the next default name offered by the formula table.
            this.formulaName = this.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.GetNewItemText();
            this.selectedMeasurement = this.MeasurementItems.FirstOrDefault();

            this.CaretPosition = this.FormulaExpression.Length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeFormulaEditorViewModel" /> class.
        /// </summary>
        public ShapeFormulaEditorViewModel()
        {
            // All three subscriptions are on the shared selection service and are removed in
            // Cleanup. Cleanup must be called, otherwise the service keeps this instance alive and
            // it keeps reacting to selection changes.
            this.GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItemsChanged += this.OnSelectedConcreteDimensionChanged;
            this.GlobalStatus.SelectionService.SelectedMeasurementViewModels.SelectedItemsChanged += this.OnSelectedMeasurementChanged;
            this.GlobalStatus.SelectionService.SelectedFormulaViewModels.SelectedItemsChanged += this.OnSelectedFormulaChanged;
        }

        /// <summary>
        /// Gets Margin to use in "Add Formula" mode.
        /// </summary>
        /// <value>Margin to use in "Add Formula" mode.</value>
        public Thickness AsNewFormulaMargin => this.IsNewFormula ? new Thickness(-10) : new Thickness(0);

        /// <summary>
        /// Gets or sets the caret position.
        /// </summary>
        /// <value>The caret position.</value>
        public int CaretPosition
        {
            get => this.caretPosition;
            set
            {
                // Unchanged values return early. Otherwise every caret notification from the view
                // would repeat the bracket search and rewrite the global selection.
                if (this.CaretPosition != value)
                {
                    this.caretPosition = value;
                    // The bracket search runs only when the caret is strictly inside the text.
                    // With the caret at or past the end there is nothing after it to match. This
                    // also keeps the Substring calls in SelectFormulaMeasurement from being given
                    // a start beyond the string.
                    if (this.FormulaExpression.Length > value)
                    {
                        this.SelectFormulaMeasurement();
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the correction value.
        /// </summary>
        /// <value>The correction value.</value>
        /// <remarks> Changes that go out of scope are directly send to the underlying business objects.</remarks>
        public short CorrectionValue
        {
            get => this.correctionValue;
            set
            {
                if (this.CorrectionValue != value)
                {
                    this.correctionValue = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the description validation error text.
        /// </summary>
        /// <value>The description validation error text.</value>
        public string DescriptionValidationErrorText => this.Translation[TranslationText.Table_ShapeMeasurement_ColumnDescription_ErrorText].ToString();

        /// <summary>
        /// Gets item dimension.
        /// </summary>
        /// <value>The item dimension.</value>
        public ITableItemDimensioningViewModel DimensionItem => this.dimensionItem;

        /// <summary>
        /// Gets or sets the formula expression.
        /// </summary>
        /// <value>The formula expression.</value>
        /// <remarks> Changes that go out of scope are directly send to the underlying business objects.</remarks>
        public string FormulaExpression
        {
            // The getter never returns null. Callers can use Length, Insert and Substring without
            // checks even before an expression is set.
            get => this.formulaExpression ?? string.Empty;
            set
            {
                if (this.formulaExpression != value)
                {
                    this.formulaExpression = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the formula item.
        /// </summary>
        /// <value>The formula item.</value>
        public ITableItemFormulaViewModel FormulaItem => this.formulaItem;

        /// <summary>
        /// Gets or sets the name of the formula.
        /// </summary>
        /// <value>The name of the formula.</value>
        /// <remarks> Changes that go out of scope are directly send to the underlying business objects.</remarks>
        public string FormulaName
        {
            get => this.formulaName;
            set
            {
                if (this.FormulaName != value)
                {
                    this.formulaName = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether there is an error in the formula name.
        /// </summary>
        /// <value>A value indicating whether there is an error in the formula name.</value>
        public bool HasNameError
        {
            get => this.hasNameError;
            set
            {
                if (this.HasNameError != value)
                {
                    this.hasNameError = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a new formula.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is new formula; otherwise, <c>false</c>.
        /// </value>
        /// <remarks> Changes that go out of scope are directly send to the underlying business objects.</remarks>
        public bool IsNewFormula
        {
            get => this.isNewFormula;
            set
            {
                if (this.IsNewFormula != value)
                {
                    this.isNewFormula = value;
                    // Changing the mode clears the expression. The backing field is written
                    // directly, so no separate change notification is raised for
                    // FormulaExpression.
                    this.formulaExpression = string.Empty;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public Key16 Key
        {
            get => this.key;
            set
            {
                // There is no equality check, so every assignment raises a change notification.
                this.key = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the maximum correction value.
        /// </summary>
        /// <value>The maximum correction value.</value>
        public double MaximumCorrectionValue => ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MaxValue_cm;

        /// <summary>
        /// Gets the measurement items.
        /// </summary>
        /// <value>The measurement items.</value>
        public IEnumerable<ITableItemRefMeasurementOrFormulaBaseViewModel> MeasurementItems
        {
            get
            {
                var measurementList = new List<ITableItemRefMeasurementOrFormulaBaseViewModel>();

                var measurements = this.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.OrderBy(itm => itm.Index);
                var formulas = this.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.OrderBy(itm => itm.Index);

                measurementList.AddRange(measurements);
                // A null entry separates measurements from formulas in the list. The
                // SelectedMeasurementItem setter ignores null, so the separator can never become
                // the selection or be inserted.
                measurementList.Add(null);
                measurementList.AddRange(formulas);

                return measurementList;
            }
        }

        /// <summary>
        /// Gets the minimum correction value.
        /// </summary>
        /// <value>The minimum correction value.</value>
        public double MinimumCorrectionValue => ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MinValue_cm;

        /// <summary>
        /// Gets or sets the selected formula measurement text.
        /// </summary>
        /// <value>The selected formula measurement text.</value>
        public string SelectedFormulaText
        {
            get => this.selectedFormulaText;
            set
            {
                // This is set from the view on every selection change. An empty value makes the
                // next insert go to the caret instead of replacing text.
                this.selectedFormulaText = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected measurement item.
        /// </summary>
        /// <value>The measurement item.</value>
        public ITableItemRefMeasurementOrFormulaBaseViewModel SelectedMeasurementItem
        {
            get => this.selectedMeasurement;
            set
            {
                // Setting the selection inserts the item into the expression immediately. Null and
                // the current item are ignored, so re-selecting the same entry inserts nothing.
                if (value != null && this.selectedMeasurement != value)
                {
                    this.selectedMeasurement = value;
                    this.OnAutoPropertyChanged();
                    this.InsertSelectedItemInFormulaExpression();
                }
            }
        }

        /// <summary>
        ///  Gets or sets the selection start position.
        /// </summary>
        /// <value>The selection start position.</value>
        public int SelectionStartPosition
        {
            get => this.selectionStartPosition;
            set
            {
                this.selectionStartPosition = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the shape collection view model.
        /// </summary>
        /// <value>The shape collection view model.</value>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether [show correction value].
        /// </summary>
        /// <value><c>true</c> if [show correction value]; otherwise, <c>false</c>.</value>
        public bool ShowCorrectionValue { get; }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public override void Cleanup()
        {
            // formulaItem and dimensionItem are null depending on which constructor ran, so each
            // unsubscribe is guarded.
            if (this.formulaItem != null)
            {
                this.formulaItem.ItemChanged -= this.OnFormulaChanged;
            }

            if (this.dimensionItem != null)
            {
                this.dimensionItem.CurrentSizeSpecificDimensioningViewModel.ItemChanged -= this.OnDimensioningCorrectionChanged;
            }

            this.GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItemsChanged -= this.OnSelectedConcreteDimensionChanged;
            this.GlobalStatus.SelectionService.SelectedMeasurementViewModels.SelectedItemsChanged -= this.OnSelectedMeasurementChanged;
            this.GlobalStatus.SelectionService.SelectedFormulaViewModels.SelectedItemsChanged -= this.OnSelectedFormulaChanged;
        }

        /// <summary>
        /// Inserts the selected measurement item in the formula expression text at the caret position.
        /// </summary>
        public void InsertSelectedItemInFormulaExpression()
        {
            if (this.SelectedMeasurementItem != null)
            {
                var infoBeforeChanging = this.CaretPosition;
                if (!string.IsNullOrEmpty(this.SelectedFormulaText))
                {
                    var selectionStart = this.SelectionStartPosition;
                    // When text is selected, this replaces it with the bracketed reference. It
                    // removes SelectedFormulaText.Length characters starting at
                    // SelectionStartPosition, so the two values must describe a range that lies
                    // inside the current expression.
                    this.FormulaExpression = this.FormulaExpression.Remove(selectionStart, this.SelectedFormulaText.Length);
                    this.FormulaExpression = this.FormulaExpression.Insert(selectionStart, "[" + this.SelectedMeasurementItem.Description + "] ");
                    this.CaretPosition = selectionStart + this.SelectedMeasurementItem.Description.Length + 3;
                }
                else
                {
                    // With no selection, the reference is inserted at the caret as "[" +
                    // Description + "] ". For a description of length n, that adds n + 3
                    // characters.
                    this.FormulaExpression = this.FormulaExpression.Insert(this.CaretPosition, "[" + this.SelectedMeasurementItem.Description + "] ");
                    // The caret moves past the inserted brackets and the trailing space. For
                    // example, inserting "Chest" at caret 4 adds "[Chest] " (8 characters) and
                    // leaves the caret at 4 + 5 + 3 = 12. The caret is captured before the insert
                    // so the arithmetic uses the original position.
                    this.CaretPosition = infoBeforeChanging + this.SelectedMeasurementItem.Description.Length + 3;
                }
            }
        }

        /// <summary>
        /// Saves the formula expression.
        /// </summary>
        /// <returns>True if success; otherwise, false.</returns>
        /// <exception cref="ArgumentException">ShapingBase is not ShapingGrading.</exception>
        public bool SaveFormulaExpression()
        {
            // The description, the correction and the expression are written inside one
            // transaction unit for the formula editor.
            using (new TransactionUnit(TransactionId.FormulaEditor, true))
            {
                // Save the formula name first, because if the old name is needed in case of an error.
                this.FormulaItem.Description = this.FormulaName;

                // Saving requires the current shaping to be a grading shaping. Any other shaping
                // throws before the correction or expression is written.
                var shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
                if (shapingGrading == null)
                {
                    throw new ArgumentException("ShapingBase is not ShapingGrading");
                }

                // ShowCorrectionValue is true only when the dimensioning constructor ran, and that
                // constructor always sets dimensionItem. The correction is written only when it
                // differs from the value held by the table item.
                if (this.ShowCorrectionValue && this.dimensionItem.CurrentSizeSpecificDimensioningViewModel.CorrectionInStitches != this.CorrectionValue)
                {
                    shapingGrading.MeasurementBusiness.SetCorrectionInStitches(this.dimensionItem, this.dimensionItem.CurrentSizeSpecificDimensioningViewModel.ShapeSizeDataViewModel, this.CorrectionValue);
                }

                // The business layer returns false when the expression is rejected. In that case
                // the error details are read back from FormulaItem.
                var ret = shapingGrading.MeasurementBusiness.SetFormulaExpression(this.formulaItem, this.formulaExpression);

                if (!ret)
                {
                    // Another version moved the caret to the position its invalid operator error
                    // names; no error here gives a position.
                    if (false /* other version: this.FormulaItem.FormulaError == FormulaError.RefInvalidOperator (no such error here) */ && int.TryParse(this.FormulaItem.ErrorParameters.First(), out var caretPos))
                    {
                        this.CaretPosition = caretPos;
                    }

                    // The message box shows the error after any caret move. The method still
                    // returns false so the caller can keep the dialog open.
                    PhxMessageBox.Show(this.FormulaItem.GetErrorMessage(), TranslationManager.Translation[TranslationText.Error].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return ret;
            }
        }

        /// <summary>
        /// Called when Dimensioning correction changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs{T}" /> instance containing the event data.</param>
        private void OnDimensioningCorrectionChanged(object sender, EventArgs<SizeSpecificDimensioningViewModelProperties> e)
        {
            var arg = e.Argument;
            // A stitch change refreshes the shown value from CorrectionInStitches. That keeps the
            // dialog in step with edits made in the table.
            if (arg == SizeSpecificDimensioningViewModelProperties.CorrectionInStitches || false /* other version: arg == SizeSpecificDimensioningViewModelProperties.DigitallySetCorrectionInCurrentUnit (no such property here) */)
            {
                this.CorrectionValue = this.DimensionItem.CurrentSizeSpecificDimensioningViewModel.CorrectionInStitches;
            }
        }

        /// <summary>
        /// Called when the formula changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs{T}" /> instance containing the event data.</param>
        private void OnFormulaChanged(object sender, EventArgs<TableItemRefFormulaProperties> e)
        {
            var arg = e.Argument;

            // Edits made to the formula elsewhere are mirrored into the dialog fields. Saving
            // therefore also echoes back through this handler.
            if (arg == TableItemRefFormulaProperties.Description)
            {
                this.FormulaName = this.formulaItem.Description;
            }
            else if (arg == TableItemRefFormulaProperties.FormulaExpression || false /* other version: arg == TableItemRefFormulaProperties.AbsoluteExpressionRef (no such property here) */)
            {
                this.FormulaExpression = this.formulaItem.UserFormatFormulaExpression;
            }
        }

        /// <summary>
        /// Called when selected concrete dimension changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs{T}" /> instance containing the event data.</param>
        private void OnSelectedConcreteDimensionChanged(object sender, EventArgs<IEnumerable<IConcreteDimensioningViewModel>> e)
        {
            foreach (var tableItemMeasurementViewModel in this.GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItems)
            {
                // Only the last selected item remains in selectedMeasurement after the loop. The
                // backing field is written directly, so no insertion into the expression happens.
                // If the item is not in MeasurementItems, the field becomes null.
                var item = this.MeasurementItems.FirstOrDefault(itm => itm == tableItemMeasurementViewModel.TableItemDimensioningViewModel.MeasurementOrFormulaBaseViewModel);
                this.selectedMeasurement = item;
                this.OnPropertyChanged(() => this.SelectedMeasurementItem);
            }
        }

        /// <summary>
        /// Called when selected formula changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs{T}" /> instance containing the event data.</param>
        private void OnSelectedFormulaChanged(object sender, EventArgs<IEnumerable<ITableItemFormulaViewModel>> e)
        {
            foreach (var tableItemFormulaViewModel in this.GlobalStatus.SelectionService.SelectedFormulaViewModels.SelectedItems)
            {
                // This bypasses the setter so that syncing from the tables does not insert text
                // into the formula.
                var item = this.MeasurementItems.FirstOrDefault(itm => itm == tableItemFormulaViewModel);
                this.selectedMeasurement = item;
                this.OnPropertyChanged(() => this.SelectedMeasurementItem);
            }
        }

        /// <summary>
        /// Called when selected measurement changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs{T}" /> instance containing the event data.</param>
        private void OnSelectedMeasurementChanged(object sender, EventArgs<IEnumerable<ITableItemMeasurementViewModel>> e)
        {
            foreach (var tableItemMeasurementViewModel in this.GlobalStatus.SelectionService.SelectedMeasurementViewModels.SelectedItems)
            {
                // This bypasses the setter for the same reason: a selection coming from the
                // measurement table only highlights the item and does not edit the expression.
                var item = this.MeasurementItems.FirstOrDefault(itm => itm == tableItemMeasurementViewModel);
                this.selectedMeasurement = item;
                this.OnPropertyChanged(() => this.SelectedMeasurementItem);
            }
        }

        /// <summary>
        /// Skirts formula expression to select complete measurement/formula.
        /// </summary>
        private void SelectFormulaMeasurement()
        {
            // Splits the expression at the caret and looks for the bracketed name around it.
            // Example: in "[A] + [Chest]" with the caret at 9, the part before is "[A] + [Ch"
            // (pos1 = 6, pos3 = 2) and the part after is "est]" (pos2 = 3, pos4 = -1). That
            // selects "Chest".
            var originalFormulaBeforeCaret = this.FormulaExpression.Substring(0, this.CaretPosition);
            var originalFormulaAfterCaret = this.FormulaExpression.Substring(this.CaretPosition, this.FormulaExpression.Length - this.CaretPosition);

            var validation = true;

            var pos1 = originalFormulaBeforeCaret.LastIndexOf('[');
            var pos3 = originalFormulaBeforeCaret.LastIndexOf(']');
            var pos2 = originalFormulaAfterCaret.IndexOf(']');
            var pos4 = originalFormulaAfterCaret.IndexOf('[');

            // No '[' before the caret means the caret is not inside any reference.
            if (pos1 == -1)
            {
                validation = false;
            }

            // A ']' after the last '[' means that reference already closed before the caret.
            if (pos3 > pos1)
            {
                validation = false; // missing opening [ formula
            }

            // A '[' after the caret that comes before the next ']' means the next ']' belongs to a
            // later reference.
            if (pos2 > pos4 && pos4 != -1)
            {
                validation = false; // missing end ] formula
            }

            if (pos2 == -1)
            {
                validation = false; // missing end ] formula
            }

            if (validation)
            {
                // The names are swapped relative to their content. This holds the text from the
                // last '[' up to the caret, and the next line holds the text from the caret
                // through the first ']'.
                var partOfFormulaAfterCaret = originalFormulaBeforeCaret.Substring(pos1, originalFormulaBeforeCaret.Length - pos1);
                var partOfFormulaBeforeCaret = originalFormulaAfterCaret.Substring(0, pos2 + 1);
                var formulaToSelect = partOfFormulaAfterCaret + partOfFormulaBeforeCaret;

                // Strips the brackets so the bare name can be compared with the Description of the
                // table items.
                if (formulaToSelect.StartsWith("[") && formulaToSelect.EndsWith("]"))
                {
                    formulaToSelect = formulaToSelect.Substring(1, formulaToSelect.Length - 2);

                    var selectedElement = false;

                    // Search in formulas
                    var foundFormula = this.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault(itm => itm.Description == formulaToSelect);
                    if (foundFormula != null)
                    {
                        // The other two selections are cleared before the found item is selected.
                        // Each assignment raises a SelectedItemsChanged event, which this view
                        // model also handles to update selectedMeasurement.
                        this.GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItems = new List<IConcreteDimensioningViewModel>();
                        this.GlobalStatus.SelectionService.SelectedMeasurementViewModels.SelectedItems = new List<ITableItemMeasurementViewModel>();
                        this.GlobalStatus.SelectionService.SelectedFormulaViewModels.SelectedItems = new[] { foundFormula };
                        selectedElement = true;
                    }
                    else
                    {
                        // Search in measurements
                        var foundMeasurement = this.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault(itm => itm.Description == formulaToSelect);
                        if (foundMeasurement != null)
                        {
                            this.GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItems = new List<IConcreteDimensioningViewModel>();
                            this.GlobalStatus.SelectionService.SelectedFormulaViewModels.SelectedItems = new List<ITableItemFormulaViewModel>();
                            this.GlobalStatus.SelectionService.SelectedMeasurementViewModels.SelectedItems = new[] { foundMeasurement };
                            selectedElement = true;
                        }
                    }

                    if (selectedElement)
                    {
                        // This runs only after a match was selected. It replaces the concrete
                        // dimensioning selection with the rows that refer to the chosen
                        // measurement or formula, which in turn raises
                        // OnSelectedConcreteDimensionChanged.
                        this.SetDimensioningToGlobalStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the dimensioning to global status.
        /// </summary>
        private void SetDimensioningToGlobalStatus()
        {
            var measurementItems = new List<ITableItemDimensioningViewModel>();
            foreach (var tableItemMeasurementViewModel in this.GlobalStatus.SelectionService.SelectedMeasurementViewModels.SelectedItems)
            {
                // Collects every dimensioning row that uses one of the selected measurements. A
                // measurement used by several rows contributes all of them.
                measurementItems.AddRange(this.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Where(itm => itm.MeasurementViewModel == tableItemMeasurementViewModel));
            }

            foreach (var tableItemFormulaViewModel in this.GlobalStatus.SelectionService.SelectedFormulaViewModels.SelectedItems)
            {
                measurementItems.AddRange(this.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Where(itm => itm.FormulaViewModel == tableItemFormulaViewModel));
            }

            // The global selection receives the concrete dimensionings of all collected rows, not
            // the rows themselves.
            var sizeViewModels = measurementItems.SelectMany(itm => itm.ConcreteDimensioningCollection).ToList();
            this.GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItems = sizeViewModels;
        }
    }
}
