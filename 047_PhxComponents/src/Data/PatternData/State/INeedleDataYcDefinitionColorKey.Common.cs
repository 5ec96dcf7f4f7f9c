namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Common read access of the front and rear needle data of this kind.
/// </summary>
public interface INeedleDataYcDefinitionColorKey : INeedleDataBase<Key16>
{
}
