namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Common writable access of the front and rear needle data of this kind (see <see cref="INeedleDataStitchLengthSecond"/>).
/// </summary>
public interface INeedleDataStitchLengthSecondRw : INeedleDataBaseRw<StitchLengthSecondKind>
{
}
