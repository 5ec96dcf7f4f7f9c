/*
 * Wraps one measurement data item as a view model. Setters write the data item inside a
 * PatternProject_Operations transaction. The data item's TableItemChanged notifications become
 * property-change notifications. Each notification is then re-raised on this item's ItemChanged
 * event and forwarded to the parent table view model. Cleanup undoes the data-item subscription
 * and drops all ItemChanged subscribers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;


namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement
{
	[DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemMeasurementViewModel : TableItemRefMeasurementOrFormulaBaseViewModel<TableMeasurementViewModel, ITableItemRefMeasurement>, ITableItemMeasurementViewModel
	{
		/// <summary>
		/// Weak event store behind ItemChanged; it is emptied in Cleanup.
		/// </summary>
		private readonly UiWeakEvent itemChangedUiWeakEvent = new();

		public TableItemMeasurementViewModel ( TableMeasurementViewModel parentViewModel, ITableItemRefMeasurement tableDataItem) : base(parentViewModel, tableDataItem)
        {
			// This subscription is removed only in Cleanup, so until then the data item keeps a
			// reference to this view model.
			this.DataItem.TableItemChanged += OnTableItemChanged;
        }


	    public string DebuggerDisplay => $"{nameof(TableItemMeasurementViewModel)} {nameof(Key)} : {this.Key.Key} \t {nameof(Description)} : {this.Description}";

		
		public double DifferenceToNextSizeInCm
		{
			get => this.DataItem.DifferenceToNextSizeInCm;
			set
			{
				// Unchanged values open no transaction, e.g. setting 2.5 when the item already
				// holds 2.5 does nothing; with Equals, NaN also counts as unchanged.
				if (!(DifferenceToNextSizeInCm.Equals(value)))
				{
					// No property notification is raised here; bindings update only when the data
					// item reports the change through TableItemChanged.
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject_Operations, () => this.DataItem.DifferenceToNextSizeInCm = value );
				}
			}
		}


		public override bool IsFormula => false;


		public bool IsPrintOut
		{
			get => this.DataItem.IsPrintOut;
			set
			{
				if (this.IsPrintOut != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject_Operations, () => this.DataItem.IsPrintOut = value);
				}
			}
		}


		/// <summary>
		/// Walks up three parents: table, then grading data, then the shape collection.
		/// </summary>
		public override IShapeCollectionViewModel ShapeCollectionViewModel => this.ParentViewModel.ParentViewModel.ParentViewModel;


		public ITableMeasurementViewModel TableMeasurementViewModel => this.ParentViewModel;


		public event EventHandler<EventArgs<TableItemRefMeasurementProperties>> ItemChanged
		{
			add => itemChangedUiWeakEvent.Add(value);
			remove => itemChangedUiWeakEvent.Remove(value);
		}


		public override void Cleanup ()
        {
	        // Detaching first stops new notifications from arriving while subscribers are cleared
	        // and the base class cleans up.
	        this.DataItem.TableItemChanged -= OnTableItemChanged;
	        this.itemChangedUiWeakEvent.Clear();
	        base.Cleanup();
		}


		public override string ToString ()
        {
			return this.DebuggerDisplay;
        }


		private void OnTableItemChanged ( object sender, EventArgs<TableItemRefMeasurementProperties> eventArgs )
		{
			switch (eventArgs.Argument)
			{
				case TableItemRefMeasurementProperties.Key: OnPropertyChanged(() => this.Key); break;
				// Description changes also notify DescriptionWithoutTranslation, and an Index
				// change below also notifies DisplayIndex, because these values move together.
				case TableItemRefMeasurementProperties.Description: OnPropertyChanged(() => this.Description); 
					OnPropertyChanged(() => DescriptionWithoutTranslation);
					break;
				case TableItemRefMeasurementProperties.ItemColor: OnPropertyChanged(() => this.ItemColor); break;
				case TableItemRefMeasurementProperties.ShapeTypeControlId : OnPropertyChanged(() => this.ShapeTypeControlId); break;
				case TableItemRefMeasurementProperties.DifferenceToNextSizeInCm: OnPropertyChanged(() => this.DifferenceToNextSizeInCm); break;
				case TableItemRefMeasurementProperties.IsPrintOut: OnPropertyChanged(() => this.IsPrintOut); break;
				case TableItemRefMeasurementProperties.Index: OnPropertyChanged(() => this.Index); OnPropertyChanged(() => this.DisplayIndex); break;
			}

			// Runs for every argument, including values the switch does not match, so listeners
			// see all changes. Item-level listeners are told first, then the parent table's
			// combined event.
			this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefMeasurementProperties>(eventArgs.Argument));
			this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefMeasurementProperties>(eventArgs.Argument));
		}
	}
}
