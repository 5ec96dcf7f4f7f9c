using System;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_VK item.
	/// </summary>
	public interface ITableItemRefColorParameter : ITableItemRefBase, IDataContractRef
	{
		/// <summary>
		/// Declared with new, so it hides the base clone and returns this row type; callers holding
		/// this interface get a typed copy without casting.
		/// </summary>
		[NotNull]
		new ITableItemRefColorParameter PhxClone();

		/// <summary>
		/// The owning table; null while the row has not been added to a table.
		/// </summary>
		[CanBeNull]
		ITableRefColorParameter Table { get; }

		/// <summary>
		/// Event is fired on changing of any item property.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefColorParameterProperties>> TableItemChanged;

		/// <summary>
		/// GET the top index of the item.
		/// </summary>
		ushort MainIndex { get; }

		/// <summary>
		/// GET the sub index of the item.
		/// </summary>
		ushort SubIndex { get; }

		/// <summary>
		/// GET if the element is a child of the parent element.
		/// </summary>
		bool IsSubItem { get; }

		/// <summary>
		/// GET if the element is empty - not defined.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// GET/SET Description.
		/// </summary>
		[NotNull]
		string Description { get; set; }

		/// <summary>
		/// Get the role of additional yarn parameters.
		/// </summary>
		[NotNull]
		IAdditionalParameterRef Additional { get; }

		/// <summary>
		/// Get the role of border treatment parameters.
		/// </summary>
		[NotNull]
		IBorderProcessingParameterRef BorderProcessing { get; }

		/// <summary>
		/// Get the role of parameters at yarn knit in process.
		/// </summary>
		[NotNull]
		IKnitInParameterRef KnitIn { get; }

		/// <summary>
		/// Get the role of parameters at yarn knit out process.
		/// </summary>
		[NotNull]
		IKnitOutParameterRef KnitOut { get; }

		/// <summary>
		/// Get the role of yarn carrier leading parameters.
		/// </summary>
		[NotNull]
		IYarnCarrierParameterRef YarnCarrier { get; }

		/// <summary>
		/// GET the role of intarsia bining parameters.
		/// </summary>
		[NotNull]
		IIntarsiaBindingParameterRef IntarsiaBinding { get; }

		/// <summary>
		/// GET the role of clamp light barrier parameters.
		/// </summary>
		[NotNull]
		IClampParameterRef Clamp { get; }
	}
}
