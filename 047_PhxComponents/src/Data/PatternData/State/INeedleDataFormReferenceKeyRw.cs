namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormReferenceKey"/>.
/// </summary>
public interface INeedleDataFormReferenceKeyRw : INeedleDataBaseRw<FKey32>
{
}
