/*
 * Holds the control-dimensioning table of grading data and finds a free main key for new entries.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefControlDimensioning : TableRefBase<ITableItemRefControlDimensioning>, ITableRefControlDimensioning
	{
		public TableRefControlDimensioning([NotNull] GradingData gradingData) : base(gradingData)
		{
		}

		IGradingData ITableRefControlDimensioning.GradingData => (IGradingData)Presenter;

		[NotNull]
		internal GradingData GradingData => (GradingData)Presenter;

		public override ITableItemRefControlDimensioning CreateItem()
		{
			return new TableItemRefControlDimensioning(null);
		}

		public override TableKind Kind => TableKind.ControlDimensioning;

		/// <summary>
		/// Tries t from 1 to 65534, each time building the key from the previous one with
		/// CreateDimensioningKey. It returns the first key not in the table, or Key16.Empty when
		/// none is free.
		/// </summary>
		public Key16 GetNextFreeMainKey()
		{
			Key16 key = Key16.Empty;
			for (ushort t = 1; t < ushort.MaxValue; t++)
			{
				if (!ContainsKey(key = key.CreateDimensioningKey(t)))
				{
					return key;
				}
			}
			return Key16.Empty;
		}
	}
}
