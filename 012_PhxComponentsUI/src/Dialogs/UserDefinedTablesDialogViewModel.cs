/*
 * Holds the table print options, all starting off, with a three-level chain among the measurement
 * flags. Sublines count only while the measurement table is on, and correction counts only while
 * sublines count. Each setter notifies the properties that depend on it, so bound checkboxes
 * refresh together.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs
{
	internal class UserDefinedTablesDialogViewModel : DialogViewModelBase
	{
		private bool isPrintTableMeasurement;
		private bool isPrintTableMeasurementWithSublines;
		private bool isPrintTableMeasurementWithCorrection;
		private bool isPrintTableStitchDensity;
		private bool isPrintTableYarn;
		private bool isPrintTableKnittingRange;
		private bool isPrintTableStitchLength;

		public bool IsPrintTableMeasurement
		{
			get => isPrintTableMeasurement;
			set
			{
				if (isPrintTableMeasurement != value)
				{
					isPrintTableMeasurement = value;
					OnAutoPropertyChanged();
					// Both dependent getters read this flag, so their effective values can change
					// here even though their own fields did not.
					OnPropertyChanged(() => IsPrintTableMeasurement_WithSublines);
					OnPropertyChanged(() => IsPrintTableMeasurement_WithCorrection);
				}
			}
		}

		public bool IsPrintTableMeasurement_WithSublines
		{
			// The stored field survives when the parent is switched off. Example: field true,
			// measurement false, getter false; when measurement is switched back to true, the
			// getter returns true again.
			get => isPrintTableMeasurementWithSublines && IsPrintTableMeasurement;
			set
			{
				if (isPrintTableMeasurementWithSublines != value)
				{
					isPrintTableMeasurementWithSublines = value;
					OnAutoPropertyChanged();
					// Correction's getter reads this property, so it must be re-announced as well.
					OnPropertyChanged(() => IsPrintTableMeasurement_WithCorrection);
				}
			}
		}

		public bool IsPrintTableMeasurement_WithCorrection
		{
			// Goes through the sublines getter, so correction is effective only when all three
			// flags are true.
			get => isPrintTableMeasurementWithCorrection && IsPrintTableMeasurement_WithSublines;
			set
			{
				if (isPrintTableMeasurementWithCorrection != value)
				{
					isPrintTableMeasurementWithCorrection = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPrintTableStitchDensity
		{
			get => isPrintTableStitchDensity;
			set
			{
				if (isPrintTableStitchDensity != value)
				{
					isPrintTableStitchDensity = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPrintTableYarn
		{
			get => isPrintTableYarn;
			set
			{
				if (isPrintTableYarn != value)
				{
					isPrintTableYarn = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPrintTableKnittingRange
		{
			get => isPrintTableKnittingRange;
			set
			{
				if (isPrintTableKnittingRange != value)
				{
					isPrintTableKnittingRange = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPrintTableStitchLength
		{
			get => isPrintTableStitchLength;
			set
			{
				if (isPrintTableStitchLength != value)
				{
					isPrintTableStitchLength = value;
					OnAutoPropertyChanged();
				}
			}
		}

		protected override bool OnOk() => true;
	}
}
