namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataJacquardKey"/>.
/// </summary>
public interface INeedleDataJacquardKeyRw : INeedleDataBaseRw<JKey16>
{
}
