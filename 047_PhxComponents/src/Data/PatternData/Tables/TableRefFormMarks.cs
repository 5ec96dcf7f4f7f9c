/*
 * Keeps the form-marks table of a single pattern or a pattern element and mirrors each item's
 * knitting-element and pattern-element references into usage tracking. Add rejects duplicate Ids
 * and registers references before the base insert. Remove releases the references and deletes only
 * keys that are stored.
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
	internal class TableRefFormMarks : TableRefBase<ITableItemRefFormMarks>, ITableRefFormMarks
	{
		public TableRefFormMarks([NotNull] IModifyEnqueue modifyEnqueue) : base(modifyEnqueue)
		{
		}

		[NotNull]
		internal PatternProjectData PatternProject
		{
			get
			{
				// Gets the project from a SinglePatternData presenter, or else by casting to
				// PatternElementData, which throws for any other presenter type.
				if (!(Presenter is SinglePatternData singlePatternData))
				{
					return ((PatternElementData)Presenter).PatternProject;
				}
				return singlePatternData.PatternProject;
			}
		}

		public override ITableItemRefFormMarks CreateItem()
		{
			return new TableItemRefFormMarks(null);
		}

		public override TableKind Kind => TableKind.FormMarks;

		public override bool Add(ITableItemRefFormMarks item)
		{
			if (Presenter is PatternElementData patternElementData)
			{
				// Both paths apply the same rule: a stored item with the same Id makes Add return
				// false without registering anything.
				if (true /* patternElementData.MetaData.Source != PatternElementSource.PrepareCustomPattern: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.PrepareTechnicalFile: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.ProcessTextPanel: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.CloneFile: other version */ && true /* patternElementData.MetaData.Source != PatternElementSource.Unspecified: other version */)
				{
					if (base.Items.Any((ITableItemRefFormMarks formBorderColor) => formBorderColor.Id == item.Id))
					{
						return false;
					}
					AddToUsedInformation(item);
				}
			}
			else
			{
				if (base.Items.Any((ITableItemRefFormMarks formBorderColor) => formBorderColor.Id == item.Id))
				{
					return false;
				}
				AddToUsedInformation(item);
			}
			return base.Add(item);
		}

		internal void AddToUsedInformation(ITableItemRefFormMarks item)
		{
			// Each reference is counted only when its key is nonzero. For the pattern element,
			// only its key part is passed on, converted to UnionKeyOrId.
			if (item.KnittingElement.Key.Key != 0)
			{
				UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.KnittingElement, item);
			}
			if (item.PatternElement.Key.Key != 0)
			{
				UpdatePatternElementUsed(Key16.Empty, (UnionKeyOrId)item.PatternElement.Key, item);
			}
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			// A missing key returns false without reaching base.Remove.
			if (ContainsKey(key))
			{
				ITableItemRefFormMarks item = this[key];
				RemoveFromUsedInformation(item);
				return base.Remove(key, setModified);
			}
			return false;
		}

		internal void RemoveFromUsedInformation(ITableItemRefFormMarks item)
		{
			// Mirrors AddToUsedInformation by moving each nonzero reference back to empty.
			if (item.KnittingElement.Key.Key != 0)
			{
				UpdateModuleUsed(item.KnittingElement, (UnionKeKeyOrId)KeKey16.Empty, item);
			}
			if (item.PatternElement.Key.Key != 0)
			{
				UpdatePatternElementUsed((UnionKeyOrId)item.PatternElement.Key, Key16.Empty, item);
			}
		}

		public Key16 GetNextFreeKey()
		{
			// Returns the lowest unused key from 1 to 65534 and throws NotFiniteNumberException
			// when none is left.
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
