using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
	/// <summary>
	/// Dieses Interface modelliert je ein Objekt, das anhand einer (Union-typisierten) Selektion zwei
	/// andere Objekte baut: KeBasismodul bzw. KeZone oder KeStreifenmodul bzw. KeViewElement.
	/// </summary>
	[Guid("13EB13F0-24C3-4B0D-B9BE-91055B1CD4E6")]
	public interface IKeFromSelection
	{
		// sourceState: Der Quell-State ODER null
		// handledControlData: Die ControlData, die berücksichtigt werden sollen, null im Falle der Band-KE-Erzeugung.
		IModuleData Create(IStateDataBase sourceState, ControlDataKind[] handledControlData, out StateOfCreation stateOfCreation);
	}
}
