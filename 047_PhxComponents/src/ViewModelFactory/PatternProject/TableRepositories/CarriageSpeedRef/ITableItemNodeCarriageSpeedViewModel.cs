using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Tabelle Geschwindigkeiten (CarriageSpeedRef)</b>
    /// des Knoten-Objektes <see cref="ITableItemNodeCarriageSpeedViewModel" />.
    /// </summary>
    public interface ITableItemNodeCarriageSpeedViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeCarriageSpeed>
    {
        /// <summary>
        /// Gets or sets the speed in meters per second.
        /// </summary>
        double? Speed { get; set; }

        /// <summary>
        /// Gets the value range minimum speed.
        /// </summary>
        double ValueRangeMinimumSpeed { get; }

        /// <summary>
        /// Gets the value range maximum speed.
        /// </summary>
        double ValueRangeMaximumSpeed { get; }

        /// <summary>
        /// Gets the value range increment.
        /// </summary>
        double ValueRangeIncrement { get; }

        /// <summary>
        /// Gets sortable indizes in Millisekunden pro 10 cm to set the sorting order.
        /// </summary>
        /// <value>Sortable indizes in Millisekunden pro 10 cm.</value>
        uint? MsecIndexSortable { get; }

        /// <summary>
        /// Tritt auf, wenn [node changed].
        /// </summary>
        event EventHandler<EventArgs<TableItemRefNodeCarriageSpeedProperties>> NodeChanged;
    } // interfce ITableItemNodeCarriageSpeedViewModel
} // namespace
