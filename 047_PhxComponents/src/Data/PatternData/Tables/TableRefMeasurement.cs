/*
 * Keeps the measurement table of grading data: it creates detached measurement items, optionally
 * prefilled with key, description and print-out flag, and hands out the lowest measurement key not
 * yet used.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	using JetBrains.Annotations;
	using PatternData.Grading;

	/// <summary>
	/// Class TableRefMeasurement.
	/// Implements the <see cref="TableRefBase{T}" />
	/// </summary>
	/// <seealso cref="TableRefBase{T}" />
	internal class TableRefMeasurement : TableRefBase<ITableItemRefMeasurement>, ITableRefMeasurement
	{
		public TableRefMeasurement([NotNull] GradingData gradingData) : base(gradingData) { }

		IGradingData ITableRefMeasurement.GradingData => (IGradingData)Presenter;

		[NotNull] internal GradingData GradingData => (GradingData)Presenter;

		#region Factory

		public override ITableItemRefMeasurement CreateItem() { return new TableItemRefMeasurement(null); }

		public ITableItemRefMeasurement CreateItem(Key16 key, string description, bool isPrintOut)
		{
			return new TableItemRefMeasurement(null)
			{
				Key = key,
				Description = description,
				IsPrintOut = isPrintOut
			};
		}

		#endregion

		public override TableKind Kind => TableKind.Measurement2;

		#region Key allocation

		/// <summary>
		/// Tries measurement numbers from 1 upward and returns the first key the table lacks; with
		/// 1 and 2 present it returns the key for 3. Key16.Empty signals that no number was free.
		/// </summary>
		public Key16 GetNextFreeMainKey()
		{
			var result = Key16.Empty;
			for (var w = (ushort) 1; w <= 65535; w++) // 1..65535
			{
				if(this.ContainsKey(result = result.CreateMeasurementKey(w)) == false)
					return result;
			}
			return Key16.Empty;
		}

		#endregion Key allocation
	}
}
