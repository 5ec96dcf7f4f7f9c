/*
 * Holds one correction expressed twice, as a linear amount and as a whole number of stitches.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	public class DimensioningCorrection
	{
		public double CorrectionInLinearUnit { get; set; }
		public int CorrectionInStitchUnit { get; set; }

		public DimensioningCorrection(double correctionInLinearUnit, int correctionInStitchUnit)
		{
			CorrectionInLinearUnit = correctionInLinearUnit;
			CorrectionInStitchUnit = correctionInStitchUnit;
		}
	}
}
