using System.IO;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Machine description for one machine, gauge and needle hook gauge, read from the database or a
/// file and shared by reference through the pattern collection.
/// </summary>
[Guid("A19D94BC-9E34-43EE-B3CB-86ED97FBAC56")]
public interface IMachineData : IDataContractRef, IModifyEnqueue
{
  /// <summary>
  /// Gets a reference instance to the <see cref="IPatternCollection"/> which applies to this <see cref="IMachineData"/>.
  /// </summary>
  /// <remarks>
  /// Is <c>null</c> if there is no <see cref="IPatternCollection"/> holding a reference to this object.
  /// </remarks>
  [CanBeNull]
  IPatternCollection PatternCollection { get; }

  /// <summary>
  /// Clears current data and reads machine data from DB.
  /// </summary>
  /// <param name="machineId">Unique machine ID</param>
  /// <param name="gaugeId">Unique gauge ID</param>
  /// <param name="needleHookGaugeId">Unique needle type ID</param>
  /// <remarks>Old name: <c>ReadAll()</c> or <c>InitAll()</c></remarks>
  void Read(int machineId, byte gaugeId, int needleHookGaugeId);

  /// <summary>
  /// Clears current data and reads machine data from DB.
  /// </summary>
  /// <param name="machineId">Unique machine ID</param>
  /// <remarks>Old name: <c>ReadAll()</c> or <c>InitAll()</c></remarks>
  void Read(int machineId);

  /// <summary>
  /// Sets up the machine without reading a file, from the given machine, gauge and needle hook
  /// gauge IDs plus the setup type, tandem coupling and comb use.
  /// </summary>
  void Init(int machineId, byte gaugeId, int needleHookGaugeId, SetupType setupType, bool tandemUsed,
    double tandemCouplingWidth, bool combUsed);

  /// <summary>
  /// Initialises this instance from another machine data object.
  /// </summary>
  void Init(IMachineData data);

  /// <summary>
  /// Replaces the content of this instance with that of the given machine data.
  /// </summary>
  void SetMachineData(IMachineData data);

  /// <summary>
  /// Defines the ID of this instance.
  /// </summary>
  Guid Id { get; }

  /// <summary>
  /// Changes the existing <see cref="Guid"/>. All references being placed to this will be updated.
  /// </summary>
  /// <param name="newGuid">Defines the new <see cref="Guid"/> for this machine data. If this param is omitted a new GUID is created.</param>
  void ChangeIdentity(Guid? newGuid = null);

  /// <summary>
  /// Defines all possible "Dalranix Machine ID"s, which are possible for the current machine
  /// </summary>
  IReadOnlyList<IMcListItem> PossibleDalranixMachines { get; }

  /// <summary>
  /// Gets a reference of the machine attributes available at this time.
  /// </summary>
  IMcAttrib Attrib { get; }

  /// <summary>
  /// Returns false when saving fails instead of throwing.
  /// </summary>
  bool SaveFile(string fileName);
  /// <summary>
  /// Writes with the given storage schema; set createMetaBlock to false to leave out the meta
  /// block.
  /// </summary>
  bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true);

  /// <summary>
  /// Returns false when loading fails.
  /// </summary>
  bool LoadFile(string filename);
  bool LoadFromFileStream(Stream stream);

  /// <summary>
  /// Copies this machine data into the destination, which keeps its own identity.
  /// </summary>
  void CopyTo(IMachineData destination);

  /// <summary>
  /// Defines if for specified <paramref name="kind"/> of control data, the required set of static data is available. 
  /// </summary>
  /// <param name="kind">Kind of control data which may be created.</param>
  /// <returns><c>True</c> when control data can be created and stored.</returns>
  bool IsControlDataAvailable(ControlDataKind kind);
  /// <summary>
  /// Compares the data held here with the client Dalranix data.
  /// </summary>
  bool CompareClientDalranix();
}
