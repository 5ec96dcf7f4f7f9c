using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning
{
	/// <summary>
	/// Table of dimensioning view models kept in step with the dimensioning data table of the
	/// grading data.
	/// </summary>
	public class TableDimensioningViewModel
		: TableRefBaseViewModel<ITableRefDimensioning, ITableItemRefDimensioning, ITableItemDimensioningViewModel>,
			ITableDimensioningViewModel
	{
		/// <summary>
		/// View model of dimensioning data
		/// </summary>
		public TableDimensioningViewModel(GradingDataViewModel parentViewModel,
			ITableRefDimensioning table)
			: base(table)
		{
			ParentViewModel = parentViewModel;
			// Existing data items are wrapped at construction. Later additions arrive through
			// OnItemAdded from the base class.
			foreach (ITableItemRefDimensioning item in DataTable)
			{
				OnItemAdded(item);
			}
		}

		/// <summary>
		/// The correction in cm validator.
		/// </summary>
		public Validator CorrectionInCmValidation
		{
			get
			{
				return ValidationHelper.DimensioningCorrectionInCmValidation;
			}
		}

		/// <summary>
		/// The correction in inch validator.
		/// </summary>
		public Validator CorrectionInInchValidation
		{
			get
			{
				return ValidationHelper.DimensioningCorrectionInInchValidation;
			}
		}

		/// <summary>
		/// The correction in stitches validator.
		/// </summary>
		public Validator CorrectionInStitchesValidation
		{
			get
			{
				return ValidationHelper.DimensioningCorrectionInStitches;
			}
		}

		/// <summary>
		/// The storage view model
		/// </summary>
		public GradingDataViewModel ParentViewModel { get; }

		/// <summary>
		///  The length in cm validator.
		/// </summary>
		public Validator LengthInCmValidation
		{
			get
			{
				return ValidationHelper.MeasurementOrDimensioningLengthInCmValidation;
			}
		}

		/// <summary>
		///  The length in inch validator.
		/// </summary>
		public Validator LengthInInchValidation
		{
			get
			{
				return ValidationHelper.MeasurementOrDimensioningLengthInInchValidation;
			}
		}

		/// <summary>
		/// <see cref="IPatternProjectDataViewModel" />
		/// </summary>
		public override IPatternProjectDataViewModel PatternProjectDataViewModel
		{
			get
			{
				return ParentViewModel.ParentViewModel.PatternProjectDataViewModel;
			}
		}

		/// <summary>
		/// Factory: Create a new dimensioning item with size specific data for every shape size
		/// </summary>
		public override ITableItemRefDimensioning CreateItem()
		{
			// Each new item gets one size specific entry per current shape size. A shape
			// collection with no sizes yields an item with no entries.
			ITableItemRefDimensioning dataItem = base.CreateItem();
			foreach (IShapeSizeDataViewModel shapeSize in ParentViewModel.ParentViewModel.ShapeSizeCollection)
			{
				ISizeSpecificDimensioningData sizeSpecificDimData = dataItem.CreateSizeSpecificDimensioningData();
				// The size id is set before the entry is added, so the item never holds an entry
				// without its size.
				sizeSpecificDimData.ShapeSizeId = shapeSize.Id;
				dataItem.AddSizeSpecificDimensioningData(sizeSpecificDimData);
			}
			return dataItem;
		}

		/// <summary>
		/// Called from base: A dimensioning item was added in my data collection
		/// </summary>
		protected sealed override ITableItemDimensioningViewModel OnItemAdded(ITableItemRefDimensioning item)
		{
			// Skips data items that already have a view model, so repeated add notifications
			// create no duplicates. In that case null is returned.
			if (MyItems.All(itm => !ReferenceEquals(itm.DataItem, item)))
			{
				var viewModel = new TableItemDimensioningViewModel(this, item);
				// The add is marshalled to the UI thread because bound collections must change
				// there.
				Factory.AddSyncToUiThread(InternalItems, viewModel);
				return viewModel;
			}
			return null;
		}

		/// <summary>
		/// Set base information
		/// </summary>
		protected override void SetBaseInformation()
		{
		}
	}
}
