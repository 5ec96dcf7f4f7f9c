/*
 * Lists eighteen kinds of control data group, numbered implicitly from NumericRow at 0 to
 * Fournisseur at 17, so inserting a member shifts every later value.
 */
namespace Phx.Components.ViewModelFactory.Base;

public enum ControlDataGroupKind
{
    NumericRow,
    TakeDown,
    CarriageSpeed,
    YarnCarrier,
    StitchLength,
    Transfer,
    Stroke,
    KwLayer,
    HoldDown,
    CollectionChamber,
    Cycles,
    LockBorderFixation,
    Sintral,
    Intarsia,
    RearrangeRows,
    Racking,
    RegionInfo,
    Fournisseur
}
