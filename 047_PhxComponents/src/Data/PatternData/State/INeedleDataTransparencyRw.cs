namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataTransparency"/>.
/// </summary>
public interface INeedleDataTransparencyRw : INeedleDataBaseRw<NeedleTransparency>
{
}
