/*
 * Names the IFadeOutRef property that its Changed event reports, numbered from zero in declaration
 * order.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum FadeOutRefProperties
{
    Width = 0,
    FillingKnittingElementKeyOrId,
    FillingPatternElementKeyOrId,
    KnittingElementOffsetX,
    IsNoFadeOutInJacquards,
    JacquardFillingKnittingElementKeyOrId,
    IsNoOverwriteOfCaColor,
    JacquardWidth,
}
