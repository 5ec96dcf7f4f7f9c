using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary><para> KA Create.</para></summary>
	/// <remarks>same Interface</remarks>
	[Guid("A426A336-384F-4044-9678-BA4A09C5EF70")]
	public interface IKAFromSelection : IKACreate
	{
// Exported methods

		/// <summary><para>Creates a KA based on the selected rows of a IStateDataBase custom implementation.</para></summary>
		/// <param name="sourceState">The user selected state data.</param>
		/// <returns><para>The KA data structure.</para></returns>
		IModuleArrangementData Create(IStateDataBase sourceState, bool isWithNaColor = false);
	}
}
