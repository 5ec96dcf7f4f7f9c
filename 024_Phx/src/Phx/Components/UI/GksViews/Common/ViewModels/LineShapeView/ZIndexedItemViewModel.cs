/*
 * Declares an empty internal view model that derives from BindingBase and adds no members of its
 * own.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.GksViews.Common.ViewModels.LineShapeView;

internal class ZIndexedItemViewModel : BindingBase
{
}
