namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Common writable access of the front and rear needle data of this kind (see <see cref="INeedleDataStitchLengthIndex"/>).
/// </summary>
public interface INeedleDataStitchLengthIndexRw : INeedleDataBaseRw<Key16>
{
}
