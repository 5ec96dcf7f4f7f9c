/*
 * Wraps a measurement size value with its dimensioning correction, and supports deep copying and a
 * field-wise equality check against another instance.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
	public class SingleShapeCorrection : Phx.IPhxCloneable<SingleShapeCorrection>
	{
		KeyValuePair<MeasurementSizeValue<double>, DimensioningCorrection> keyValuePair;
		public SingleShapeCorrection(KeyValuePair<MeasurementSizeValue<double>, DimensioningCorrection> keyValuePair)
		{
			this.keyValuePair = keyValuePair;
		}

		public MeasurementSizeValue<double> SizeValue => keyValuePair.Key;
		public DimensioningCorrection DimensioningCorrection => keyValuePair.Value;

		public SingleShapeCorrection PhxClone()
		{
			// Builds new correction and size value objects, so editing the clone does not change
			// the source; a null correction stays null.
			DimensioningCorrection correctionClone = (DimensioningCorrection != null) ? new DimensioningCorrection(DimensioningCorrection.CorrectionInLinearUnit, DimensioningCorrection.CorrectionInStitchUnit) : null;
			return new SingleShapeCorrection(
				new(new(SizeValue.ShapeSizeId, SizeValue.Value, SizeValue.ValueTop),
				correctionClone));
		}

		internal bool CompareIsEqual(SingleShapeCorrection ssc)
		{
			// Corrections match when both are null, or both hold equal linear and stitch values;
			// one null and one set counts as unequal.
			bool isSameCorrection = (DimensioningCorrection != null && ssc.DimensioningCorrection != null) ?
				DimensioningCorrection.CorrectionInLinearUnit.Equals(ssc.DimensioningCorrection.CorrectionInLinearUnit) &&
				DimensioningCorrection.CorrectionInStitchUnit.Equals(ssc.DimensioningCorrection.CorrectionInStitchUnit) :
				(DimensioningCorrection == null && ssc.DimensioningCorrection == null);

			// ValueTop is not compared, so two entries that differ only in their top value count
			// as equal.
			return (SizeValue.ShapeSizeId.Equals(ssc.SizeValue.ShapeSizeId)
				&& SizeValue.Value.Equals(ssc.SizeValue.Value)) && isSameCorrection;
		}
	}
}
