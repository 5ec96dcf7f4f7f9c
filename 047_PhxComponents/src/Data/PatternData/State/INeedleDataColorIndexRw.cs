namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Common writable access of the front and rear needle data of this kind (see <see cref="INeedleDataColorIndex"/>).
/// </summary>
public interface INeedleDataColorIndexRw : INeedleDataBaseRw<Key16>
{
}
