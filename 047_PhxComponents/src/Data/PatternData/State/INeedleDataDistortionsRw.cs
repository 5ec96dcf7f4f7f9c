namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataDistortions"/>.
/// </summary>
public interface INeedleDataDistortionsRw : INeedleDataBaseRw<uint>
{
}
