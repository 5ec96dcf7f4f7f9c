/*
 * Keeps the multi-system yarn carrier table of an order, whose entries each refer to up to six
 * colors. Add and Remove report each nonzero color key as used or released, like the other
 * reference tables. When a recolor state was supplied, both the modified flag and these usage
 * reports go to it instead, so the order receives neither.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	using System.Xml.Linq;
	using JetBrains.Annotations;
	using PatternData.Pattern;
	using PatternData.State;

	/// <summary>
	/// Class TableRefMultiSystemYarnCarrier.
	/// Implements the <see cref="TableRefBase{T}" />
	/// </summary>
	/// <seealso cref="TableRefBase{T}" />
	internal class TableRefMultiSystemYarnCarrier : TableRefBase<ITableItemRefMultiSystemYarnCarrier>, ITableRefMultiSystemYarnCarrier
	{
		/// <summary>
		/// Optional; when null, modification goes to the base and usage reports go to Presenter.
		/// </summary>
		private readonly RecolorSlimStateData recolorSlimState;

		public TableRefMultiSystemYarnCarrier([NotNull] OrderData modifyEnqueue, [CanBeNull] RecolorSlimStateData recolorSlimState) : base(modifyEnqueue) { this.recolorSlimState = recolorSlimState; }

		IOrderData ITableRefMultiSystemYarnCarrier.Order => (IOrderData)Presenter;

		[NotNull] internal OrderData Order => (OrderData)Presenter;

		/// <summary>
		/// With a recolor state present only that state is marked modified; the base flag is left
		/// unchanged.
		/// </summary>
		public override void SetModified()
		{
			if (this.recolorSlimState != null)
				this.recolorSlimState.SetModified();
			else
				base.SetModified();
		}

		#region Factory

		public override ITableItemRefMultiSystemYarnCarrier CreateItem() { return new TableItemRefMultiSystemYarnCarrier(null); }

		#endregion

		public override TableKind Kind => TableKind.MultiSystemYarnCarrier;

		#region IEditableTable

		/// <summary>
		/// Zero keys mark unused slots and are skipped; Remove mirrors this with the stored entry's
		/// keys before the base removal.
		/// </summary>
		public override bool Add(ITableItemRefMultiSystemYarnCarrier item)
		{
			// depending table stuff
			if (item.YcOrPlatingYcColor1Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YcOrPlatingYcColor1Key, TableKind.Color, item);
			if (item.YcOrPlatingYcColor2Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YcOrPlatingYcColor2Key, TableKind.Color, item);
			if (item.YcOrPlatingYcColor3Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YcOrPlatingYcColor3Key, TableKind.Color, item);
			if (item.YcOrPlatingYcColor4Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YcOrPlatingYcColor4Key, TableKind.Color, item);
			if (item.YcOrPlatingYcColor5Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YcOrPlatingYcColor5Key, TableKind.Color, item);
			if (item.YcOrPlatingYcColor6Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YcOrPlatingYcColor6Key, TableKind.Color, item);

			return base.Add(item);
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			if (this.ContainsKey(key))
			{
				var item = this[key];
				// depending table stuff
				if (item.YcOrPlatingYcColor1Key.Key != 0)
					this.UpdateTableUsed(item.YcOrPlatingYcColor1Key, Key16.Empty, TableKind.Color, item);
				if (item.YcOrPlatingYcColor2Key.Key != 0)
					this.UpdateTableUsed(item.YcOrPlatingYcColor2Key, Key16.Empty, TableKind.Color, item);
				if (item.YcOrPlatingYcColor3Key.Key != 0)
					this.UpdateTableUsed(item.YcOrPlatingYcColor3Key, Key16.Empty, TableKind.Color, item);
				if (item.YcOrPlatingYcColor4Key.Key != 0)
					this.UpdateTableUsed(item.YcOrPlatingYcColor4Key, Key16.Empty, TableKind.Color, item);
				if (item.YcOrPlatingYcColor5Key.Key != 0)
					this.UpdateTableUsed(item.YcOrPlatingYcColor5Key, Key16.Empty, TableKind.Color, item);
				if (item.YcOrPlatingYcColor6Key.Key != 0)
					this.UpdateTableUsed(item.YcOrPlatingYcColor6Key, Key16.Empty, TableKind.Color, item);
			}

			return base.Remove(key, setModified);
		}

		/// <summary>
		/// Add and Remove call this override, so their color usage reports follow the same routing:
		/// to the recolor state when set, otherwise to Presenter.
		/// </summary>
		public override void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
		{
			if (this.recolorSlimState != null)
				this.recolorSlimState.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
			else
				Presenter.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
		}

		#endregion IEditableTable
	}
}
