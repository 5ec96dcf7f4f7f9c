using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbkombinationen (ColorCombinationRef)</b>.
    /// </summary>
    public interface ITableItemColorCombinationViewModel : ITableItemRefBaseViewModel<ITableItemRefColorCombination>
    {
        /// <summary>
        /// Description of the color combination.
        /// </summary>
        /// <value>The description.</value>
        [NotNull]
        string Description { get; set; }

        /// <summary>
        /// Wertungszahl. Meist werden Zahlen von 1 (schlecht) bis 5 (sehr gut) verwendet.
        /// </summary>
        ushort Rating { get; set; }

        /// <summary>
        /// Gets the yarn items having this key in use.
        /// </summary>
        /// <value>The yarn color combination items.</value>
        IReadOnlyList<YarnColorCombinationItem> YarnColorCombinationItems { get; }

        /// <summary>
        /// Gets the yarn collection.
        /// </summary>
        /// <value>
        /// The yarn collection.
        /// </value>
        ObservableCollection<ITableItemColorSchemaViewModel> YarnCollection { get; }

        /// <summary>
        /// Adds the specified new item.
        /// </summary>
        /// <param name="newItem">The new item.</param>
        void Add(YarnColorCombinationItem newItem);

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        void Remove(YarnColorCombinationItem item);

        /// <summary>
        /// Removes all order items having the specified yarn color key.
        /// </summary>
        /// <param name="yarnColorKey">The yarn color key.</param>
        void Remove(Key16 yarnColorKey);

        /// <summary>
        /// Tritt auf, wenn [item changed].
        /// </summary>
        event EventHandler<EventArgs<TableItemRefColorCombinationProperties>> ItemChanged;
    } // ITableItemColorCombinationViewModel
} // namespace
