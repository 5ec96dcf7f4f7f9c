using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b> für Ausklammerung (<see cref="ClampParameterRef"/>)</b>.
    /// Das Interface wird für <see cref="ClampParameterRef" /> verwendet.
    /// </summary>
    public interface IClampParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Liefert das zugehörige Parent-Color-Item.
        /// </summary>
        ITableItemColorParameterViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        /// <value>The kind.</value>
        ClampKind? Kind { get; set; }

        /// <summary>
        /// Gets or sets the open.
        /// </summary>
        /// <value>The open.</value>
        ClampOpen? Open { get; set; }

        /// <summary>
        /// Gets or sets the open row offset.
        /// </summary>
        /// <value>The open row offset.</value>
        ushort? OpenRowOffset { get; set; }

        /// <summary>
        /// Gets or sets the row kind.
        /// </summary>
        /// <value>The kind of the row.</value>
        ClampRowKind? RowKind { get; set; }

        /// <summary>
        /// Gets or sets the row offset.
        /// </summary>
        /// <value>The row offset.</value>
        ushort? RowOffset { get; set; }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        IClampParameterRef ParameterData { get; }

        /// <summary>
        /// Occurs when [parameter changed].
        /// </summary>
        event EventHandler<EventArgs<ClampParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets the value range minimum open row offset.
        /// </summary>
        short ValueRangeMinimumOpenRowOffset { get; }

        /// <summary>
        /// Gets the value range maximum open row offset.
        /// </summary>
        short ValueRangeMaximumOpenRowOffset { get; }

        /// <summary>
        /// Gets the value range minimum row offset.
        /// </summary>
        ushort ValueRangeMinimumRowOffset { get; }

        /// <summary>
        /// Gets the value range maximum row offset.
        /// </summary>
        ushort ValueRangeMaximumRowOffset { get; }
    } // interface IClampParameterViewModel
} // namespace
