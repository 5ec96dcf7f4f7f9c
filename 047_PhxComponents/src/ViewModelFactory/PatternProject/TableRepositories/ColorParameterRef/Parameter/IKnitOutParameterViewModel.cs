using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b> für Gestrickausgabe-Parameter (<see cref="KnitOutParameterRef"/>)</b>.
    /// Das Interface wird für <see cref="KnitOutParameterRef" /> verwendet.
    /// </summary>
    public interface IKnitOutParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Liefert das zugehörige Parent-Color-Item.
        /// </summary>
        ITableItemColorParameterViewModel ParentViewModel { get; }

        /// <summary>
        /// Tritt auf, wenn <b>Gestrickausgabe-Parameter (<see cref="KnitOutParameterRef"/>)</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<KnitOutParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>The direction.</value>
        KnitOutDirection? Direction { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        short? Position { get; set; }

        /// <summary>
        /// Gets or sets the knitting element.
        /// </summary>
        /// <value>The knitting element.</value>
        UnionKeKeyOrId? KnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the width of the repetition.
        /// </summary>
        /// <value>The width of the repetition.</value>
        byte? RepetitionWidth { get; set; }

        /// <summary>
        /// Gets or sets the move row offset.
        /// </summary>
        /// <value>The move row offset.</value>
        byte? MoveRowOffset { get; set; }

        /// <summary>
        /// Gets or sets the visual row offset.
        /// </summary>
        /// <value>The visual row offset.</value>
        short? VisualRowOffset { get; set; }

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
        /// Gets or sets the knitting element at color field end.
        /// </summary>
        /// <value>The knitting element at color field end.</value>
        UnionKeKeyOrId? BindingOrKnotAtColorFieldEndKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the type of the knot at color field end as elastic.
        /// </summary>
        /// <value>The type of the knot at color field end as elastic.</value>
        TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldEndType { get; set; }

        /// <summary>
        /// Gets or sets the knot column offset.
        /// </summary>
        /// <value>The knot column offset.</value>
        short? KnotColumnOffset { get; set; }

        /// <summary>
        /// Gets or sets the count rows not used.
        /// </summary>
        /// <value>The count rows not used.</value>
        ushort? CountRowsNotUsed { get; set; }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        IKnitOutParameterRef ParameterData { get; }

        /// <summary>
        /// Gets the knitting action identifier with inheritance view model.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel KnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the knitting action identifier at color field end with inheritance view model.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the value range minimum move row offset.
        /// </summary>
        ushort ValueRangeMinimumMoveRowOffset { get; }

        /// <summary>
        /// Gets the value range maximum move row offset.
        /// </summary>
        ushort ValueRangeMaximumMoveRowOffset { get; }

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
    } // interface IKnitOutParameterViewModel
} // namespace
