/*
 * Code-behind for the color combination detail control; like its sibling, it only loads its XAML
 * in the constructor and adds nothing else.
 */
using System.CodeDom.Compiler;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.ColorCombination
{
    /// <summary>
    /// Interaction logic for ColorCombinationDetailControl.xaml
    /// </summary>
    public partial class ColorCombinationDetailControl : UserControlBase
    {

        #region CtorPublic

        public ColorCombinationDetailControl()
        {
            InitializeComponent();
        }

        #endregion //CtorPublic
    }
}
