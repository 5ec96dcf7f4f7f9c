/*
 * Wraps one formula data item for the UI and turns data-side changes into property notifications
 * and events. The constructor subscribes to DataItem.TableItemChanged. OnTableItemChanged then
 * raises PropertyChanged for the affected properties, fires this item's ItemChanged event and
 * forwards the change to the parent table's FireItemChangeEvent. Persisted properties write to
 * DataItem inside a transaction using TransactionId.TableItemFormulaProperties, and only when the
 * value differs. Their setters raise no notification themselves; that comes through
 * OnTableItemChanged. Purely view-side state (parsed expression, error kind, error parameters,
 * editor flag) lives in fields and notifies directly. GetErrorMessage builds localized text from
 * FormulaError and ErrorParameters, and Cleanup detaches the subscription and drops the parsed
 * expression.
 */
using NCalc;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula {

    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemFormulaViewModel : TableItemRefMeasurementOrFormulaBaseViewModel<TableFormulaViewModel, ITableItemRefFormula>, ITableItemFormulaViewModel {

        /// <summary>
        /// The parsed NCalc expression is kept only in the view model and not in DataItem. Cleanup
        /// drops it.
        /// </summary>
        private Expression calculationExpression;
        private FormulaError formulaError;
        /// <summary>
        /// Starts as an empty list, so the ErrorParameters setter's Equals call has an instance to
        /// work on before any assignment.
        /// </summary>
        private IEnumerable<string> errorParameters = new List<string>();
        private bool isFormulaEditorOpen;
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemFormulaViewModel(TableFormulaViewModel parentViewModel, ITableItemRefFormula tableDataItem) : base(parentViewModel, tableDataItem) {
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        #region Properties
        public Expression CalculationExpression {
            get => calculationExpression;
            set {
                if (CalculationExpression != value) {
                    calculationExpression = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the corresponding Formula ViewModel.
        /// </summary>
        public ITableFormulaViewModel TableFormulaViewModel => ParentViewModel;

        public string DebuggerDisplay => $"{nameof(TableItemFormulaViewModel)} {nameof(Key)} : {Key.Key} \t {nameof(Description)} : {Description}\t {nameof(UserFormatFormulaExpression)} : {UserFormatFormulaExpression}";

        /// <summary>
        /// List of parameters used for the error message.
        /// For example a list of used measurements that are missing.
        /// </summary>
        public IEnumerable<string> ErrorParameters {
            get => errorParameters;
            set {
                // Equals on a List or an array compares references. A new sequence with the same
                // contents therefore still counts as a change and raises notification.
                if (!ErrorParameters.Equals(value)) {
                    errorParameters = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Defines the validation error type of the current formula.
        /// </summary>
        public FormulaError FormulaError {
            get => formulaError;
            set {
                if (FormulaError != value) {
                    formulaError = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string FormulaExpression {
            get => DataItem.FormulaExpression;
            set {
                if (FormulaExpression != value) {
                    // Don't call CalculationExpression here, because we want to NCalc separate after saving. Otherwise some UserFormatExpressions may not be updated correctly.

                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemFormulaProperties, () => DataItem.FormulaExpression = value);
                }
            }
        }

        /// <summary>
        /// Always true for this item type.
        /// </summary>
        public override bool IsFormula => true;

        public bool IsPrintOut {
            get => DataItem.IsPrintOut;
            set {
                if (IsPrintOut != value) {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemFormulaProperties, () => DataItem.IsPrintOut = value);
                }
            }
        }

        public bool IsFormulaEditorOpen {
            get => isFormulaEditorOpen;
            set {
                // Unlike the other setters, this notifies even when the value is unchanged.
                isFormulaEditorOpen = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Three levels up: table view model, then grading data view model, then the shape
        /// collection.
        /// </summary>
        public override IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

        public UsedMeasurementOrFormulaReference[] UsedMeasurementOrFormula {
            get {
                // A stored null is presented as an empty array, so callers can enumerate without
                // null checks.
                if (DataItem.UsedMeasurementOrFormula == null) {
                    return Array.Empty<UsedMeasurementOrFormulaReference>();
                }

                return DataItem.UsedMeasurementOrFormula;
            }
            set {
                // Compares the getter's result by reference. Assigning null while the stored value
                // is null compares an empty array with null, so it still writes inside a
                // transaction.
                if (UsedMeasurementOrFormula != value) {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemFormulaProperties, () => DataItem.UsedMeasurementOrFormula = value);
                }
            }
        }

        public string UserFormatFormulaExpression {
            get => DataItem.UserFormatFormulaExpression;
            set {
                if (UserFormatFormulaExpression != value) {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemFormulaProperties, () => DataItem.UserFormatFormulaExpression = value);
                }
            }
        }
        #endregion Properties

        public string GetErrorMessage() {
            // Error kinds that no case handles leave the message as an empty string.
            string errorMessage = string.Empty;
            switch (FormulaError) {
                // case FormulaError.DimensioningDoesNotExists: (other version)
                //     errorMessage = Translation["FormulaEditor_MsgBox_DimensioningDoesNotExists"].ToString();
                //     break;
                case FormulaError.NameAlreadyExists:
                    errorMessage = Translation["FormulaEditor_MsgBox_NameAlreadyExists"].ToString();
                    break;
                case FormulaError.InvalidMeasurements:
                    errorMessage = Translation["FormulaEditor_MsgBox_InvalidMeasurements"].ToString();
                    // Appends each parameter followed by ", " directly after the translated text.
                    // For example, parameters A and B give the text, then "A, B, "; the TrimEnd
                    // below then removes the trailing separator.
                    errorMessage = ErrorParameters.Aggregate(errorMessage, (current, errorParameter) => current + errorParameter + ", ");
                    break;
                case FormulaError.SelfUsage:
                    errorMessage = Translation["FormulaEditor_MsgBox_SelfUsage"].ToString();
                    break;
                case FormulaError.UsedInOtherFormula:
                    // Built from Description, then the translated text, then only the first
                    // parameter. First() throws InvalidOperationException if ErrorParameters is
                    // empty.
                    errorMessage += Description;
                    errorMessage += Translation["FormulaEditor_MsgBox_UsedInOtherFormula"].ToString();
                    errorMessage += ErrorParameters.First();
                    break;
                case FormulaError.NoMeasurementFoundForKey:
                    errorMessage = Translation["FormulaEditor_MsgBox_NoMeasurementFoundForKey"].ToString();
                    errorMessage = ErrorParameters.Aggregate(errorMessage, (current, errorParameter) => current + errorParameter + ", ");
                    break;
                case FormulaError.BadExpression:
                    errorMessage += Translation["FormulaEditor_MsgBox_BadExpression"].ToString();
                    // The first parameter is read as a character position. If it doesn't parse as
                    // an integer, only the bad-expression text is shown; otherwise a new line with
                    // the position follows.
                    if (int.TryParse(ErrorParameters.First(), out int position)) {
                        errorMessage += Environment.NewLine;
                        errorMessage += Translation["FormulaEditor_MsgBox_Position"].ToString();
                        errorMessage += " ";
                        errorMessage += position.ToString(CultureInfo.InvariantCulture);
                    }
                    break;
            }

            // Strips any trailing spaces and commas, whether left by Aggregate or ending the
            // translated text itself.
            errorMessage = errorMessage.TrimEnd(' ', ',');

            return errorMessage;
        }

        public event EventHandler<EventArgs<TableItemRefFormulaProperties>> ItemChanged {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Just releases, performance intensive object properties.
        /// </summary>
        public override void Cleanup() {
            // Unsubscribing first keeps data-item changes from reaching a view model that is being
            // torn down. The expression field is cleared directly, without notification.
            DataItem.TableItemChanged -= OnTableItemChanged;
            calculationExpression = null;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        public override string ToString() => DebuggerDisplay;

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefFormulaProperties> eventArgs) {
            switch (eventArgs.Argument) {
                case TableItemRefFormulaProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                // Description also refreshes DescriptionWithoutTranslation, since both change with
                // the same data.
                case TableItemRefFormulaProperties.Description:
                    OnPropertyChanged(() => Description);
                    OnPropertyChanged(() => DescriptionWithoutTranslation);
                    break;
                case TableItemRefFormulaProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    break;
                case TableItemRefFormulaProperties.ShapeTypeControlId:
                    OnPropertyChanged(() => ShapeTypeControlId);
                    break;
                case TableItemRefFormulaProperties.FormulaExpression:
                    OnPropertyChanged(() => FormulaExpression);
                    break;
                case TableItemRefFormulaProperties.UserFormatFormulaExpression:
                    OnPropertyChanged(() => UserFormatFormulaExpression);
                    break;
                case TableItemRefFormulaProperties.UsedMeasurementOrFormula:
                    OnPropertyChanged(() => UsedMeasurementOrFormula);
                    break;
                case TableItemRefFormulaProperties.IsPrintOut:
                    OnPropertyChanged(() => IsPrintOut);
                    break;
                // Index also refreshes DisplayIndex, which changes along with it.
                case TableItemRefFormulaProperties.Index:
                    OnPropertyChanged(() => Index);
                    OnPropertyChanged(() => DisplayIndex);
                    break;
            }
            // Runs for every argument, including ones the switch ignores: item-level listeners are
            // notified first, then table-level listeners through the parent.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefFormulaProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefFormulaProperties>(eventArgs.Argument));
        }
    }
}
