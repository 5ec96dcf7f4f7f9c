using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Checks drawing attributes against a state before they are drawn or replaced; each invalid
	/// attribute comes back with the reason why it cannot be used.
	/// </summary>
	[Guid("730D6F8B-895A-407C-B42C-37094A90AF3D")]
	public interface IDrawingAttributesValidator
	{
		(DrawingAttributeKind, string)[] FindInvalidDrawingAttributes(IStateDataBase state, IStateFilter searchAndReplaceFilter, IDictionaryDrawingAttributes drawingAttributes, IDrawingAttributeInsertMode? drawingAttributeInsertMode = null);

		(DrawingAttributeKind, string)[] FindInvalidDrawingAttributes(IStateDataBase state, IStateFilter searchAndReplaceFilter, KeyValuePair<DrawingAttributeKind, object>[] drawingAttributes, IDrawingAttributeInsertMode? drawingAttributeInsertMode = null);
	}
}
