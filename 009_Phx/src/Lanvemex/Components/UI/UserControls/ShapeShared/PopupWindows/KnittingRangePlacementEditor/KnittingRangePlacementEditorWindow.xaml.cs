/*
 * Code-behind for the knitting range placement popup window; all it does is load its markup.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor
{
    public partial class KnittingRangePlacementEditorWindow : PopupBase
    {
        public KnittingRangePlacementEditorWindow()
        {
            InitializeComponent();
        }
    }
}
