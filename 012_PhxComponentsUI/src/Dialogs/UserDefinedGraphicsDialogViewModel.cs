/*
 * Holds three graphics print options for data binding; OK always succeeds, so the caller reads the
 * flags once the dialog has closed.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs
{
	internal class UserDefinedGraphicsDialogViewModel : DialogViewModelBase
	{
		/// <summary>
		/// All three defaults are true, so a fresh dialog prints both tables in the graphic and the
		/// dimension knit specification.
		/// </summary>
		private bool isPrintDimensionKnitSpecification = true;
		private bool isPrintMeasurementTableInGraphic = true;
		private bool isPrintStitchDensityTableInGraphic = true;

		public bool IsPrintMeasurementTableInGraphic
		{
			get => isPrintMeasurementTableInGraphic;
			set
			{
				// The setters raise a change notification only when the value actually changes,
				// which avoids redundant binding updates.
				if (isPrintMeasurementTableInGraphic != value)
				{
					isPrintMeasurementTableInGraphic = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPrintStitchDensityTableInGraphic
		{
			get => isPrintStitchDensityTableInGraphic;
			set
			{
				if (isPrintStitchDensityTableInGraphic != value)
				{
					isPrintStitchDensityTableInGraphic = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPrintDimensionKnitSpecification
		{
			get => isPrintDimensionKnitSpecification;
			set
			{
				if (isPrintDimensionKnitSpecification != value)
				{
					isPrintDimensionKnitSpecification = value;
					OnAutoPropertyChanged();
				}
			}
		}

		protected override bool OnOk() => true;
	}
}
