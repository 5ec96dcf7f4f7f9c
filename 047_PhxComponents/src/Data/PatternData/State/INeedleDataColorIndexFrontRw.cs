namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataColorIndexFront"/>.
/// </summary>
public interface INeedleDataColorIndexFrontRw : INeedleDataColorIndexRw
{
}
