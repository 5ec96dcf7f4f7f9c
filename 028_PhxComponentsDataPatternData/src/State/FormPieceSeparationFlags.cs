namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Stellt kombinierbare Optionen zur Unterteilung einer KW-Form in verschiedene Einzelformen als
/// Bitflags bereit.
/// </summary>
[Flags]
public enum FormPieceSeparationFlags : byte
{
    /// <summary>
    /// Definiert eine leere KW-Form.
    /// </summary>
    Empty = 0,

    /// <summary>
    /// Definiert alle verschiedenen Möglichkeiten möglicher Unterteilung für eine KW-Form mit
    /// zwei Lagen.
    /// </summary>
    AnyMultiPieceSeparations = 0x07,

    /// <summary>
    /// Definiert alle verschiedenen Möglichkeiten möglicher Unterteilung für eine KW-Form 
    /// in ihre KW-Bestandteile.
    /// </summary>
    AnyKwPieceSeparations = 0xF8
}
