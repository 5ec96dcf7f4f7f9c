using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning
{
	/// <summary>
	/// Wraps the correction for one shape size of a dimensioning. It also exposes the length of the
	/// measurement or formula that the dimensioning depends on.
	/// </summary>
	public class SizeSpecificDimensioningViewModel : BindingBase, ISizeSpecificDimensioningViewModel
	{
		/// <summary>
		/// Freeze visibility of the view model to SizeSpecificDimensioningViewModel which is neccessary to
		/// avoid a cyclic dependency between the dimensioning view model and the size specific dimensioning
		/// view model if the dimensioning view model is made visible to the size specific one.
		/// </summary>
		public SizeSpecificDimensioningViewModel(
			TableItemDimensioningViewModel parentViewModel,
			ISizeSpecificDimensioningData sizeSpecificDimensioningData)
		{
			this.ParentViewModel = parentViewModel;

			SizeSpecificDimensioningData = sizeSpecificDimensioningData;
			SizeSpecificDimensioningData.Changed += OnSizeSpecificDimensioningChanged;

			// A formula dependency takes precedence when both flags are set. First throws if the
			// formula or measurement has no entry for this shape size.
			if (ParentViewModel.IsDependentOnFormula)
			{
				// ShapeSizeId is read from the data, so the data must be assigned before this
				// lookup.
				dependentSizeSizeSpecificMeasurementOrFormulaViewModel = ParentViewModel.FormulaViewModel
					.SizeSpecificMeasurementOrFormulaCollection.First(itm =>
						itm.ShapeSizeId == this.ShapeSizeId);
			}
			else if (ParentViewModel.IsDependentOnMeasurement)
			{
				dependentSizeSizeSpecificMeasurementOrFormulaViewModel = ParentViewModel.MeasurementViewModel
					.SizeSpecificMeasurementOrFormulaCollection.First(itm =>
						itm.ShapeSizeId == this.ShapeSizeId);
			}

			// The dependency is null when the parent depends on neither a formula nor a
			// measurement.
			if (dependentSizeSizeSpecificMeasurementOrFormulaViewModel != null)
			{
				dependentSizeSizeSpecificMeasurementOrFormulaViewModel.ItemChanged += OnDependentSizeSpecificChanged;
			}
		}

		/// <summary>
		/// The parent view model
		/// </summary>
		public TableItemDimensioningViewModel ParentViewModel { get; }

		/// <summary>
		/// If data gets destroyed, remove events in order to make desctuctor reachable
		///
		/// <note>
		/// <see cref="SizeSpecificDimensioningData"/> does not get remove because the hosting structure has ownership.
		/// </note>
		/// </summary>
		public void Cleanup()
		{
			SizeSpecificDimensioningData.Changed -= OnSizeSpecificDimensioningChanged;
			if (dependentSizeSizeSpecificMeasurementOrFormulaViewModel != null)
			{
				dependentSizeSizeSpecificMeasurementOrFormulaViewModel.ItemChanged -= OnDependentSizeSpecificChanged;
			}

			// The dependency's ItemChanged is detached above because it is a plain event on
			// another view model.
			shapeSizeDataViewModel = null;

			itemChangedUiWeakEvent.Clear();
		}

		/// <summary>
		/// Calculated length
		/// </summary>
		public double LengthInCm
		{
			get
			{
				// This throws a NullReferenceException when the dimensioning depends on neither a
				// formula nor a measurement.
				return dependentSizeSizeSpecificMeasurementOrFormulaViewModel.LengthInCm;
			}
		}

		/// <summary>
		/// Correction in cm of the linked item data
		/// </summary>
		public double CorrectionInCm
		{
			get
			{
				return SizeSpecificDimensioningData.CorrectionInCm;
			}
			set
			{
				// Equal values open no transaction, so no empty undo step is recorded.
				if (!CorrectionInCm.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => SizeSpecificDimensioningData.CorrectionInCm = value);
				}
			}
		}

		/// <summary>
		/// Correction in stitches of the linked item data
		/// </summary>
		public short CorrectionInStitches
		{
			get
			{
				return SizeSpecificDimensioningData.CorrectionInStitches;
			}
			set
			{
				if (CorrectionInStitches != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => SizeSpecificDimensioningData.CorrectionInStitches = value);
				}
			}
		}

		/// <summary>
		/// Shape size id of the linked item data
		/// </summary>
		public Guid ShapeSizeId
		{
			get
			{
				return SizeSpecificDimensioningData.ShapeSizeId;
			}
			set
			{
				if (ShapeSizeId != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => SizeSpecificDimensioningData.ShapeSizeId = value);
				}
			}
		}

		/// <summary>
		/// View model of the provided key
		/// </summary>
		public IShapeSizeDataViewModel ShapeSizeDataViewModel
		{
			get
			{
				// Looked up by id among the sizes of the shape and cached. A miss returns null, is
				// not cached, and is searched again on the next read.
				return shapeSizeDataViewModel ??= this.ParentViewModel.ParentViewModel.ParentViewModel
					.ParentViewModel.ShapeSizeCollection.FirstOrDefault(itm => itm.Id == ShapeSizeId);
			}
		}

		/// <summary>
		/// Linked item data
		/// </summary>
		public ISizeSpecificDimensioningData SizeSpecificDimensioningData { get; }

		/// <summary>
		/// Broadcasted when the item was changed
		/// </summary>
		public event EventHandler<EventArgs<SizeSpecificDimensioningViewModelProperties>> ItemChanged
		{
			add
			{
				itemChangedUiWeakEvent.Add(value);
			}
			remove
			{
				itemChangedUiWeakEvent.Remove(value);
			}
		}

		/// <summary>
		/// Called when the dependent item has changed
		/// </summary>
		private void OnDependentSizeSpecificChanged(object sender,
			EventArgs<SizeSpecificMeasurementOrFormulaDataProperties> e)
		{
			// Only a change in the calculated length matters here. Other changes of the dependent
			// item are ignored.
			if (e.Argument == SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm)
			{
				OnPropertyChanged(() => LengthInCm);
				itemChangedUiWeakEvent.FireEvent(this,
					new EventArgs<SizeSpecificDimensioningViewModelProperties>(
						SizeSpecificDimensioningViewModelProperties.LengthInCm));
			}
		}

		/// <summary>
		/// Called when the item was changed
		/// </summary>
		private void OnSizeSpecificDimensioningChanged(object sender,
			EventArgs<SizeSpecificDimensioningDataProperties> e)
		{
			// The data enum is mapped to the view model enum by member name. Both enums must share
			// names for every data property, or Enum.Parse throws.
			SizeSpecificDimensioningViewModelProperties property =
				(SizeSpecificDimensioningViewModelProperties)
				Enum.Parse(
					typeof(SizeSpecificDimensioningDataProperties),
					e.Argument.ToString());

			switch (property)
			{
				case SizeSpecificDimensioningViewModelProperties.ShapeSizeId:
					OnPropertyChanged(() => ShapeSizeId);
					// The cached size view model is cleared before the notification, so bindings
					// resolve the new id.
					shapeSizeDataViewModel = null;
					OnPropertyChanged(() => ShapeSizeDataViewModel);
					break;
				case SizeSpecificDimensioningViewModelProperties.CorrectionInCm:
					OnPropertyChanged(() => CorrectionInCm);
					break;
				case SizeSpecificDimensioningViewModelProperties.CorrectionInStitches:
					OnPropertyChanged(() => CorrectionInStitches);
					break;
				default:
					Debug.Assert(false);
					break;
			}

			// The mapped view model property is forwarded after the bound properties have been
			// refreshed.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<SizeSpecificDimensioningViewModelProperties>(property));
		}

		// Route events over view model - avoid that they are routet over the data object
		readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent("SizeSpecificDimensioning - ChangeItem");

		readonly ISizeSpecificMeasurementOrFormulaViewModel
			dependentSizeSizeSpecificMeasurementOrFormulaViewModel;

		IShapeSizeDataViewModel shapeSizeDataViewModel;
	}
}
