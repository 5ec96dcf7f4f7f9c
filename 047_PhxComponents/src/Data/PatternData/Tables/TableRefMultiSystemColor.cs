/*
 * Keeps the multi-system color table of a pattern project, whose entries each refer to up to six
 * colors. Add reports each nonzero color key as newly used in the color table before storing the
 * entry. Remove reports each one as released before the base removal, while the entry can still be
 * read. This keeps color usage in step with this table's contents.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	using System.Xml.Linq;
	using JetBrains.Annotations;
	using PatternData.Pattern;
	using PatternData.PatternProject;
	using PatternData.State;

	/// <summary>
	/// Class TableRefMultiSystemColor.
	/// Implements the <see cref="TableRefBase{T}" />
	/// </summary>
	/// <seealso cref="TableRefBase{T}" />
	internal class TableRefMultiSystemColor : TableRefBase<ITableItemRefMultiSystemColor>, ITableRefMultiSystemColor
	{
		public TableRefMultiSystemColor([NotNull] PatternProjectData patternProject) : base(patternProject) { }

		public IPatternProjectData PatternProject => (IPatternProjectData)Presenter;

		#region Factory

		public override ITableItemRefMultiSystemColor CreateItem() { return new TableItemRefMultiSystemColor(null); }

		#endregion

		public override TableKind Kind => TableKind.MultiSystemColor;
		#region IEditableTable

		/// <summary>
		/// A zero color key marks an empty slot and is not reported; an entry using the same color
		/// in two slots reports it twice, once per slot.
		/// </summary>
		public override bool Add(ITableItemRefMultiSystemColor item)
		{
			// depending table stuff
			if (item.Color1Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.Color1Key, TableKind.Color, item);
			if (item.Color2Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.Color2Key, TableKind.Color, item);
			if (item.Color3Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.Color3Key, TableKind.Color, item);
			if (item.Color4Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.Color4Key, TableKind.Color, item);
			if (item.Color5Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.Color5Key, TableKind.Color, item);
			if (item.Color6Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.Color6Key, TableKind.Color, item);

			return base.Add(item);
		}

		/// <summary>
		/// An unknown key skips the release step and is passed to the base as is.
		/// </summary>
		public override bool Remove(Key16 key, bool setModified)
		{
			if (this.ContainsKey(key))
			{
				var item = this[key];
				// depending table stuff
				if (item.Color1Key.Key != 0)
					this.UpdateTableUsed(item.Color1Key, Key16.Empty, TableKind.Color, item);
				if (item.Color2Key.Key != 0)
					this.UpdateTableUsed(item.Color2Key, Key16.Empty, TableKind.Color, item);
				if (item.Color3Key.Key != 0)
					this.UpdateTableUsed(item.Color3Key, Key16.Empty, TableKind.Color, item);
				if (item.Color4Key.Key != 0)
					this.UpdateTableUsed(item.Color4Key, Key16.Empty, TableKind.Color, item);
				if (item.Color5Key.Key != 0)
					this.UpdateTableUsed(item.Color5Key, Key16.Empty, TableKind.Color, item);
				if (item.Color6Key.Key != 0)
					this.UpdateTableUsed(item.Color6Key, Key16.Empty, TableKind.Color, item);
			}

			return base.Remove(key, setModified);
		}

		#endregion IEditableTable
	}
}
