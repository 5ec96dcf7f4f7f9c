/*
 * Code-behind for a WPF control based on UserControlBase; its only member is a constructor that
 * loads the control's XAML through InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.ColorCombination
{
    /// <summary>
    /// Interaction logic for ColorCombinationControl.xaml
    /// </summary>
    public partial class ColorCombinationControl : UserControlBase
    {
        #region CtorPublic

        public ColorCombinationControl()
        {
            InitializeComponent();
        }
        #endregion //CtorPublic
    }
}
