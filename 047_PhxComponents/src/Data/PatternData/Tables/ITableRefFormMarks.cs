namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Table of form mark entries; new entries take keys from GetNextFreeKey.
	/// </summary>
	public interface ITableRefFormMarks : ITableRefBase<ITableItemRefFormMarks>
	{
		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefFormMarks
		/// </summary>
		/// <returns>frei Key[1..n]</returns>
		Key16 GetNextFreeKey();
	}
}
