using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbkombinationen (ColorCombinationRef)</b>.
    /// </summary>
    public interface ITableColorCombinationViewModel : ITableRefBaseViewModel<ITableRefColorCombination, ITableItemRefColorCombination, ITableItemColorCombinationViewModel>
    {
        /// <summary>
        /// Tritt auf, wenn [item changed].
        /// </summary>
        event EventHandler<EventArgs<ITableItemColorCombinationViewModel, TableItemRefColorCombinationProperties>> ItemChanged;

        /// <summary>
        /// Gets the single pattern.
        /// </summary>
        [NotNull]
        ISinglePatternData SinglePattern { get; }
    } // ITableColorCombinationViewModel
} // namespace
