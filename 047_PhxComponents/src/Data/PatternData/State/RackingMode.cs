/*
 * Two-state choice between knitting without racking and knitting with racking.
 */
namespace Phx.Components.Data.PatternData.State;

public enum RackingMode
{
    NoRacking,
    WithRacking,
}
