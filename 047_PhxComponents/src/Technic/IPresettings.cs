using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
    /// <summary>
    /// Dieses Interface modelliert die Vorberechnung der Daten für die Automatische Suche.
    /// Die Funktionalität war ursprünglich mal in IKEInsert untergebracht.
    /// </summary>
    [Guid("FCB72C0D-3A08-44BC-8EDB-96E6C39AADDB")]
	public interface IPresettings
	{
    /// <summary>
    /// Both search presettings read from this state, so it has to be set before either is called.
    /// </summary>
    IStateDataBase SrcState { get; set; }

    bool SearchPresettingTransfer(ISearchSettings iSearchSettingsT);

    bool SearchPresettingColor(ISearchSettings iSearchSettingsC);
	}
}
