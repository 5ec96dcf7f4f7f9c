using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Access to the values of an item of global sintral functions call table.
	/// </summary>
	public interface ITableItemRefGlobalSintralFunctionCall
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefGlobalSintralFunctionCallProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefGlobalSintralFunctionCall PhxClone();

		/// <summary>
		/// GET reference to the table this element is included to. May be null.
		/// </summary>
		[CanBeNull]
		ITableRefGlobalSintralFunctionCall Table { get; }

		/// <summary>
		/// GET main index.
		/// </summary>
		ushort MainIndex { get; }

		/// <summary>
		/// GET the group index.
		/// </summary>
		GlobalSintralGroupMainIndex GroupIndex { get; }
		
		/// <summary>
		/// GET sub index.
		/// </summary>
		ushort SubIndex { get; }

		/// <summary>
		/// GET is sub item.
		/// </summary>
		bool IsSubItem { get; }

		/// <summary>
		/// GET/SET is firmware.
		/// </summary>
		bool IsFirmware { get; set; }

		/// <summary>
		/// GET/SET Description.
		/// </summary>
		[NotNull]
		string Description { get; set; }

		/// <summary>
		/// GET/SET Name.
		/// </summary>
		[NotNull]
		string Name { get; set; }

		/// <summary>
		/// GET/SET Instrucion code.
		/// </summary>
		[NotNull]
		string InstructionCode { get; set; }

		/// <summary>
		/// GET/SET sintral instruction position.
		/// </summary>
		[CanBeNull]
		SintralInstructionPosition? Position { get; set; }

		/// <summary>
		/// GET the SintralUsedTableKeysData role.
		/// </summary>
		[NotNull]
		ISintralUsedTableKeysData SintralUsedTableKeysData { get; }
		
		/// <summary>
		/// GET/SET is active flag. For PSY internal use only.
		/// </summary>
		bool IsActive { get; set; }
	}
}
