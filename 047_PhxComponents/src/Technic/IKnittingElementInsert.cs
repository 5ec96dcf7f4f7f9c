using JetBrains.Annotations;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
	/// <summary>
	/// Dieses Interface modelliert das Einfügen von Strickelementen (KE, KA) in das Muster, ist also quasi
	/// der Gegenpart zum ModifeBatch.
	/// </summary>
	[Guid("77337D64-9408-43FD-8D94-B1E5A89F518A")]
	[Singleton]
	public interface IKnittingElementInsert
	{
		/// <summary>
		/// Genauso wie InsertKnittingElements, nur wird die Ausgabe des KeInserts implizit verwendet.
		/// </summary>
		void InsertKnittingElementsWithKeInsert(IRowData[] rows, IStateDataBase stateDataBase, int offsetX, [NotNull] KnittingElementInsertArgs args);
	}
}
