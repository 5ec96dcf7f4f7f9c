/*
 * Table view model for the measurement items of grading data. The constructor wraps each existing
 * data item through OnItemAdded, then initialises the used and referenced flags. New items are
 * placed at the end and get one size-specific entry per shape size. GetNewItemText produces a
 * default description that is not already in use. Each item's changes come back through
 * FireItemChangeEvent and are re-raised on a single table-level ItemChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement
{
    public class TableMeasurementViewModel : TableRefBaseViewModel<ITableRefMeasurement, ITableItemRefMeasurement, ITableItemMeasurementViewModel>, ITableMeasurementViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();



		public TableMeasurementViewModel(GradingDataViewModel parentViewModel, ITableRefMeasurement table) : base(table)
        {
            // Set before the items are wrapped, because item view models reach the shape
            // collection through this parent chain.
            this.ParentViewModel = parentViewModel;
            foreach (var item in this.DataTable)
            {
	            this.OnItemAdded(item);
            }
            // Flags are initialised only after every existing item has a view model.
            this.InitUsedFlags();
            this.InitReferencedFlags();
        }


        public GradingDataViewModel ParentViewModel { get; }
		public Validator DifferenceToNextSizeInCmValidation => ValidationHelper.MeasurementDifferenceToNextSizeInCmValidation;
		public Validator DifferenceToNextSizeInInchValidation => ValidationHelper.MeasurementDifferenceToNextSizeInInchValidation;
		public override IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel;
		public Validator LengthInCmValidation => ValidationHelper.MeasurementOrDimensioningLengthInCmValidation;
		public Validator LengthInInchValidation => ValidationHelper.MeasurementOrDimensioningLengthInInchValidation;

		/// <summary>
		/// Built on each call from the grading data's parent, so it reflects the current state
		/// rather than a cached one.
		/// </summary>
		public Validator GetNewMeasurementDescriptionValidation() => ValidationHelper.GetNewMeasurementOrFormulaDescriptionValidation(this.ParentViewModel.ParentViewModel);


		public override void Cleanup () 
		{
			base.Cleanup();
			// Subscribers are cleared after base cleanup, so any event raised during base cleanup
			// still reaches them.
			this.itemChangedUiWeakEvent.Clear();
		}


		public override ITableItemRefMeasurement CreateItem () 
		{
			var newItem = base.CreateItem();
			// Uses Items.Count at call time as the index; with three existing items the new one
			// gets 3.
			newItem.Index = Items.Count;
			// Adds one size-specific entry per shape size, tagged with that size's Id; with no
			// sizes the item gets none.
			foreach(var size in ParentViewModel.ParentViewModel.ShapeSizeCollection)
            {
				var sizeSpecificData = newItem.CreateSizeSpecificMeasurementOrFormulaData();
				sizeSpecificData.ShapeSizeId = size.Id;
                newItem.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
            }

			return newItem;
		}

		public string GetNewItemText()
		{
			string testSizeName;
			// Counts up from 1 until no item has exactly that description; if numbers 1 and 2 are
			// taken, the result ends in " 3".
			int valNr = 0;
			do
			{
				valNr = valNr + 1;
				testSizeName = this.Translation["NewMeasurementDummy"] + " " + valNr;
			} while (this.Items.Any(itm => itm.Description == testSizeName));

			return testSizeName;
		}

		public event EventHandler<EventArgs<ITableItemMeasurementViewModel, TableItemRefMeasurementProperties>> ItemChanged
		{
			add => itemChangedUiWeakEvent.Add(value);
			remove => itemChangedUiWeakEvent.Remove(value);
		}



		internal void FireItemChangeEvent ( ITableItemMeasurementViewModel tableItem, EventArgs<TableItemRefMeasurementProperties> e)
		{
			// Packs the item and the changed property into one argument so table listeners know
			// which row changed.
			this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemMeasurementViewModel, TableItemRefMeasurementProperties>(tableItem, e.Argument));
		}


		protected sealed override ITableItemMeasurementViewModel OnItemAdded ( ITableItemRefMeasurement item )
		{
			// Guard against duplicates: if a view model already wraps this data item, nothing is
			// added and null is returned.
			if (this.MyItems.All(itm => itm.DataItem != item))
			{
				var itemViewModel = new TableItemMeasurementViewModel(this, item);
				// The new view model is added to InternalItems through the factory's UI-thread
				// helper.
				Factory.AddSyncToUiThread<ITableItemMeasurementViewModel>(InternalItems, itemViewModel);
				return itemViewModel;
			}

			return null;
		}

        protected override void SetBaseInformation ()
        {
        }
    }
}
