using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b>für die Fadenführer/Gänge (<see cref="YarnCarrierParameterRef"/>)</b>.
    /// Das Interface wird für <see cref="IYarnCarrierParameterViewModel" /> verwendet.
    /// </summary>
    public interface IYarnCarrierParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Tritt auf, wenn <b>Fadenführer/Gänge (<see cref="YarnCarrierParameterRef"/>)</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<YarnCarrierParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets or sets the swing of the yarn carrier.
        /// </summary>
        /// <value>The swing of the yarn carrier.</value>
        SwingYc? Swing { get; set; }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        IYarnCarrierParameterRef ParameterData { get; }
    } // interface IYarnCarrierParameterViewModel
} // namespace
