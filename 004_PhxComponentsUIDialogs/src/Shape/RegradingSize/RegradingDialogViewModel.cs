/*
 * Drives the dialog that regrades one size of a shape collection from a reference size. Setting
 * the source size picks a default reference among the other sizes by SortIndex. Setting the
 * reference then sets the grading direction from how the two sort indices compare. OK runs the
 * size calculation of the grading shaping service inside a transaction, passing either the factor
 * or the difference mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.ApplicationService;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Shape.RegradingSize
{
	[HelpTopic(HelpTopicId.DialogRegradingOfASize)]
	public class RegradingDialogViewModel : DialogViewModelBase
	{
		private readonly IShapeCollectionViewModel shapeCollectionViewModel;

		private IShapeSizeDataViewModel referenceSizeDataViewModel;
		private IShapeSizeDataViewModel sourceSizeDataViewModel;
		/// <summary>
		/// The defaults start the dialog with a factor of 2, increasing grading and factor mode.
		/// </summary>
		private double factor = 2;
		private bool isIncreaseGrading = true;
		private bool useFactor = true;

		public RegradingDialogViewModel(IShapeCollectionViewModel shapeCollectionViewModel, IShapeSizeDataViewModel item)
		{
			// This field must be set before SourceSizeDataViewModel, because that setter picks the
			// reference from ExistingSizes, which reads this field.
			this.shapeCollectionViewModel = shapeCollectionViewModel;
			this.SourceSizeDataViewModel = item;
		}

		public IEnumerable<IShapeSizeDataViewModel> ExistingSizes
		{
			get
			{
				return this.shapeCollectionViewModel.ShapeSizeCollection;
			}
		}

		public double Factor
		{
			get
			{
				return this.factor;
			}
			set
			{
				this.factor = value;
				this.OnAutoPropertyChanged();
			}
		}

		public bool IsIncreaseGrading
		{
			get
			{
				return this.isIncreaseGrading;
			}
			set
			{
				if (this.isIncreaseGrading != value)
				{
					this.isIncreaseGrading = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSourceSizeEqualsReferenceSize
		{
			get
			{
				// This compares references: interfaces cannot overload ==, so it is true only for
				// the same object.
				return this.SourceSizeDataViewModel == this.ReferenceSizeDataViewModel;
			}
		}

		public IShapeSizeDataViewModel ReferenceSizeDataViewModel
		{
			get
			{
				return this.referenceSizeDataViewModel;
			}

			set
			{
				// The field is stored first, because SetGradingDirection reads it back through the
				// property.
				this.referenceSizeDataViewModel = value;
				this.OnPropertyChanged(() => IsSourceSizeEqualsReferenceSize);
				this.SetGradingDirection();
				this.OnAutoPropertyChanged();
			}
		}

		public IShapeSizeDataViewModel SourceSizeDataViewModel
		{
			get
			{
				return this.sourceSizeDataViewModel;
			}

			set
			{
				// The source is stored before SetReferenceSize runs, since that method and
				// SetGradingDirection compare against it.
				this.sourceSizeDataViewModel = value;
				this.SetReferenceSize();
				this.OnPropertyChanged(() => Title);
				this.OnAutoPropertyChanged();
			}
		}

		public string Title
		{
			get
			{
				return Phx.Translation.TranslationManager.Translation["RegradingDialog_Title"].ToString() + " " + this.SourceSizeDataViewModel.Name;
			}
		}

		public bool UseDifference
		{
			get
			{
				return !this.UseFactor;
			}

			set
			{
				// No field of its own: it always reads and writes the inverse of UseFactor, so the
				// two flags can never agree.
				this.UseFactor = !value;
				this.OnAutoPropertyChanged();
			}
		}

		public bool UseFactor
		{
			get
			{
				return this.useFactor;
			}

			set
			{
				this.useFactor = value;
				this.OnAutoPropertyChanged();
			}
		}

		protected override bool OnOk()
		{
			Mouse.SetCursor(Cursors.Wait);
			var shaping = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
			if (shaping == null)
			{
				throw new ArgumentException("ShapeingBase is not ShapingGrading");
			}

			// The calculation runs inside a TransactionUnit whose disposal closes the transaction.
			using (new TransactionUnit(TransactionId.ShapeBasicsDialogCalculateShapeSize))
			{
				shaping.ShapeSizeBusiness.CalculateShapeSize(this.SourceSizeDataViewModel, this.ReferenceSizeDataViewModel, true, this.IsIncreaseGrading, this.UseFactor, this.Factor);
			}

			Mouse.SetCursor(Cursors.Arrow);

			return true;
		}

		private void SetGradingDirection()
		{
			// Equal sort indices, including the case where reference and source are the same
			// object, leave the current direction unchanged; for source index 4 and reference 3 it
			// becomes increasing.
			if (this.SourceSizeDataViewModel.SortIndex != this.ReferenceSizeDataViewModel.SortIndex)
			{
				this.IsIncreaseGrading = this.SourceSizeDataViewModel.SortIndex > this.ReferenceSizeDataViewModel.SortIndex;
			}
		}

		/// <summary>
		/// The candidates are the sizes below and above the source by SortIndex. If there are more
		/// lower sizes, the reference is the last lower size in collection order. Otherwise,
		/// including a tie, it is the first higher size. With indices 1 to 5 and source 4 there are
		/// three lower and one higher, so the last lower size is chosen; with source 3 the counts
		/// tie 2 to 2 and the first higher size wins.
		/// </summary>
		private void SetReferenceSize()
		{
			List<IShapeSizeDataViewModel> lowerSizes = (from itm in this.ExistingSizes where itm.SortIndex < this.SourceSizeDataViewModel.SortIndex select itm).ToList();

			List<IShapeSizeDataViewModel> higherSizes = (from itm in this.ExistingSizes where itm.SortIndex > this.SourceSizeDataViewModel.SortIndex select itm).ToList();

			if (higherSizes.Count > 0 || lowerSizes.Count > 0)
			{
				this.ReferenceSizeDataViewModel = lowerSizes.Count > higherSizes.Count ? lowerSizes.Last() : higherSizes.First();
			}
			else
			{
				// With no other size in the collection, the source becomes its own reference.
				this.ReferenceSizeDataViewModel = this.SourceSizeDataViewModel;
			}
		}
	}
}
