using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System.Collections.ObjectModel;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Linq.Expressions;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning
{
    /// <summary>
    /// Definiert die View-Modell Klasse für Tabellen Items und erweitert diese um direkte Zugriffe auf die jeweils gekoppelten Elemente im UI, im spezifischen Fall auf alle Elemente vom Typ
    /// "ITableItemControlDimensioningViewModel" sowie deren Ableitungen.<br />
    /// Sollten von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:<br />
    /// "../0.Entwicklungsrichtlinien/Lokalisierung"
    /// </summary>
    public interface ITableItemControlDimensioningViewModel : ITableItemRefBaseViewModel<ITableItemRefControlDimensioning>, IHighlightMouseOverInformation
    {
        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "IControlDimensioningViewModel.EndGradingPointKey" zurück oder legt diesen fest.
        /// </summary>
        Key16 EndGradingPointKey { get; set; }

        /// <summary>
        /// Gibt die per Zugriffsanforderung bereitgestellte View-Modell Implementierung vom Typ
        /// "ITableItemGradingPointViewModel"
        /// zum Wert des View-Modell Datencontainers "ITableItemControlDimensioningViewModel.EndGradingPointKey" zurück.
        /// </summary>
        ITableItemGradingPointViewModel EndGradingPointViewModel { get; }

        /// <summary>
        /// Gibt die per Zugriffsanforderung bereitgestellte View-Modell Implementierung vom Typ
        /// "ITableItemGradingPointViewModel"
        /// zum Wert des View-Modell Datencontainers "ITableItemControlDimensioningViewModel.StartGradingPointKey" zurück.
        /// </summary>
        ITableItemGradingPointViewModel StartGradingPointViewModel { get; }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ITableItemControlDimensioningViewModel.IsHorizontal" zurück oder legt diesen fest.
        /// </summary>
        bool IsHorizontal { get; set; }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ITableItemControlDimensioningViewModel.Offset" zurück oder legt diesen fest.
        /// </summary>
        double Offset { get; set; }

        /// <summary>
        /// Gibt die per Zugriffsanforderung bereitgestellte View-Modell Implementierung vom Typ
        /// "IShapeCollectionViewModel"
        /// des übergeordneten Containers zurück.
        /// </summary>
        IShapeCollectionViewModel ShapeCollectionViewModel { get; }
        /// <summary>
        /// Returns the owning table view model; the item uses it to reach the grading data and the
        /// other control dimensions of the same table.
        /// </summary>
        ITableControlDimensioningViewModel TableControlDimensioningViewModel { get; }

        /// <summary>
        /// Gibt eine Auflistung vom Typ "ISizeSpecificControlDimensioningViewModel" der View-Modell Datencontainer des View-Modell Datencontainers
        /// "ITableItemControlDimensioningViewModel" zurück.
        /// </summary>
        ReadOnlyObservableCollection<ISizeSpecificControlDimensioningViewModel> SizeSpecificControlDimensioningCollection { get; }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "IControlDimensioningViewModel.StartGradingPointKey" zurück oder legt diesen fest.
        /// </summary>
        Key16 StartGradingPointKey { get; set; }

        /// <summary>
        /// Erstellt den Datencontainer vom Typ "ISizeSpecificControlDimensioningData".
        /// </summary>
        ISizeSpecificControlDimensioningData CreateSizeSpecificControlDimensioningData();

        /// <summary>
        /// Fügt das Element "value" dem View-Modell Datencontainer "ControlDimensioningViewModel.SizeSpecificControlDimensioningCollection" hinzu.
        /// </summary>
        /// <param name="value">Datencontainer vom Typ "ISizeSpecificControlDimensioningModelReference".</param>
        void AddSizeSpecificControlDimensioningData(ISizeSpecificControlDimensioningData value);

        /// <summary>
        /// Entfernt das Element "value" aus dem View-Modell Datencontainer "IControlDimensioningModelReference.SizeSpecificControlDimensioningCollection".
        /// </summary>
        /// <param name="value">Datencontainer vom Typ "ISizeSpecificControlDimensioningModelReference".</param>
        /// <returns>true, falls das Element entfernt wurde, sonst false.</returns>
        bool RemoveSizeSpecificControlDimensioningData(ISizeSpecificControlDimensioningData value);

        /// <summary>
        /// Clears every size-specific entry on the data item; the view-model collection follows
        /// through the collection-changed handler, one Removed notification at a time.
        /// </summary>
        void ClearAllSizeSpecificControlDimensioningData();

        /// <summary>
        /// Tritt auf, sobald der "value" "TableItemRefControlDimensioningProperties" entsprechenden Datencontainer im View-Modell bearbeitet wurde.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefControlDimensioningProperties>> ItemChanged;
    }
}
