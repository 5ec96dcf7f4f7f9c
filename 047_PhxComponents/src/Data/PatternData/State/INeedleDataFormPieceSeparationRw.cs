namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormPieceSeparation"/>.
/// </summary>
public interface INeedleDataFormPieceSeparationRw : INeedleDataBaseRw<FormPieceSeparationFlags>
{
}
