
/*
 * Lists the combine settings: off, a standard mode, two conditions, and both together.
 */
namespace Phx.Components.Data.PatternData.Config;

[M1PlusImport]
public enum YcCombineKind
{
    Off,
    Standard,
    YarnInsertSecured,
    SameKnittingRhythm,
    YarnInsertSecuredAndSameKnittingRhythm,
}
