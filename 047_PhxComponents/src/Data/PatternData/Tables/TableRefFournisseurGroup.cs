/*
 * Holds the fournisseur-group table of an order and reads it back from a versioned XML node,
 * merging the loaded groups with the ones already stored.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using static Phx.Components.Data.PatternData.FileReport;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefFournisseurGroup : TableRefBase<ITableItemRefFournisseurGroup>, ITableRefFournisseurGroup
	{
		public TableRefFournisseurGroup([NotNull] OrderData order) : base(order)
		{
		}

		IOrderData ITableRefFournisseurGroup.Order => Presenter as IOrderData;

		[NotNull]
		internal OrderData Order => (OrderData)Presenter;

		public override ITableItemRefFournisseurGroup CreateItem()
		{
			return new TableItemRefFournisseurGroup(null);
		}

		public override TableKind Kind => TableKind.FournisseurGroups;

		public Key16 GetNextFreeKey()
		{
			for (ushort key = 1; key < ushort.MaxValue; key++)
			{
				if (!items.ContainsKey((Key16)key))
				{
					return new Key16(key);
				}
			}
			throw new NotFiniteNumberException("no more free keys available");
		}

		public override bool Load(YElement node, bool overwriteExisting)
		{
			// Version -1 is reported as a wrong node and fails. Version 1 is parsed. Any other
			// version is reported, and the method then returns true with nothing loaded.
			switch (node.VersionAttribute())
			{
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
					return false;
				case 1:
					XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement childNode);
					while (kind != XmlKind.None)
					{
						if (kind == XmlKind.TableFournisseurGroup)
						{
							ITableItemRefFournisseurGroup tableItemRefFournisseurGroup = CreateItem();
							// A child that fails to load stops the whole load with false, and
							// groups added before it stay in the table.
							if (!tableItemRefFournisseurGroup.Load(childNode))
							{
								return false;
							}
							if (!ContainsKey(tableItemRefFournisseurGroup.Key))
							{
								// New groups get the firmware flag when existing entries are not
								// being overwritten.
								if (!overwriteExisting)
								{
									SetFirmwareFlag(tableItemRefFournisseurGroup, true);
								}
								Add(tableItemRefFournisseurGroup);
							}
							else if (overwriteExisting)
							{
								// With overwriteExisting, the stored object is kept and receives
								// the loaded values.
								tableItemRefFournisseurGroup.CopyTo(this[tableItemRefFournisseurGroup.Key], false);
							}
							else
							{
								// Otherwise the stored group keeps its values, and only its
								// firmware flag is set.
								SetFirmwareFlag(this[tableItemRefFournisseurGroup.Key], true);
							}
						}
						// Children of any other kind are skipped as the iterator moves on.
						kind = node.ElementIteratorXmlKindNext(childNode);
					}
					break;
				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false);
					break;
			}
			return true;
		}
	}
}
