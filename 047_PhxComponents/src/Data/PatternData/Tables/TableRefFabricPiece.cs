/*
 * Holds the fabric-piece items of grading data and links each item's used-information node under
 * the shape collection's node while the item is in the table.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.UsedFlags;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefFabricPiece : TableRefBase<ITableItemRefFabricPiece>, ITableRefFabricPiece
	{
		public TableRefFabricPiece([NotNull] GradingData gradingData) : base(gradingData)
		{
		}

		IGradingData ITableRefFabricPiece.GradingData => (IGradingData)Presenter;

		[NotNull]
		internal GradingData GradingData => (GradingData)Presenter;

		public override ITableItemRefFabricPiece CreateItem()
		{
			return new TableItemRefFabricPiece(null);
		}

		public override TableKind Kind => TableKind.FabricPiece;

		public Key16 GetNextFreeMainKey()
		{
			Key16 key = Key16.Empty;
			// Only t from 1 to 100 is tried, so once those 100 main keys are taken the method
			// returns Key16.Empty.
			for (ushort t = 1; t <= 100; t++)
			{
				if (!ContainsKey(key = key.CreateFabricPieceKey(t)))
				{
					return key;
				}
			}
			return Key16.Empty;
		}

		public IEnumerable<TableItemRefFabricPiece> Items
		{
			get
			{
				// A copy is taken under the lock, so it can be enumerated after the lock is
				// released. The cast throws if an item is not a TableItemRefFabricPiece.
				lock (items)
				{
					return items.Values.Cast<TableItemRefFabricPiece>().ToList();
				}
			}
		}

		public override bool Add(ITableItemRefFabricPiece item)
		{
			// Both casts throw if the item does not expose a UsedInformation presenter of the
			// concrete type. The node is linked before base.Add runs.
			GradingData.ShapeCollection.UsedInformation.AddChild((UsedInformation)((IUsedInformationPresenter)item).UsedInformation);
			return base.Add(item);
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			if (ContainsKey(key))
			{
				ITableItemRefFabricPiece tableItemRefFabricPiece = this[key];
				// The node is unlinked only when the key is stored, and always before base.Remove.
				GradingData.ShapeCollection.UsedInformation.RemoveChild((UsedInformation)((IUsedInformationPresenter)tableItemRefFabricPiece).UsedInformation);
			}
			return base.Remove(key, setModified);
		}
	}
}
