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
    #region Interface

    #endregion //Interface

    /// <summary>
    /// Definiert die View-Modell Klasse für Tabellen Beschreibungen und erweitert diese um direkte Zugriffe auf die jeweils gekoppelten Elemente im UI, im spezifischen Fall auf alle Elemente vom Typ
    /// "ITableControlDimensioningViewModel" sowie deren Ableitungen.<br />
    /// Sollten von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:<br />
    /// "../0.Entwicklungsrichtlinien/Lokalisierung"
    /// </summary>
    public class TableControlDimensioningViewModel : TableRefBaseViewModel<ITableRefControlDimensioning, ITableItemRefControlDimensioning,
        ITableItemControlDimensioningViewModel>, ITableControlDimensioningViewModel
    {
        #region Ctor
        /// <summary>
        /// Klassenkonstruktor
        /// </summary>
        /// <param name="parentViewModel">View-Modell des übergeordneten Views</param>
        public TableControlDimensioningViewModel(GradingDataViewModel parentViewModel, ITableRefControlDimensioning table) : base(table)
        {
            // Set before the loop below, because creating item view models walks up through
            // ParentViewModel to reach the grading point table.
            ParentViewModel = parentViewModel;

            // Builds a view model for every item already in the table; items added later arrive
            // through the base class calling OnItemAdded.
            foreach(var item in DataTable)
            {
                // The return value is ignored here; OnItemAdded stores the view model in
                // InternalItems itself.
                OnItemAdded(item);
            }
        }

        #endregion //Ctor

        #region Public Properties

        /// <inheritdoc />
        public override IPatternProjectDataViewModel PatternProjectDataViewModel
        {
            get
            {
                // Walks two levels up, through the grading data to its parent, so this throws if
                // either parent is null.
                return ParentViewModel.ParentViewModel.PatternProjectDataViewModel;
            }
        }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ITableControlDimensioningViewModel.ParentViewModel" zurück.
        /// </summary>
        public GradingDataViewModel ParentViewModel { get; }
        #endregion //Public Properties

        #region Protected Methods
        /// <summary>
        /// Die Methode wird aufgerufen nachdem ein Element "item" für die Tabellen Items angelegt wurde. Die View-Modell Implementierung des angelegten Elements wird
        /// dann im View-Modell unter dem View-Modell Datencontainer "TableRefBaseViewModel.Items" abgelegt.
        /// </summary>
        /// <param name="item">angelegtes Element</param>
        /// <returns>View-Modell Element der Typs "ITableItemControlDimensioningViewModel"</returns>
        protected sealed override ITableItemControlDimensioningViewModel OnItemAdded(ITableItemRefControlDimensioning item)
        {
            // Guards against duplicates: if an item is reported twice, for example once in the
            // constructor and once by the base class, only one view model is created and null is
            // returned.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var vievModel = new TableItemControlDimensioningViewModel(this, item);
                // Added through the UI-thread helper because the data layer may report new items
                // from another thread.
                InternalItems.AddSyncToUiThread(vievModel);
                return vievModel;
            }
            return null;
        }

        #endregion //Protected Methods

        #region Protected Properties

        /// <summary>
        /// Für diese Tabelle werden keine zusätzlichen Basisinformationen gesetzt.
        /// </summary>
        protected override void SetBaseInformation()
        {
        }

        /// <inheritdoc/>
        public override ITableItemRefControlDimensioning CreateItem()
        {
            var result = base.CreateItem();
            // A new control dimension gets one size-specific entry per shape size in the
            // collection; with 4 sizes it starts with 4 entries. With no sizes it starts empty.
            foreach (var shapeSize in this.ParentViewModel.ParentViewModel.ShapeSizeCollection)
            {
                var control = result.CreateSizeSpecificControlDimensioningData();
                // Only the size id is set here; every other value of the entry keeps the default
                // from the data item.
                control.ShapeSizeId = shapeSize.Id;
                result.AddSizeSpecificControlDimensioningData(control);
            }

            return result;
        }
        #endregion //Protected Properties
    }
}
