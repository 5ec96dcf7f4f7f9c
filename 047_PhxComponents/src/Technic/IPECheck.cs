using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;



namespace Phx.Components.Technic
{
	/// <summary>
	/// Dieses Interface modelliert eine Routine, die den inneren Zustand einer PE überprüft.
	/// </summary>
	[Guid("77C0B5C6-FEE9-4B5A-B650-8729AE8956F7")]
	public interface IPECheck
	{
		/// <summary>
		/// Die Prüfroutine für eine PE
		/// </summary>
		/// <param name="showMismatchMessages">Sollen Diagnosemeldungen angezeigt werden?</param>
		/// <returns>Ist die Überprüfung erfolgreich?</returns>
		bool Check(bool showMismatchMessages = true);

		/// <summary>
		/// Das zu prüfende Objekt
		/// </summary>
		IPatternElementData PatternElement { get; set; }
	}
}
