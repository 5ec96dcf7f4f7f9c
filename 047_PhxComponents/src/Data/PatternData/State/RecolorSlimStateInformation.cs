/*
 * Tells whether the Yc view can be edited in the recolor slim state.
 */
namespace Phx.Components.Data.PatternData.State;

public enum RecolorSlimStateInformation
{
    PossibleToEditYcView,
    NotPossibleToEditYcView,
}
