namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataYarnArea"/>.
/// </summary>
public interface INeedleDataYarnAreaRw : INeedleDataBaseRw<uint>
{
}
