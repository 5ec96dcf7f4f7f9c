/*
 * Contract for one row Sintral function call item on the plain ref item base, with no node types,
 * unlike the parameter tables. It holds color, favorite and overwritable flags and several text
 * fields. It also has a matching name with its validator, an execution definition with an item
 * view model, used-table-keys data, a sort index and a read-only IsFirmware flag. ItemChanged
 * reports a properties value.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef
{
	public interface ITableItemRowSintralFunctionCallViewModel : ITableItemRefBaseViewModel<ITableItemRefRowSintralFunctionCall>
	{
		DataColor ItemColor { get; set; }

		bool IsFavorite { get; set; }

		bool IsOverwritable { get; set; }

		/// <summary>
		/// The JetBrains NotNull mark states that these strings are never null, so callers set an
		/// empty string instead of null.
		/// </summary>
		[NotNull]
		string Description { get; set; }

		/// <summary>
		/// Has no NotNull mark, unlike the other strings, and is checked by MatchingNameValidation.
		/// </summary>
		string MatchingName { get; set; }

		Validator MatchingNameValidation { get; }

		[NotNull]
		string Name { get; set; }

		[NotNull]
		string InstructionCode { get; set; }

		[NotNull]
		string AdditionalInstruction { get; set; }

		[NotNull]
		string Repeat { get; set; }

		SintralExecutionDefinitionType ExecutionDefinition { get; set; }

		ISintralExecutionDefinitionTypeItemViewModel ExecutionDefinitionViewModel { get; }

		/// <summary>
		/// Get-only and marked NotNull, so readers need no null check.
		/// </summary>
		[NotNull]
		ISintralUsedTableKeysData SintralUsedTableKeysData { get; }

		ushort SortIndex { get; set; }

		bool IsFirmware { get; }

		event EventHandler<EventArgs<TableItemRefRowSintralFunctionCallProperties>> ItemChanged;
	}
}
