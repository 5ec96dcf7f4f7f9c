using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using JetBrains.Annotations;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Checks a color arrangement. ColorArrangement must be set before Check is called.
	/// </summary>
	[Guid("C452485E-C13F-4C10-A541-49A998B879C8")]
	public interface ICACheck
	{
		IColorArrangementData ColorArrangement { get; set; }

		/// <summary>
		/// Version of the check algorithm. Reading it does not change state.
		/// </summary>
		int CACheckVersion { [Pure] get; }

		/// <summary>
		/// Check the CA for errors
		/// </summary>
		/// <param name="showMismatchMessages">true shows the mismatch messages (CA hashdata not identical), false ignores them (used to check a CA which has always new hash datas)</param>
		bool Check (bool showMismatchMessages = true);
	}
}
