/*
 * Holds the form-piece table of a single pattern or a pattern element; unlike the
 * form-border-color and form-marks tables, it does no usage tracking on Add or Remove.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefFormPiece : TableRefBase<ITableItemRefFormPiece>, ITableRefFormPiece
	{
		public TableRefFormPiece([NotNull] IModifyEnqueue modifyEnqueue) : base(modifyEnqueue)
		{
		}

		[NotNull]
		internal PatternProjectData PatternProject
		{
			get
			{
				// The project comes from a SinglePatternData presenter, or else from a cast to
				// PatternElementData that throws for other presenters.
				if (!(Presenter is SinglePatternData singlePatternData))
				{
					return ((PatternElementData)Presenter).PatternProject;
				}
				return singlePatternData.PatternProject;
			}
		}

		public override ITableItemRefFormPiece CreateItem()
		{
			return new TableItemRefFormPiece(null);
		}

		public override TableKind Kind => TableKind.FormPiece;

		public Key16 GetNextFreeKey()
		{
			// Scans 1 to 65534 for an unused key and throws NotFiniteNumberException when all are
			// taken.
			for (ushort key = 1; key < ushort.MaxValue; key++)
			{
				if (!this.items.ContainsKey((Key16)key))
				{
					return new Key16(key);
				}
			}
			throw new NotFiniteNumberException("no more free keys available");
		}
	}
}
