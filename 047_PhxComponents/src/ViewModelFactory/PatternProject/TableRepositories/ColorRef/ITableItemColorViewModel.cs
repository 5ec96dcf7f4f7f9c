using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farben (ColorRef)</b>.
    /// </summary>
    public interface ITableItemColorViewModel : ITableItemRefBaseViewModel<ITableItemRefColor>, IIndicatorViewModel
    {
        /// <summary>
        /// Wird vom DataBinding an die Color-Komponenten gebunden (Datenersatz <c>DataSource</c> in XAML).
        /// </summary>
        /// <value>The brush.</value>
        Brush Brush { get; }

        /// <summary>
        /// Gets or sets the first color value as hex string.
        /// </summary>
        /// <value>The color in HEX.</value>
        string ColorInHex { get; set; }

        /// <summary>
        /// Gets the color type.
        /// </summary>
        /// <value>The color type.</value>
        TableColorTypes ColorType { get; }

        /// <summary>
        /// Description of the table item.
        /// </summary>
        /// <value>The description.</value>
        [NotNull]
        string Description { get; set; }

        /// <summary>
        /// Determines if parenting.
        /// </summary>
        /// <value><c>true</c> if this instance has sub items; otherwise, <c>false</c>.</value>
        bool HasSubItems { get; }

        /// <summary>
        /// Liefert einen Indiziesstring für <c>Indikator</c>-Elemente.
        /// </summary>
        /// <value>The indicator index.</value>
        string IndicatorIndex { get; }

        /// <summary>
        /// Determines if the item is a sub item.
        /// </summary>
        /// <value><c>true</c> if this instance is a sub item; otherwise, <c>false</c>.</value>
        bool IsSubItem { get; }

        /// <summary>
        /// Kapselt Informationen zur Fadenfarbe wie Name, zugeordnete Materialien ...
        /// </summary>
        DataColor ItemColor { get; set; }

        /// <summary>
        /// Main index.
        /// </summary>
        /// <value>The main index.</value>
        ushort MainIndex { get; }

        /// <summary>
        /// Liefert <see cref="Brush" />, wenn <c>NULL</c> auf <see cref="Brushes.Gray" />.
        /// Wird vom DataBinding an die Color-Komponenten gebunden (Datenersatz <c>DataSource</c> in XAML).
        /// </summary>
        Brush SelectedBrush { get; }

        /// <summary>
        /// Sub index.
        /// </summary>
        /// <value>The sub index.</value>
        ushort SubIndex { get; }

        /// <summary>
        /// Gets the table color view model.
        /// </summary>
        /// <value>The table color view model.</value>
        ITableColorViewModel TableColorViewModel { get; }

        /// <summary>
        /// Gets the table item view model of the multi system color table.
        /// </summary>
        [CanBeNull]
        ITableItemMultiSystemColorViewModel TableItemMultiSystemColorViewModel { get; }

        /// <summary>
        /// Gets the table item view model of the plating color table.
        /// </summary>
        [CanBeNull]
        ITableItemPlatingColorViewModel TableItemPlatingColorViewModel { get; }

        /// <summary>
        /// Gets the table item view model of the yarn to color assignment table.
        /// </summary>
        ITableItemYarnToColorAssignmentViewModel TableItemYarnToColorAssignmentViewModel { get; }

        /// <summary>
        /// Gets the used yarn carrier.
        /// </summary>
        /// <value>The used yarn carrier.</value>
        string UsedYarnCarrier { get; }

        /// <summary>
        /// Gets or sets the yarn color yarn carriers.
        /// </summary>
        /// <value>The yarn color yarn carriers.</value>
        string YarnColorYarnCarriers { get; }

        /// <summary>
        /// Tritt auf, wenn [item changed].
        /// </summary>
        event EventHandler<EventArgs<TableItemRefColorProperties>> ItemChanged;
    } // ITableItemColorViewModel
} // namespace
