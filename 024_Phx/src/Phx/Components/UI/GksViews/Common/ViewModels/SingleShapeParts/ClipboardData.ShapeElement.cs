/*
 * Places this object, holding two keys, on the Windows Forms clipboard in a format named after the
 * class's full type name.
 */
using System;
using System.Windows.Forms;
using Phx.Components.Data;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>
/// Container to add the FabricPieceKey to the ShapeElement SerializedType.
/// </summary>
[Serializable]
class ClipboardDataShapeElement
{
	public Key16 FabricPieceKey { get; set; }
	public Key16 ShapeElementKey { get; set; }

	public void CopyToClipboard()
	{
		DataFormats.Format format = DataFormats.GetFormat(typeof(ClipboardDataShapeElement).FullName);
		DataObject data = new();
		data.SetData(format.Name, false, this);
		// Passing false means the data is not kept on the clipboard after the application exits.
		Clipboard.SetDataObject(data, false);
	}
}
