/*
 * Keeps the form-border-color table of a single pattern or a pattern element and mirrors each
 * item's references to knitting elements, pattern elements and stitch-length entries into usage
 * tracking. Add refuses an item whose Id is already present and otherwise registers its
 * references, and Remove releases them and removes the item. AddToUsedInformation and
 * RemoveFromUsedInformation are exact mirrors, so a call to one for an item should be balanced by
 * a call to the other.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefFormBorderColor : TableRefBase<ITableItemRefFormBorderColor>, ITableRefFormBorderColor
	{
		public TableRefFormBorderColor([NotNull] IModifyEnqueue modifyEnqueue) : base(modifyEnqueue)
		{
		}

		[NotNull]
		internal PatternProjectData PatternProject
		{
			get
			{
				// A presenter that is not a SinglePatternData is cast to PatternElementData, and
				// that cast throws InvalidCastException for any other presenter type.
				if (!(Presenter is SinglePatternData singlePatternData))
				{
					return ((PatternElementData)Presenter).PatternProject;
				}
				return singlePatternData.PatternProject;
			}
		}

		public override ITableItemRefFormBorderColor CreateItem()
		{
			return new TableItemRefFormBorderColor(null);
		}

		public override TableKind Kind => TableKind.FormBorderColor;

		public override bool Add(ITableItemRefFormBorderColor item)
		{
			// Both branches run the same check: an item whose Id matches a stored item is rejected
			// with false before any usage is registered.
			if (Presenter is PatternElementData patternElementData)
			{
				if (true /* patternElementData.MetaData.Source != PatternElementSource.PrepareCustomPattern: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.PrepareTechnicalFile: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.ProcessTextPanel: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.CloneFile: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.Unspecified: other version */)
				{
					if (base.Items.Any((ITableItemRefFormBorderColor formBorderColor) => formBorderColor.Id == item.Id))
					{
						return false;
					}
					AddToUsedInformation(item);
				}
			}
			else
			{
				if (base.Items.Any((ITableItemRefFormBorderColor formBorderColor) => formBorderColor.Id == item.Id))
				{
					return false;
				}
				AddToUsedInformation(item);
			}
			return base.Add(item);
		}

		internal void AddToUsedInformation(ITableItemRefFormBorderColor item)
		{
			// Each of the five references is registered only when its key is nonzero. Both
			// stitch-length keys count against TableKind.StitchLength, so an item that uses the
			// same entry front and rear counts it twice.
			if (item.FadeoutJacquardKnittingElementKeyOrId.Key.Key != 0)
			{
				UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.FadeoutJacquardKnittingElementKeyOrId, item);
			}
			if (item.FadeoutKnittingElementKeyOrId.Key.Key != 0)
			{
				UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.FadeoutKnittingElementKeyOrId, item);
			}
			if (item.FadeoutPatternElementKeyOrId.Key.Key != 0)
			{
				UpdatePatternElementUsed(Key16.Empty, item.FadeoutPatternElementKeyOrId, item);
			}
			if (item.StitchLengthKeyFront.Key != 0)
			{
				UpdateTableUsed(Key16.Empty, item.StitchLengthKeyFront, TableKind.StitchLength, item);
			}
			if (item.StitchLengthKeyRear.Key != 0)
			{
				UpdateTableUsed(Key16.Empty, item.StitchLengthKeyRear, TableKind.StitchLength, item);
			}
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			// Unlike Add, a missing key returns false here without calling base.Remove.
			if (ContainsKey(key))
			{
				ITableItemRefFormBorderColor item = this[key];
				RemoveFromUsedInformation(item);
				return base.Remove(key, setModified);
			}
			return false;
		}

		internal void RemoveFromUsedInformation(ITableItemRefFormBorderColor item)
		{
			// Releases exactly the references that AddToUsedInformation registered, using the same
			// nonzero tests and moving each from its key back to empty.
			if (item.FadeoutJacquardKnittingElementKeyOrId.Key.Key != 0)
			{
				UpdateModuleUsed(item.FadeoutJacquardKnittingElementKeyOrId, (UnionKeKeyOrId)KeKey16.Empty, item);
			}
			if (item.FadeoutKnittingElementKeyOrId.Key.Key != 0)
			{
				UpdateModuleUsed(item.FadeoutKnittingElementKeyOrId, (UnionKeKeyOrId)KeKey16.Empty, item);
			}
			if (item.FadeoutPatternElementKeyOrId.Key.Key != 0)
			{
				UpdatePatternElementUsed(item.FadeoutPatternElementKeyOrId, Key16.Empty, item);
			}
			if (item.StitchLengthKeyFront.Key != 0)
			{
				UpdateTableUsed(item.StitchLengthKeyFront, Key16.Empty, TableKind.StitchLength, item);
			}
			if (item.StitchLengthKeyRear.Key != 0)
			{
				UpdateTableUsed(item.StitchLengthKeyRear, Key16.Empty, TableKind.StitchLength, item);
			}
		}

		public Key16 GetNextFreeKey()
		{
			// Returns the lowest unused key from 1 to 65534 and throws NotFiniteNumberException
			// when all are used; the items lookup is not locked here.
			for (ushort key = 1; key < ushort.MaxValue; key++)
			{
				if (!items.ContainsKey((Key16)key))
				{
					return new Key16(key);
				}
			}
			throw new NotFiniteNumberException("no more free keys available");
		}
	}
}
