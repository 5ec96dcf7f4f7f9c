using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;



namespace Phx.Components.Technic
{
	/// <summary>
	/// Dieses Interface modelliert eine Routine, die den inneren Zustand einer KA überprüft.
	/// </summary>
	[Guid("A5A1DCBA-80C6-4AB9-B4D2-301CDFF73DC0")]
	public interface IMACheck
	{
		/// <summary>
		/// Gibt die aktuelle Version des internen Prüfalgorithmus.
		/// Hierbei handelt es sich nicht um eine Versionsnumer der Schnittstelle, sondern des Algorithmus.
		/// Zu den üblichen drei Versionselementen kommt eines hinzu, das eindeutig bestimmt, warum man eine
		/// bekannte (alte) Version meldet: SinglePatternId
		/// </summary>
		int MACheckVersion { [Pure] get; }

    /// <summary>
    /// Die Prüfroutine für eine RA
    /// </summary>
    /// <param name="showMismatchMessages">Sollen Diagnosemeldungen angezeigt werden?</param>
    /// <returns>Ist die Überprüfung erfolgreich?</returns>
    bool Check(bool showMismatchMessages = true);

		/// <summary>
		/// Must be set before Check is called, because Check takes no arrangement argument.
		/// </summary>
		IModuleArrangementData ModuleArrangement { get; set; }
	}
}
