namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataDeleteFlags"/>.
/// </summary>
public interface INeedleDataDeleteFlagsRw : INeedleDataBaseRw<DeleteFlags>
{
}
