/*
 * Removes every adorner in the given list from the adorner layer by handing each item to the
 * layer's Remove.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using Phx.Extensions;
using System.Collections.Generic;
using System.Windows.Documents;

internal static class AdornerLayerExtensions
{
	internal static void RemoveRange(this AdornerLayer adornerLayer, IList<Adorner> adorners)
	{
		adorners.ForEach(adornerLayer.Remove);
	}
}
