namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef
{
	using System;
	using JetBrains.Annotations;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.ViewModelFactory.Base.Table.TableItem;

	/// <summary>
	/// Interface for view model for table items with ref.
	/// </summary>
	public interface ITableItemGlobalSintralFunctionCallViewModel
		: ITableItemRefBaseViewModel<ITableItemRefGlobalSintralFunctionCall>
	{
		/// <summary>Gets or sets the description.</summary>
		[NotNull]
		public string Description { get; set; }

		/// <summary>Gets or sets the instruction code.</summary>
		[NotNull]
		public string InstructionCode { get; set; }

		/// <summary>Gets the group index.</summary>
		public GlobalSintralGroupMainIndex GroupIndex { get; }

		/// <summary>Gets a value indicating whether this instance is a subitem.</summary>
		public bool IsSubItem { get; }

		/// <summary>Gets a value indicating whether this instance is a further item.</summary>
		public bool IsFurtherItem { get; }

		/// <summary>Gets the main index.</summary>
		public ushort MainIndex { get; }

		/// <summary>Gets or sets the name.</summary>
		[NotNull]
		public string Name { get; set; }

		/// <summary>Gets or sets the position.</summary>
		[CanBeNull]
		public SintralInstructionPosition? Position { get; set; }

		/// <summary>Gets the local sintral used table keys data.</summary>
		[NotNull]
		public ISintralUsedTableKeysData SintralUsedTableKeysData { get; }

		/// <summary>Gets the sub index.</summary>
		public ushort SubIndex { get; }

		/// <summary>Gets or sets a value indicating whether this instance is active.</summary>
		public bool IsActive { get; set; }

		/// <summary>Gets a value indicating whether this instance is editable.</summary>
		public bool IsEditable { get; }

		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefGlobalSintralFunctionCallProperties>>? ItemChanged;
	}
}
