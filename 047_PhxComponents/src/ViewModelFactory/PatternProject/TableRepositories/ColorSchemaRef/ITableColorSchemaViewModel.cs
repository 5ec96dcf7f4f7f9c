using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbschemata(ColorSchemaRef)</b>.
    /// </summary>
    public interface ITableColorSchemaViewModel : ITableRefBaseViewModel<ITableRefColorSchema, ITableItemRefColorSchema, ITableItemColorSchemaViewModel>
    {
        /// <summary>
        /// Tritt auf, wenn [item changed].
        /// </summary>
        event EventHandler<EventArgs<ITableItemColorSchemaViewModel, TableItemRefColorSchemaProperties>> ItemChanged;
    } // interface ITableColorSchemaViewModel
} // namespace
