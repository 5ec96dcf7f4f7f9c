/*
 * Holds the state of one color-parameter table item. There are seven parameter-group objects,
 * which are readonly and so are set once in the constructor and never replaced. A description
 * starts as an empty string and is annotated as never null. A private event store backs the
 * TableItemChanged event: its accessors add and remove handlers there, and the item raises it
 * after each change.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables
{
	internal partial class TableItemRefColorParameter : TableItemRefBase
	{
		//#**********************************************************************
		//# Associations
		//# (via memory)
		//#**********************************************************************

		#region Members

		[NotNull]
		private readonly AdditionalParameterRef additionalParameter;
		[NotNull]
		private readonly BorderProcessingParameterRef borderProcessingParameter;
		[NotNull]
		private readonly KnitInParameterRef knitInParameter;
		[NotNull]
		private readonly KnitOutParameterRef knitOutParameter;
		[NotNull]
		private readonly YarnCarrierParameterRef yarnCarrierParameter;
		[NotNull]
		private readonly IntarsiaBindingParameterRef intarsiaBindingParameter;
		[NotNull]
		private readonly ClampParameterRef clampParameter;

		#endregion

		//#**********************************************************************
		//# Events
		//#**********************************************************************

		#region Members

		private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

		#endregion

		//#**********************************************************************
		//# Privates
		//#**********************************************************************

		#region Members

		[NotNull]
		private string description = string.Empty;

		#endregion
	}
}
