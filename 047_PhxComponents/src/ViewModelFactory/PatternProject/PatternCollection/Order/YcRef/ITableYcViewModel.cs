using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
///   Definiert die Schnittstelle für die Garnträger-Tabelle mit Referenzierung.
/// </summary>
public interface ITableYcViewModel :
  ITableRefBaseViewModel<ITableRefYc, ITableItemRefYc, ITableItemYcViewModel>
{
#region Properties

  /// <summary>
  ///   Zugriff auf die Farben der Ordner
  /// </summary>
  IOrderDataViewModel OrderDataViewModel { get; }

  /// <summary>
  ///   Zeigt an ob diese Maschinentabelle temporär wird gehalten werden muss.
  /// </summary>
  bool IsTemporaryTable { get; }

  /// <summary>
  /// Rebuilt by UpdatePossibleYcTypeAttributesOfMachine, so it reflects the machine that was last
  /// passed in.
  /// </summary>
  List<IMcAttribSupportedYcItem> PossibleYcTypes { get; }

#endregion

#region Methods

  /// <summary>
  ///   Errechnet die Kabinenbreite bezigen auf die NIC32 und den übergeben Garnträgertyp.
  /// </summary>
  /// <param name="ycType">
  ///   Der gewünscht Garnträgertyp.
  /// </param>
  /// <returns>
  ///   Die Kabinenbreite bezogen auf den ChineNic.
  /// </returns>
  short GetCabinetWidthInNIC32(YcType ycType);

  /// <summary>
  /// When this returns false, the min and max getters return null for that carrier type.
  /// </summary>
  bool MachineAttributesOfYcTypesHasKey(YcType ycType);

  /// <summary>
  /// Null when the machine has no attributes for the given carrier type.
  /// </summary>
  short? GetMaxCabinetWidthInMM(YcType ycType);

  double? GetMaxEngagingWidthInMM(YcType ycType);

  short? GetMinCabinetWidthInMM(YcType ycType);

  double? GetMinEngagingWidthInMM(YcType ycType);

  /// <summary>
  /// Call this after the machine changes; the range getters read the attributes refreshed here.
  /// </summary>
  void UpdatePossibleYcTypeAttributesOfMachine(IMachineData machineData);

  /// <summary>
  /// Gives the default engaging width, in millimetres, for the given carrier type.
  /// </summary>
  int GetEngagingWidthInMM(YcType ycType);

#endregion

#region Events

  event EventHandler<EventArgs<ITableItemYcViewModel, TableItemRefYcProperties>>? ItemChanged;

  /// <summary>
  /// Forwards technic-colour changes from any row together with the sub view model that raised
  /// them.
  /// </summary>
  event EventHandler<EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties>>? ItemSubNodeTechnicYarnChanged;

  /// <summary>
  /// Forwards carrier-data changes from any row together with the sub view model that raised them.
  /// </summary>
  event EventHandler<EventArgs<IYcDataViewModel, YcProperties>>? ItemSubNodeYarnCarrierChanged;

#endregion
}
