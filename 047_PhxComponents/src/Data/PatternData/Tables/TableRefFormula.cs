/*
 * Holds the formula table of grading data. Each formula lists the measurements and formulas it
 * uses, and those references are counted on Add and released on Remove.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefFormula : TableRefBase<ITableItemRefFormula>, ITableRefFormula
	{
		public TableRefFormula([NotNull] GradingData gradingData) : base(gradingData)
		{
		}

		IGradingData ITableRefFormula.GradingData => (IGradingData)Presenter;

		[NotNull]
		internal GradingData GradingData => (GradingData)Presenter;

		public override ITableItemRefFormula CreateItem()
		{
			return new TableItemRefFormula(null);
		}

		public override TableKind Kind => TableKind.Formula;

		public Key16 GetNextFreeMainKey()
		{
			Key16 key = Key16.Empty;
			// The while form lets t reach 65535, and breaking before t++ stops the ushort from
			// wrapping to 0.
			ushort t = 1;
			while (true)
			{
				if (!ContainsKey(key = key.CreateFormulaKey(t)))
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

		public override bool Add(ITableItemRefFormula item)
		{
			var usedMeasurementOrFormula = item.UsedMeasurementOrFormula;
			// A null or empty reference list adds the item without touching usage counts.
			if (usedMeasurementOrFormula != null && usedMeasurementOrFormula.Length > 0)
			{
				usedMeasurementOrFormula = item.UsedMeasurementOrFormula;
				for (int i = 0; i < usedMeasurementOrFormula.Length; i++)
				{
					UsedMeasurementOrFormulaReference reference = usedMeasurementOrFormula[i];
					// Each reference is counted against Measurement2 when IsMeasurement is set and
					// against Formula otherwise, so a formula that lists the same measurement
					// twice counts it twice.
					UpdateTableUsed(Key16.Empty, reference.TableItemKey, (!reference.IsMeasurement) ? TableKind.Formula : TableKind.Measurement2, item);
				}
			}
			return base.Add(item);
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			// References are released only for a stored formula; base.Remove still runs and sets
			// the result.
			if (items.ContainsKey(key))
			{
				ITableItemRefFormula tableItemRefFormula = this[key];
				UsedMeasurementOrFormulaReference[] usedMeasurementOrFormula = tableItemRefFormula.UsedMeasurementOrFormula;
				if (usedMeasurementOrFormula != null && usedMeasurementOrFormula.Length > 0)
				{
					usedMeasurementOrFormula = tableItemRefFormula.UsedMeasurementOrFormula;
					for (int i = 0; i < usedMeasurementOrFormula.Length; i++)
					{
						UsedMeasurementOrFormulaReference reference = usedMeasurementOrFormula[i];
						UpdateTableUsed(reference.TableItemKey, Key16.Empty, (!reference.IsMeasurement) ? TableKind.Formula : TableKind.Measurement2, tableItemRefFormula);
					}
				}
			}
			return base.Remove(key, setModified);
		}
	}
}
