#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Phx.Components.Data.PatternData.Machine;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Schnittstelle zur Bearbeitung von Maschinendateien
/// </summary>
public interface IRepositoryMachine : IRepositoryItemBase
{
    /// <summary>
    ///     Lädt die MMeta-Daten async.
    /// </summary>
    /// <returns> true, if load was successful. </returns>
    Task<bool> LoadMetaDataAsync();

    /// <summary>
    ///     Loads the meta data.
    /// </summary>
    /// <returns>bool</returns>
    bool LoadMetaData();

    /// <summary>
    ///     Gibt an ob die Meta-Data erfolgreich geladen wurden.
    /// </summary>
    bool IsInitializedMetaData
    {
        // Tells whether the meta-data properties below are filled. LoadMetaData and
        // LoadMetaDataAsync fill them and report success as bool.
        get;
    }

    /// <summary>
    ///     Gets the machine data.
    /// </summary>
    IMachineData MachineData
    {
        // Synchronous access. GetMachineDataAsync loads the data, and SetMachineData writes it
        // back.
        get;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is online.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is online; otherwise, <c>false</c>.
    /// </value>
    Task<OnlineStatus> CheckOnlineStatus(bool updateData);

    /// <summary>
    ///     Lädt die MachineData
    /// </summary>
    /// <returns> The task. </returns>
    Task<IMachineData> GetMachineDataAsync();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="machineAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] machineAsFileStream);

    /// <summary>
    ///     Ermöglicht es einen Wert für ColorArrangementData zu setzten.
    /// </summary>
    /// <param name="machineData"> The machine data. </param>
    RepositoryProviderResult SetMachineData(IMachineData machineData);

    /// <summary>
    ///     Gets or sets the file schema.
    /// </summary>
    string FileSchema
    {
        // Read-only. This and the following machine properties have no setters on this interface.
        get;
    }

    /// <summary>
    /// Gets the annotation.
    /// </summary>
    /// <value>
    /// The annotation.
    /// </value>
    string Annotation
    {
        get;
    }

    /// <summary>
    /// Gets the ip address.
    /// </summary>
    /// <value>
    /// The ip address.
    /// </value>
    string IPAddress
    {
        // Held as a string, so it must be parsed before it is used as a network address.
        get;
    }

    /// <summary>
    /// Gets the online identifier.
    /// </summary>
    /// <value>
    /// The online identifier.
    /// </value>
    int OnlineId
    {
        // Kept apart from CheckOnlineStatus, which returns the live status as an OnlineStatus. Its
        // updateData argument chooses whether stored data is refreshed.
        get;
    }

    /// <summary>
    /// Gets the type of the component.
    /// </summary>
    /// <value>
    /// The type of the component.
    /// </value>
    int ComponentType
    {
        get;
    }

    /// <summary>
    /// Ggf CPU
    /// </summary>
    string CPU { get; }

    /// <summary>
    /// Gets the CPU version.
    /// </summary>
    /// <value>
    /// The CPU version.
    /// </value>
    int CPUVersion
    {
        get;
    }

    /// <summary>
    /// Gets the dk no.
    /// </summary>
    /// <value>
    /// The dk no.
    /// </value>
    int DkNo
    {
        get;
    }

    /// <summary>
    /// Gets the nb width.
    /// </summary>
    /// <value>
    /// The nb width.
    /// </value>
    double NBWidth
    {
        // A double, unlike the int counts around it, so compare it with a tolerance rather than
        // exact equality.
        get;
    }

    /// <summary>
    /// Gets the dalranix machine id.
    /// </summary>
    /// <value>
    /// The dalranix machine id.
    /// </value>
    int DalranixMachineID
    {
        get;
    }

    /// <summary>
    /// Gets the supported yc types.
    /// </summary>
    /// <value>
    /// The supported yc types.
    /// </value>
    IReadOnlyCollection<YcType> SupportedYcTypes
    {
        // Read-only collection. Callers can test membership but cannot add types.
        get;
    }

    /// <summary>
    /// Gets the sys count.
    /// </summary>
    /// <value>
    /// The sys count.
    /// </value>
    int SysCount
    {
        // SysCount counts the systems, and SysDistance is the double-valued spacing between them.
        get;
    }

    /// <summary>
    /// Gets the sys distance.
    /// </summary>
    /// <value>
    /// The sys distance.
    /// </value>
    double SysDistance
    {
        get;
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="IRepositoryMachine"/> is tandem.
    /// </summary>
    /// <value>
    ///   <c>true</c> if tandem; otherwise, <c>false</c>.
    /// </value>
    bool Tandem
    {
        // IJacquardSystemWorkflow describes cycles on tandem machines, and this flag marks whether
        // the machine is one.
        get;
    }

    /// <summary>
    /// Gets the yc track count.
    /// </summary>
    /// <value>
    /// The yc track count.
    /// </value>
    int YcTrackCount
    {
        // Count of yarn carrier tracks, held as an int.
        get;
    }

    /// <summary>
    ///     Vorlagendatei für Neueinrichtung
    /// </summary>
    string ConfigurationTemplate { get; }

    /// <summary>
    ///     Vorlagendatei-Name für Neueinrichtung
    /// </summary>
    string ConfigurationTemplateFileName { get; }

    /// <summary>
    ///     Vorlagendatei KW-Syringes für Neueinrichtung
    /// </summary>
    string ConfigurationTemplateKw { get; }

    /// <summary>
    ///     Vorlagendatei-Name KW-Syringes für Neueinrichtung
    /// </summary>
    string ConfigurationTemplateKwFileName { get; }
}
