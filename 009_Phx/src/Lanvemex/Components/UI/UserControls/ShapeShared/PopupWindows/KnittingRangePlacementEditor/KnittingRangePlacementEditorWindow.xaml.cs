using System.Windows;
using Lanvemex.Components.UI.BasicControls.BaseClasses;

namespace Lanvemex.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor
{
    public partial class KnittingRangePlacementEditorWindow : PopupBase
    {
        public KnittingRangePlacementEditorWindow()
        {
            InitializeComponent();
        }
    }
}
