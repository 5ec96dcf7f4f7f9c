#nullable enable

using JetBrains.Annotations;

using NCalc;

using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.Data.PatternData.Tables;

using Phx.Components.Data;



namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

#region public interface ITableItemFormulaViewModel
/// <summary>
/// Consists of one or more size specific values, depending on how many sizes the generic shape of the knitting pattern has.
/// The formula value for each size is calculated from the calculation expression with its
/// values from the measurements.
/// </summary>
public interface ITableItemFormulaViewModel : ITableItemRefMeasurementOrFormulaBaseViewModel<ITableItemRefFormula>
{
    /// <summary>
    /// Parsed NCalc form of FormulaExpression. It is null while no expression has been parsed, or
    /// when parsing failed; in that case FormulaError is expected to be BadExpression.
    /// </summary>
    NCalc.Expression? CalculationExpression { get; set; }
    /// <summary>
    /// Names of the parameters that caused the current FormulaError, for example an unknown
    /// measurement. Null when there is no such parameter.
    /// </summary>
    IEnumerable<string>? ErrorParameters { get; set; }

    /// <summary>
    /// Current validation state of this formula. GetErrorMessage builds its text from this value
    /// together with ErrorParameters.
    /// </summary>
    FormulaError FormulaError { get; set; }

    /// <summary>
    /// Gets or sets the formula's expression.
    /// </summary>
    [NotNull]
    string FormulaExpression { get; set; }

    /// <summary>
    /// Boolean indicating whether to print out this formula.
    /// </summary>
    bool IsPrintOut { get; set; }

	/// <summary>
	/// The Key, Id Pairs for all measurements used in this formula. 
	/// </summary>
	UsedMeasurementOrFormulaReference[] UsedMeasurementOrFormula { get; set; }

	/// <summary>
	/// The user format formula expression.
	/// </summary>
	string UserFormatFormulaExpression { get; set; }

    /// <summary>
    /// gets the viewmodel of the TableFormulaViewModel.
    /// </summary>
    ITableFormulaViewModel TableFormulaViewModel { get; }

    /// <summary>
    /// Gets or sets whether on the KnittingSizeDimensioning page, the formula editor is open or not.
    /// </summary>
    bool IsFormulaEditorOpen { get; set; }

    #region public methods
    /// <summary>
    /// If item contains error, returns error in string format
    /// </summary>
    /// <returns>Error message</returns>
    string GetErrorMessage();
    #endregion


    #region events
    /// <summary>
    /// Raised with the TableItemRefFormulaProperties member naming the changed field.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefFormulaProperties>>? ItemChanged;
    #endregion
}
#endregion
