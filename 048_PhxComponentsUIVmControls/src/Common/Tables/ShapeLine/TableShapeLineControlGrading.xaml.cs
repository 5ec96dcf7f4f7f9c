/*
 * Code-behind for a user control with no logic of its own: its constructor only builds the visual
 * tree defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public partial class TableShapeLineControlGrading : UserControlBase
    {
        public TableShapeLineControlGrading()
        {
            this.InitializeComponent();
        }
    }
}
