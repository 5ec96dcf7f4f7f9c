/*
 * Holds the presser foot setup of a carriage: for each knitting system, arrays of front/rear type
 * pairs per carriage direction, data per type id, and front and rear availability flags. All
 * fields are public and mutable, filled and read by other code, and the class keeps no consistency
 * between them.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
  public class PresserFootCarriageConfiguration
  {
    public const int HighestSupportedPresserFootType = 9;
    public Dictionary<KnittingSystem, PresserFootConfigFrontRear[]> PresserFootTypesDirectionToRight = new Dictionary<KnittingSystem, PresserFootConfigFrontRear[]>();
    public Dictionary<KnittingSystem, PresserFootConfigFrontRear[]> PresserFootTypesDirectionToLeft = new Dictionary<KnittingSystem, PresserFootConfigFrontRear[]>();
    public Dictionary<PresserFootTypeId, IMcAttribPresserFootItem> PresserFootTypeData = new Dictionary<PresserFootTypeId, IMcAttribPresserFootItem>();
    /// <summary>
    /// Nine flags, indices 0 to 8, the same length as HighestSupportedPresserFootType; the Rear
    /// array has the same size.
    /// </summary>
    public bool[] PresserFootTypeAvailableFront = new bool[9];
    public bool[] PresserFootTypeAvailableRear = new bool[9];
    public int maxSystemCurrentMachine;
    public const int SchussVorlaufend = 0;
    public const int EinstrickNachlaufend = 1;
    public readonly List<PresserFootTypeKind> usedPresserFootTypes = new List<PresserFootTypeKind>();
  }
}
