using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of <see cref="TablesData.PSY_RF_PUNKT_GRPG"/> data item.
	/// </summary>
	public interface ITableItemRefGradingPointGrouping
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefGradingPointGroupingProperties>> TableItemChanged;
		
		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefGradingPointGrouping PhxClone();

		/// <summary>
		/// GET/SET the Key16[] of the grouped tables.
		/// </summary>
		[NotNull]
		Key16[] GradingPointKeys { get; set; }

		/// <summary>
		/// GET/SET the IsAbsolutePositionXFixedForMove.
		/// </summary>
		bool IsAbsolutePositionXFixedForMove { get; set; }

		/// <summary>
		/// GET/SET the IsAbsolutePositionYFixedForMove.
		/// </summary>
		bool IsAbsolutePositionYFixedForMove { get; set; }
	}
}
