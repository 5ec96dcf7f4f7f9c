using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b> für Gestrickeingabe-Parameter (<see cref="KnitInParameterRef"/>)</b>.
    /// Das Interface wird für <see cref="KnitInParameterRef" /> verwendet.
    /// </summary>
    public interface IKnitInParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Liefert das zugehörige Parent-Color-Item.
        /// </summary>
        ITableItemColorParameterViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets or sets the count minimum columns.
        /// </summary>
        /// <value>The count minimum columns.</value>
        ushort? CountMinColumns { get; set; }

        /// <summary>
        /// Gets or sets the first knitting direction.
        /// </summary>
        /// <value>The first knitting direction.</value>
        FirstKnittingDirection? FirstKnittingDirection { get; set; }

        /// <summary>
        /// Gets or sets the knitting element.
        /// </summary>
        /// <value>The knitting element.</value>
        UnionKeKeyOrId? KnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the knitting element at color field begin.
        /// </summary>
        /// <value>The knitting element at color field begin.</value>
        UnionKeKeyOrId? BindingOrKnotAtColorFieldBeginKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the move row offset.
        /// </summary>
        /// <value>The move row offset.</value>
        byte? MoveRowOffset { get; set; }

        /// <summary>
        /// Gets or sets the width of the repetition.
        /// </summary>
        /// <value>The width of the repetition.</value>
        byte? RepetitionWidth { get; set; }

        /// <summary>
        /// Gets or sets the knot column offset.
        /// </summary>
        /// <value>The knot column offset.</value>
        short? KnotColumnOffset { get; set; }

        /// <summary>
        /// Gets or sets the visual row offset.
        /// </summary>
        /// <value>The visual row offset.</value>
        short? RowOffset { get; set; }

        /// <summary>
        /// Gets or sets the technic row offset.
        /// </summary>
        /// <value>The technic row offset.</value>
        short? TechnicRowOffset { get; set; }

        /// <summary>
        /// Gets or sets the row placement.
        /// </summary>
        /// <value>The row placement.</value>
        KnittingRowPlacement? RowPlacement { get; set; }

        /// <summary>
        /// Gets or sets the type of the binding or knot at color field begin and end.
        /// </summary>
        /// <value>The type of the knot or binding at color field begin.</value>
        TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldBeginType { get; set; }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        IKnitInParameterRef ParameterData { get; }

        /// <summary>
        /// Occurs when [parameter changed].
        /// </summary>
        event EventHandler<EventArgs<KnitInParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets the knitting action identifier with inheritance view model.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel KnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the knitting action identifier at color field begin with inheritance view model.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Value range minimum count minimum columns.
        /// </summary>
        ushort ValueRangeMinimumCountMinColumns { get; }

        /// <summary>
        /// Value range maximum count minimum columns.
        /// </summary>
        ushort ValueRangeMaximumCountMinColumns { get; }

        /// <summary>
        /// Gets the value range minimum knot column offset.
        /// </summary>
        short ValueRangeMinimumKnotColumnOffset { get; }

        /// <summary>
        /// Gets the value range maximum knot column offset.
        /// </summary>
        short ValueRangeMaximumKnotColumnOffset { get; }

        /// <summary>
        /// Gets the value range minimum row offset.
        /// </summary>
        short ValueRangeMinimumRowOffset { get; }

        /// <summary>
        /// Gets the value range maximum row offset.
        /// </summary>
        short ValueRangeMaximumRowOffset { get; }

        /// <summary>
        /// Gets the value range minimum move row offset.
        /// </summary>
        ushort ValueRangeMinimumMoveRowOffset { get; }

        /// <summary>
        /// Gets the value range maximum move row offset.
        /// </summary>
        ushort ValueRangeMaximumMoveRowOffset { get; }
    } // interface IKnitInParameterViewModel
} // namespace
