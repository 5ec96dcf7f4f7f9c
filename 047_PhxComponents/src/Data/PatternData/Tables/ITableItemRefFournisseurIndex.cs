using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of SFOI data item.
	/// </summary>
	public interface ITableItemRefFournisseurIndex
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// GET/SET the value of SFOI (Sintral FOurnisseur Index) index.
		/// </summary>
		ushort SfoiIndex { get; set; }

		/// <summary>
		/// GET/SET the value of the DataColor.
		/// </summary>
		[NotNull]
		DataColor ItemColor { get; set; }
	}
}
