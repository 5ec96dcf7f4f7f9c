/*
 * Places the editor window beside a start point given in device-independent units: 130 above it
 * and 10 to the right. With null, the window keeps its default placement.
 */
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.BackgroundImageOffsetEditor
{
    public partial class BackgroundImageOffsetEditorWindow : Window
    {
        public BackgroundImageOffsetEditorWindow(Point? startupPosition)
        {
            InitializeComponent();

            if (startupPosition != null)
            {
                Top = startupPosition.Value.Y-130;
                Left = startupPosition.Value.X + 10;
            }
        } //eof#ctor
    }
}
