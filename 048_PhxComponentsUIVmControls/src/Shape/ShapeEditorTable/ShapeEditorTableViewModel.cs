/*
 * Shape editor table with all behaviour inherited unchanged from the base class.
 */
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.UI.VmControls.Shape.ShapeEditorTable
{
    [HelpTopic(HelpTopicId.ShapeEdit)]
    public class ShapeEditorTableViewModel : ShapeEditorTableViewModelBase
    {
    }
}
