using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
	/// <summary>
	/// Dieses Interface modelliert die Spiegelung einer K(a)E, also die Realisierung der
	/// Spiegelungsfunktion im Zapfentabelleneditor.
	/// </summary>
	[Guid("BC0376ED-4513-442D-9C02-7E20AD764DB4")]
	public interface IPEMirroring
	{
		/// <summary>
		/// The result is a separate element built from orgPE; with both axis flags false it can
		/// still differ when mirrowKEs is set.
		/// </summary>
		IPatternElementData Mirror(IPatternElementData orgPE, bool mirrorAtVerticalAxis, bool mirrorAtHorizontalAxis, bool mirrowKEs);
	}
}
