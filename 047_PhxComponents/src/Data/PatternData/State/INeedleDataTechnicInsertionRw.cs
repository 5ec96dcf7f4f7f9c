namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataTechnicInsertion"/>.
/// </summary>
public interface INeedleDataTechnicInsertionRw : INeedleDataBaseRw<byte>
{
}
