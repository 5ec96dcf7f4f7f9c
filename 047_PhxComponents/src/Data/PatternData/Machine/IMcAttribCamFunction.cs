/*
 * Describes a machine's table of cam functions, where each entry is addressed by knitting system,
 * needle bed and carriage direction and holds a list of SysFunction values. Queries range from a
 * single slot up to a whole system or bed. Setters add one or several functions to a slot, and
 * removers take a function for one slot, a set of functions for one slot, or only the function
 * through its own overload. Changes are reported through DataChanged, tagged with a
 * CamFunctionProperties value.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Machine;

public interface IMcAttribCamFunction : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<CamFunctionProperties>> DataChanged;

  //only used to Initialize the Cam 
  void InitCamFunctions();
  void CopyToCamFunctions(IMcAttribCamFunction camFunctions);
  IReadOnlyList<SysFunction> PossibleCamFunctions(IControlDataEnums.KnittingSystem systemNumber,
    IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection);

  bool ValidCamFunction(SysFunction camFunction);
  IReadOnlyList<SysFunction> ValidCamFunctions(IControlDataEnums.KnittingSystem systemNumber,
    IControlDataEnums.NeedleBed needleBed, CarriageDirection carriageDirection);

  bool HasCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, SysFunction camFunction);

  bool HasCamFunctions(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection);

  /// <summary>
  /// These overloads drop parts of the address: the first checks a function with no system, bed or
  /// direction, the second adds only the bed, and HasCamFunctions takes only a system.
  /// </summary>
  bool HasCamFunction(SysFunction camFunction);
  bool HasCamFunction(IControlDataEnums.NeedleBed needleBed, SysFunction camFunction);
  bool HasCamFunctions(IControlDataEnums.KnittingSystem systemNumber);

  void SetCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, SysFunction camFunction);

  void SetCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, IReadOnlyList<SysFunction> camFunctions);

  void RemoveCamFunction(SysFunction camFunction);

  void RemoveCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, SysFunction camFunction);

  void RemoveCamFunction(IControlDataEnums.KnittingSystem systemNumber, IControlDataEnums.NeedleBed needleBed,
    CarriageDirection carriageDirection, IEnumerable<SysFunction> camFunctions);

  void CopyTo(IMcAttribCamFunction destination);

  bool CompareClientDalranix();
}

public enum CamFunctionProperties
{
  HasClientData,
  AddCamFunction,
  RemoveCamFunction,
  ReloadCamFunction
}

/// <summary>
/// One addressed slot of the table; Key, system, bed and direction are all settable. Add and Remove
/// report their outcome as a bool, while the function list itself stays read-only to callers.
/// </summary>
public interface IMcAttribCamFunctionItem
{
  int Key { get; set; }

    IControlDataEnums.KnittingSystem SystemNumber { get; set; }

    IControlDataEnums.NeedleBed NeedleBed { get; set; }

    CarriageDirection CarriageDirection { get; set; }

    IReadOnlyList<SysFunction> CamFunctions { get; }

  bool AddCamFunction(SysFunction sf);
  bool RemoveCamFunction(SysFunction sf);
  void CopyTo(IMcAttribCamFunctionItem destination);
}
