using Phx.Components.Business.Base;

namespace Phx.Components.Business;

/// <summary>
/// Beinhaltet Logik und Anwendungsfunktionen einer Messung/<see cref="IMeasurementDataViewModel"/> im Strickmuster/<see cref="ShapingBase"/>.
/// </summary>
internal abstract class MeasurementBusinessBase : IMeasurementBusinessBase
{
    #region Lifecycle

    /// <summary>
    /// Initialisiert eine neue Instanz der Klasse <see cref="MeasurementBusinessBase"/>.
    /// </summary>
    /// <param name="shaping">Das Stricktmuster, zu welchem die Messung gehört.</param>
    protected MeasurementBusinessBase(ShapingBase shaping)
    {
        // The shaping is set once here and cannot be replaced afterwards.
        Shaping = shaping;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Derived classes may expose this as a narrower shaping type.
    /// </summary>
    public ShapingBase Shaping { get; }

    #endregion
}
