using System;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_EM_FORMEL data item.
	/// </summary>
	public interface ITableItemRefFormula : ITableItemRefMeasurementOrFormulaBase
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public new event EventHandler<EventArgs<TableItemRefFormulaProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		new ITableItemRefFormula PhxClone();

		/// <summary>
		/// GET/SET Formula expression.
		/// </summary>
		[NotNull]
		string FormulaExpression { get; set; }

		/// <summary>
		/// GET/SET UserFormatFormula expression.
		/// </summary>
		[NotNull]
		string UserFormatFormulaExpression { get; set; }

		/// <summary>
		/// GET/SET all used measurements and formulas for this pattern.
		/// </summary>
		[CanBeNull]
		UsedMeasurementOrFormulaReference[] UsedMeasurementOrFormula { get; set; }
	}
}
