/*
 * Declares a segment list over a module arrangement. Init takes the arrangement, and Segments
 * exposes the result. Segments can be looked up or removed by position or by element key.
 * Elements, form elements and colours are inserted into the arrangement that is passed in. Element
 * positions are resolved by visual row or by technic row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business
{
	[Guid("1A81633D-3BD3-4EAB-9066-FD9CDAE9C7BF")]
	public interface IMASegments
	{
		bool Init([NotNull] IModuleArrangementData ma);

		[NotNull]
		IReadOnlyList<IMASegment> Segments { get; }

		IMASegment GetSegment(Position<int> position);
		/// <summary>
		/// GetSegments returns a list for a position, so more than one segment can match where
		/// GetSegment returns a single one.
		/// </summary>
		IReadOnlyList<IMASegment> GetSegments(Position<int> position);

		bool RemoveSegment(Position<int> position);

		/// <summary>
		/// offsetPosition is passed by ref, so the call can change the caller's position.
		/// </summary>
		bool RemoveSegments(KeKey16 keKey, ref Position<int> offsetPosition);

		bool InsertKeElementIntoMa([NotNull]IModuleArrangementData ma, [NotNull]IRegionizedModuleData ke, Position<int> position, bool insertBehind);

		bool InsertFormKeElementIntoMa([NotNull]IModuleArrangementData ma, [NotNull]IRegionizedModuleData keElementData, Position<int> position, bool insertBehind, FormFlags formFlags);

		bool InsertNaColorsIntoMa([NotNull]IModuleArrangementData ma);

		Position<int> GetKePositionByVisualRow(KeKey16 keKey, ushort keOffsetX, ushort keOffsetY);

		/// <summary>
		/// Takes the same key and offsets as the visual-row lookup but locates by technic row.
		/// </summary>
		Position<int> GetKePositionByTechnicRow(KeKey16 keKey, ushort keOffsetX, ushort keOffsetY);
	}
}
