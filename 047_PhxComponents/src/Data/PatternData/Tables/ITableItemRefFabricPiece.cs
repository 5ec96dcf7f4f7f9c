using System;
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Start;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_STK_NR data item.
	/// </summary>
	public interface ITableItemRefFabricPiece
		: ITableItemRefBase,
			IDataContractRef,
			IUsedInformationPresenter
	{
		/// <summary>
		/// Event fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefFabricPieceProperties>> TableItemChanged;

		/// <summary>
		/// GET reference to the table this element is included to. May be null.
		/// </summary>
		ITableRefFabricPiece Table { get; }

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefFabricPiece PhxClone();

		/// <summary>
		/// GET/SET table row color.
		/// </summary>
		[NotNull]
		DataColor ItemColor { get; set; }

		/// <summary>
		/// GET/SET Fabric piece name.
		/// </summary>
		[NotNull]
		string Name { get; set; }

		/// <summary>
		/// Description.
		/// </summary>
		[NotNull]
		string Description { get; set; }

		/// <summary>
		/// GET/SET the shape kind.
		/// </summary>
		SingleShapeKind ShapeKind { get; set; }

		/// <summary>
		/// GET/SET the SingleShapePositionAtBody of the table item.
		/// </summary>
		SingleShapePositionAtBody PositionAtBody { get; set; }

		/// <summary>
		/// GET/SET the <see cref="UnionKeKeyOrId"/> of the knitting element.
		/// </summary>
		UnionKeKeyOrId FillKnittingElementOrNeedleAction { get; set; }

		/// <summary>
		/// GET/SET the <see cref="UnionKeyOrId"/> of the pattern element (PE).
		/// </summary>
		UnionKeyOrId FillPatternElement { get; set; }

		/// <summary>
		/// GET/SET the PE color table <see cref="Key16"/>.
		/// </summary>
		Key16 PatternColorKey { get; set; }

		/// <summary>
		/// GET/SET the <see cref="Key16"/> of the stitch density (PE).
		/// </summary>
		Key16 StitchDensityPatternKey { get; set; }

		/// <summary>
		/// GET the role of the start (AEA) of a fabric piece.
		/// </summary>
		[NotNull]
		IStartData StartData { get; }

		/// <summary>
		/// GET role of the protection rows which are knitted before start of the fabric piece.
		/// </summary>
		[NotNull]
		IProtectionRowsRef ProtectionRowsRef { get; }

		/// <summary>
		/// GET/SET the <see cref="Key16"/> of the stitch density (start).
		/// </summary>
		Key16 StitchDensityStartKey { get; set; }

		/// <summary>
		/// GET/SET the id of the shape type control.
		/// </summary>
		Guid ShapeTypeControlId { get; set; }

		/// <summary>
		/// GET/SET the knitting technology.
		/// </summary>
		KnittingTechnology KnittingTechnology { get; set; }

		/// <summary>
		/// GET/SET the index of the units of the shape template.
		/// </summary>
		byte GaugeId { get; set; }

		/// <summary>
		/// GET/SET how many pieces have to produced of this fabric piece.
		/// ATTENTION: this value is expected to be not changed while all
		/// shapes are running in parallel and work on the same machine.
		/// </summary>
		ushort CountOfPiecesToKnit { get; set; }

		/// <summary>
		/// GET/SET the <see cref="bool"/> indicating whether the shape is seperatable (true) or not (false).
		/// </summary>
		bool IsShapeWithSeparation { get; set; }

		/// <summary>
		/// GET/SET the <see cref="bool"/> indicating whether uneven widths are allowed or not.
		/// </summary>
		bool IsUnevenNumberedWidth { get; set; }

		/// <summary>
		/// GET/SET the <see cref="bool"/> indicating whether uneven widths are supported or not.
		/// </summary>
		bool IsUnevenWidthAvailable { get; set; }

		/// <summary>
		/// GET/SET the <see cref="bool"/> indicating whether uneven widths are supported for 1x1 or not.
		/// </summary>
		bool IsUnevenFor1x1 { get; set; }

		/// <summary>
		/// GET/SET the distance of the shape parts in needles.
		/// </summary>
		ushort DistanceOfShapePartsInNeedles { get; set; }

		/// <summary>
		/// GET/SET the <see cref="bool"/> indicating whether the shape is shown and used (true) or not (false).
		/// </summary>
		bool IsShowAndUseShape { get; set; }

		/// <summary>
		/// GET/SET the <see cref="bool"/> indicating whether the shape is printed (true) or not (false).
		/// </summary>
		bool IsPrintShape { get; set; }

		/// <summary>
		/// GET/SET the <see cref="Key16"/> of the vertical reference gradingpoint.
		/// </summary>
		Key16 VerticalReferenceGradingPointKey { get; set; }

		/// <summary>
		/// GET/SET the <see cref="Key16"/> of the linking row stitch length.
		/// </summary>
		Key16 LinkingRowStitchLengthKey { get; set; }

		/// <summary>
		/// GET/SET the <see cref="LinkingRowPositionKind"/> where the linking row shall be placed.
		/// </summary>
		LinkingRowPositionKind LinkingRowPosition { get; set; }

		/// <summary>
		/// GET/SET the angle to rotate the shape.
		/// </summary>
		int RotationAngle { get; set; }
	}
}
