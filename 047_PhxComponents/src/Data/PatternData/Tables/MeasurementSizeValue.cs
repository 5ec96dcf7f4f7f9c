/*
 * Ties a value and an optional top value to a shape size Guid, which stays fixed after
 * construction.
 */
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	public class MeasurementSizeValue<T> where T : struct
	{
		private readonly Guid shapeSizeId;
		public T Value;
		public T? ValueTop;

		public MeasurementSizeValue(Guid shapeSizeId, T value, T? valueTop)
		{
			this.shapeSizeId = shapeSizeId;
			Value = value;
			ValueTop = valueTop;
		}

		public Guid ShapeSizeId => shapeSizeId;
	}

}
