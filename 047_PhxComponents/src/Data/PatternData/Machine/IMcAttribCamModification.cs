/*
 * Describes cam modifications assigned per knitting system, optionally narrowed by needle bed and
 * carriage direction, with matching overloads for checking validity, checking presence, setting
 * and removing. The Set overloads return a bool, while the Remove overloads return nothing. Beyond
 * the general table, it has dedicated members for the devore one-system modification per system
 * and bed, and for flex-ply per system. Each of these has a flag saying whether modified systems
 * are also used for standard knitting. DataChanged carries a CamModificationProperties value,
 * which includes entries for those two flags.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Machine;

public interface IMcAttribCamModification : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<CamModificationProperties>> DataChanged;

  //only used to Initialize the CamModification 
  void InitCamModifications();
  void CopyToCamModifications(IMcAttribCamModification CamModifications);

  /// <summary>
  /// Both list queries are marked CanBeNull, so callers must check for null before iterating rather
  /// than expect an empty list.
  /// </summary>
  [CanBeNull]
  IReadOnlyList<CamModification> UsedCamModifications(IControlDataEnums.KnittingSystem systemNumber,
    IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection);

  [CanBeNull]
  IReadOnlyList<CamModification> ValidCamModifications(IControlDataEnums.KnittingSystem systemNumber,
    IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection);

  /// <summary>
  /// Each operation comes in three widths: system only, system plus bed, and system plus bed plus
  /// direction, so a caller picks the overload that matches how precisely the slot is known.
  /// </summary>
  bool IsCamModificationValid(IControlDataEnums.KnittingSystem systemNumber, CamModification camModification);

  bool IsCamModificationValid(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CamModification camModification);

  bool IsCamModificationValid(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, CamModification camModification);

  bool HasCamModification(IControlDataEnums.KnittingSystem systemNumber, CamModification camModification);

  bool HasCamModification(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CamModification camModification);

  bool HasCamModification(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, CamModification camModification);

  bool SetCamModification(IControlDataEnums.KnittingSystem systemNumber, CamModification camModification);

  bool SetCamModification(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CamModification camModification);

  bool SetCamModification(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, CamModification camModification);

  void RemoveCamModification(IControlDataEnums.KnittingSystem systemNumber, CamModification camModification);

  void RemoveCamModification(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CamModification camModification);

  void RemoveCamModification(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, CamModification camModification);

  void CopyTo(IMcAttribCamModification destination);

  bool SetDevore1System(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed);

  void RemoveDevore1System(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed);

  bool HasDevore1System(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed);

  bool UseDevore1SystemModificatedSystemsForStandardKnitting { get; set; }

  /// <summary>
  /// This any-modification test sits alongside Front and Rear variants that narrow the test to one
  /// bed.
  /// </summary>
  bool HasAnyDevoreOneSystemModification { get; }

  bool HasAnyDevoreOneSystemModificationFront { get; }

  bool HasAnyDevoreOneSystemModificationRear { get; }

  bool CanMachineBeModificatedToDevoreOneSystem { get; }

  //EXPERIMENTAL
  bool SetFlexPly(IControlDataEnums.KnittingSystem systemNumber);

  //EXPERIMENTAL
  void RemoveFlexPly(IControlDataEnums.KnittingSystem systemNumber);

  //EXPERIMENTAL
  bool HasFlexPly(IControlDataEnums.KnittingSystem systemNumber);

  //EXPERIMENTAL
  bool HasAnyFlexPlySystemModification { get; }

  //EXPERIMENTAL
  bool CanMachineBeModificatedToFlexPly { get; }

  //EXPERIMENTAL
  bool UseFlexPlyModificatedSystemsForStandardKnitting { get; set; }

  bool CompareClientDalranix();
}

public enum CamModificationProperties
{
  HasClientData,
  AddCamModification,
  RemoveCamModification,
  ReloadCamModification,
  EnableDevoreSysForKnittingFlag,
  EnableFlexPlyForKnittingFlag
}

/// <summary>
/// Explicit numbers keep each modification's integer code fixed; Standard is zero and so is the
/// default value of the enum.
/// </summary>
[M1PlusImport]
public enum CamModification
{
  Standard = 0,
  HoldDeepWithTuck = 1,
  DevoreOneSystem = 2,
  FlexPly = 3
}

/// <summary>
/// One addressed slot holding a read-only list of modifications, with bool-returning add and remove
/// and ResetAllCamModifications for the slot as a whole.
/// </summary>
public interface IMcAttribCamModificationItem
{
  int Key { get; set; }

    IControlDataEnums.KnittingSystem SystemNumber { get; set; }

    IControlDataEnums.NeedleBed NeedleBed { get; set; }

    CarriageDirection CarriageDirection { get; set; }

    IReadOnlyList<CamModification> CamModifications { get; }

  bool AddCamModification(CamModification camMod);
  bool RemoveCamModification(CamModification camMod);
  void ResetAllCamModifications();
  void CopyTo(IMcAttribCamModificationItem destination);
}
