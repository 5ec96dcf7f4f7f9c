/*
 * Declares a COM-visible operation on a pattern project and a state. The flags limit it to the
 * selection, to raster form data, to a 1x1 case or to a pending form state, and it returns a bool.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;


namespace Phx.Components.Business
{
	[Guid("A8E3B6F4-2733-40AF-9262-4A82E5D93D4D")]
	public interface IKwUnFoldJag
	{
		bool UnFoldJag(IPatternProjectData pattern,
						IStateDataBase state,
						bool onlyInsideSelection,
						bool onlyRasterFormData,
						bool is1x1,
						bool stateIsPendingForm,
						ISingleShapeData singleShape /* Used for Shape Assignment on SinglePattern*/);
	}
}
