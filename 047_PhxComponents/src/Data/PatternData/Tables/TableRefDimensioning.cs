/*
 * Holds the dimensioning table of grading data and keeps the usage of the measurement and formula
 * tables in step with its items. Add counts each item's measurement and formula references before
 * the base insert, and Remove releases them before the base removal.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefDimensioning : TableRefBase<ITableItemRefDimensioning>, ITableRefDimensioning
	{
		public TableRefDimensioning([NotNull] GradingData gradingData) : base(gradingData)
		{
		}

		IGradingData ITableRefDimensioning.GradingData => (IGradingData)Presenter;

		[NotNull]
		internal GradingData GradingData => (GradingData)Presenter;

		public override ITableItemRefDimensioning CreateItem()
		{
			return new TableItemRefDimensioning(null);
		}

		public override TableKind Kind => TableKind.Dimensioning;

		public Key16 GetNextFreeMainKey()
		{
			Key16 key = Key16.Empty;
			ushort t = 1;
			// Unlike a for loop bounded by ushort.MaxValue, this loop also tries t = 65535. The
			// break comes before t++ because incrementing 65535 would wrap to 0 and the loop would
			// never end.
			while (true)
			{
				if (!ContainsKey(key = key.CreateDimensioningKey(t)))
				{
					return key;
				}
				if (t == ushort.MaxValue)
				{
					break;
				}
				t++;
			}
			return Key16.Empty;
		}

		public override bool Add(ITableItemRefDimensioning item)
		{
			// A reference is counted only when it is present and nonzero; measurement references
			// are counted against TableKind.Measurement2.
			if (item.MeasurementKey.HasValue && item.MeasurementKey.Value.Key != 0)
			{
				UpdateTableUsed(Key16.Empty, item.MeasurementKey.Value, TableKind.Measurement2, item);
			}
			if (item.FormulaKey.HasValue && item.FormulaKey.Value.Key != 0)
			{
				UpdateTableUsed(Key16.Empty, item.FormulaKey.Value, TableKind.Formula, item);
			}
			return base.Add(item);
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			// Usage is released only for a stored item; base.Remove runs regardless and gives the
			// result.
			if (items.ContainsKey(key))
			{
				ITableItemRefDimensioning tableItemRefDimensioning = this[key];
				if (tableItemRefDimensioning.MeasurementKey.HasValue && tableItemRefDimensioning.MeasurementKey.Value.Key != 0)
				{
					UpdateTableUsed(tableItemRefDimensioning.MeasurementKey.Value, Key16.Empty, TableKind.Measurement2, tableItemRefDimensioning);
				}
				if (tableItemRefDimensioning.FormulaKey.HasValue && tableItemRefDimensioning.FormulaKey.Value.Key != 0)
				{
					UpdateTableUsed(tableItemRefDimensioning.FormulaKey.Value, Key16.Empty, TableKind.Formula, tableItemRefDimensioning);
				}
			}
			return base.Remove(key, setModified);
		}
	}
}
