/*
 * Keeps the needle bed distance table of a pattern project and hands out the lowest free plain
 * key.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	using System;
	using PatternData.PatternProject;

	/// <summary>
	/// Class TableRefNeedleBedDistance.
	/// Implements the <see cref="TableRefBase{T}" />
	/// </summary>
	/// <seealso cref="TableRefBase{T}" />
	internal class TableRefNeedleBedDistance : TableRefBase<ITableItemRefNeedleBedDistance>, ITableRefNeedleBedDistance
	{
		public TableRefNeedleBedDistance([JetBrains.Annotations.NotNull] PatternProjectData patternProject) : base(patternProject) { }

		public override TableKind Kind => TableKind.NeedleBedDistance;

		public IPatternProjectData PatternProject => (IPatternProjectData)Presenter;

		#region Factory

		public override ITableItemRefNeedleBedDistance CreateItem() { return new TableItemRefNeedleBedDistance(null); }

		#endregion

		#region Key allocation

		/// <summary>
		/// Checks the items dictionary directly for keys 1 to 65534 and returns the first absent
		/// one, so with 1 and 2 used it returns 3. When all are taken it throws
		/// NotFiniteNumberException rather than returning Key16.Empty.
		/// </summary>
		public Key16 GetNextFreeKey()
		{
			for (ushort k = 1; k < 65535; k++)
			{
				if (this.items.ContainsKey((Key16)k) == false)
					return new Key16(k);
			}

			throw new NotFiniteNumberException("no more free keys available");
		}
		#endregion Key allocation
	}
}
