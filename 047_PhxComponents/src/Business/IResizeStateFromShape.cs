using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Interface for resizing a state based on shape and knitting elements in a pattern design.
/// </summary>
[Guid("05974593-8e1a-46ea-92f9-5653336db95f")]
public interface IResizeStateFromShape
{
	/// <summary>
	/// anchorPosition is passed by ref, so a resize may move it and callers must read it back
	/// afterwards; insertRowsOfStart stays false unless asked for.
	/// </summary>
	ResizeStateFromShapeResult Resize([NotNull] IDesignStateData designState,
		[NotNull] IPatternElementData form, ref Position<int> anchorPosition, bool silent, bool insertRowsOfStart = false);
	void Resize(IDesignStateData designState, int newWidth, int newHeight);
}
