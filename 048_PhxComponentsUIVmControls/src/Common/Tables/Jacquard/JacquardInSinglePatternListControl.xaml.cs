/*
 * Code-behind for a StackPanel-derived control whose content is declared in its XAML part; the
 * constructor only loads that markup.
 */
using Dalranix.Cps.Framework.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard
{
    /// <summary>
    /// Interaktionslogik für JacquardInSinglePatternListControl.xaml
    /// </summary>
    public partial class JacquardInSinglePatternListControl : StackPanel
    {
        #region CONSTRUCTORS
        public JacquardInSinglePatternListControl()
        {
            // Without this call, the elements declared in the XAML part of this class are never
            // built.
            InitializeComponent();
        }
        #endregion
    }
}
