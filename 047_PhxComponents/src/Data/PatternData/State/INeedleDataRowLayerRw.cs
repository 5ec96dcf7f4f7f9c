namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataRowLayer"/>.
/// </summary>
public interface INeedleDataRowLayerRw : INeedleDataBaseRw<KwLayer>
{
}
