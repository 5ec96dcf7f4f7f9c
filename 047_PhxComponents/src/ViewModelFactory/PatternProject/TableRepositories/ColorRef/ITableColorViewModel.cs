using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farben (ColorRef)</b>.
    /// </summary>
    public interface ITableColorViewModel : ITableRefBaseViewModel<ITableRefColor, ITableItemRefColor, ITableItemColorViewModel>
    {
        /// <summary>
        /// Tritt auf, wenn [item changed].
        /// </summary>
        event EventHandler<EventArgs<ITableItemColorViewModel, TableItemRefColorProperties>> ItemChanged;

        /// <summary>
        /// Gets the delete color item view model.
        /// </summary>
        ITableItemColorViewModel DeleteColorItemViewModel { get; }
    } // ITableColorViewModel
} // namespace
